using System;
using System.IO;
using Tools;

namespace ResourceHelperUtil
{
    /// <summary>
    /// 本地资源（下载的驱动包、工具包）
    /// </summary>
    public static class ResourceHelper
    {
        /// <summary>
        /// 资源的根目录，即当前目录
        /// </summary>
        public static string getResourcePath()
        {
            return Directory.GetCurrentDirectory();
        }

        /// <summary>
        /// dir 下的 relName 是否存在且 md5 相符（不分大小写）
        /// </summary>
        public static bool validateLocalResource(string dir, string relName, string md5)
        {
            string path = Path.Combine(dir, relName);
            return File.Exists(path) && string.Equals(MD5Helper.GetMd5OfFile(path), md5, StringComparison.OrdinalIgnoreCase);
        }
    }
}
