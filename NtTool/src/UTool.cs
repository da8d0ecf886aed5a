using System;
using System.IO;

namespace Nt.Tool
{
    /// <summary>
    /// 路径和文件辅助
    /// </summary>
    public static class UTool
    {
        /// <summary>
        /// 程序所在目录，Storage 等存储目录的根
        /// </summary>
        public static string GetLetter
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        /// <summary>
        /// 程序的临时目录（不存在时创建）
        /// </summary>
        public static string TempTempPath
        {
            get { return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "NtTool")).FullName; }
        }

        /// <summary>
        /// 临时目录下一个新文件名
        /// </summary>
        public static string GetAppTempPathFile()
        {
            return Path.Combine(TempTempPath, Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// 保存数据到文件
        /// </summary>
        public static void SevaFile(string path, byte[] data)
        {
            File.WriteAllBytes(path, data);
        }
    }

    /// <summary>
    /// 上传结果：无文件，扩展名不允许
    /// </summary>
    public enum FileType
    {
        isnull,
        Expand,
    }
}
