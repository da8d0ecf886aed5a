using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using WelraLix;

namespace VELRINIX.BLL
{
    /// <summary>
    /// 资源文件管理：应用保存目录中下载的图标
    /// </summary>
    public class FmUtils
    {
        private static readonly FmUtils sInstance = new FmUtils();

        private static readonly string[] IconExtensions = new string[] { ".png", ".jpg", ".jpeg", ".ico" };

        public static FmUtils GetInstance()
        {
            return sInstance;
        }

        /// <summary>
        /// 是否使用新的手机连接方式
        /// </summary>
        public bool IsUsingNewConn { get; set; }

        /// <summary>
        /// 应用保存目录中的图标：[{name, path}]
        /// </summary>
        /// <param name="includeSubFolders">是否包括子目录</param>
        public string ReadIcons(bool includeSubFolders)
        {
            string folder = VelrinixSetting.GetInstance().AppSavePath;
            List<Dictionary<string, string>> icons = new List<Dictionary<string, string>>();
            if (!string.IsNullOrEmpty(folder) && Directory.Exists(folder))
            {
                SearchOption option = includeSubFolders ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
                foreach (string file in Directory.GetFiles(folder, "*", option).Where(f => IconExtensions.Contains(Path.GetExtension(f).ToLowerInvariant())))
                {
                    icons.Add(new Dictionary<string, string> { { "name", Path.GetFileName(file) }, { "path", file } });
                }
            }
            return JsonConvert.SerializeObject(icons);
        }
    }
}
