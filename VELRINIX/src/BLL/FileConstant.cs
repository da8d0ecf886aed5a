using System;
using System.IO;

namespace VELRINIX.BLL
{
    /// <summary>
    /// 程序运行的平台
    /// </summary>
    public enum FileBackupPlatform
    {
        Windows,
        Mac
    }

    /// <summary>
    /// 本程序编译时的配置
    /// </summary>
    public static class BuildConfiger
    {
        /// <summary>
        /// 本程序是Windows版
        /// </summary>
        public static FileBackupPlatform CurrentPlatform
        {
            get { return FileBackupPlatform.Windows; }
        }
    }

    /// <summary>
    /// 闪退修复用到的文件和进程
    /// </summary>
    public static class FileConstant
    {
        /// <summary>
        /// 闪退修复的标记文件（程序目录下），iPod服务处理后删除
        /// </summary>
        public static readonly string RepairFlashbackFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RepairFlashback.flag");

        /// <summary>
        /// 启动iPod服务的程序（程序目录下）
        /// </summary>
        public static readonly string FileBackupIpodServer = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FileBackupIpodServer.exe");

        /// <summary>
        /// iTunes的iPod服务的进程名
        /// </summary>
        public const string IPodService = "iPodService";
    }
}
