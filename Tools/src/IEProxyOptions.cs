using System.Diagnostics;
using Microsoft.Win32;

namespace Tools
{
    /// <summary>
    /// IE（系统）代理设置：HKCU\Software\Microsoft\Windows\CurrentVersion\Internet Settings
    /// </summary>
    public static class IEProxyOptions
    {
        private const string InternetSettingsKey = @"Software\Microsoft\Windows\CurrentVersion\Internet Settings";

        /// <summary>
        /// 是否启用了代理服务器（ProxyEnable 为 1）
        /// </summary>
        public static bool CheckIEProxyEnable()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(InternetSettingsKey))
            {
                object value = key == null ? null : key.GetValue("ProxyEnable");
                return value is int && (int)value == 1;
            }
        }

        /// <summary>
        /// 是否勾选了“自动检测设置”（Connections\DefaultConnectionSettings 第 9 个字节的 0x08 位）
        /// </summary>
        public static bool CheckIEAutoDetectProxy()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(InternetSettingsKey + @"\Connections"))
            {
                byte[] value = key == null ? null : key.GetValue("DefaultConnectionSettings") as byte[];
                return value != null && value.Length > 8 && (value[8] & 0x08) != 0;
            }
        }

        /// <summary>
        /// 打开 IE 的局域网（代理）设置对话框
        /// </summary>
        public static void PopIEProxyDialog()
        {
            Process.Start("rundll32.exe", "inetcpl.cpl,LaunchConnectionDialog");
        }
    }
}
