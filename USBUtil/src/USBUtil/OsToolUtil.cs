using System;
using System.IO;
using Microsoft.Win32;

namespace USBUtil
{
    /// <summary>
    /// 电脑端工具程序的安装信息
    /// </summary>
    public static class OsToolUtil
    {
        private const string APP_PATHS = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\";

        /// <summary>
        /// 程序的安装目录，取自注册表 App Paths 中 processName（.exe）登记的路径；没装时为空串
        /// </summary>
        public static string getProgramInstallPath(string processName)
        {
            try
            {
                string name = processName.EndsWith(".exe", StringComparison.OrdinalIgnoreCase) ? processName : processName + ".exe";
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(APP_PATHS + name))
                {
                    string path = key == null ? null : key.GetValue("") as string;
                    return string.IsNullOrEmpty(path) ? "" : Path.GetDirectoryName(path.Trim('"'));
                }
            }
            catch (Exception e)
            {
                Logger.Logger.GetLogger(typeof(OsToolUtil)).Error("getProgramInstallPath " + processName, e);
                return "";
            }
        }
    }
}
