using System;
using System.IO;

namespace AutoUpgradeUtils
{
    /// <summary>
    /// 目录操作
    /// </summary>
    public static class FileDirectory
    {
        /// <summary>
        /// 创建目录（连同不存在的上级目录）
        /// </summary>
        public static void CreateFolderPath(string path)
        {
            Directory.CreateDirectory(path);
        }
    }
}
