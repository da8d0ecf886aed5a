using System;

namespace Tools
{
    /// <summary>
    /// 操作系统版本
    /// </summary>
    public static class CheckWinVersion
    {
        public enum OSEnum
        {
            OS_WIN_XP,
            OS_WIN_VISTA,
            OS_WIN_7,
            OS_WIN_8,
            OS_WIN_10,
            OS_OTHER,
        }

        /// <summary>
        /// 系统名称加位数，如 "WINDOWS_7 (x64)"
        /// </summary>
        public static string getOSInfo()
        {
            string name = Environment.OSVersion.Platform.ToString().ToUpper();
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                Version v = Environment.OSVersion.Version;
                if (v.Major == 5)
                {
                    name = "WINDOWS_XP";
                }
                else if (v.Major == 6)
                {
                    name = v.Minor == 0 ? "WINDOWS_VISTA" : v.Minor == 1 ? "WINDOWS_7" : "WINDOWS_8";
                }
                else
                {
                    name = "WINDOWS_" + v.Major;
                }
            }
            return name + " (" + Detect3264() + ")";
        }

        /// <summary>
        /// 系统位数："x86" 或 "x64"
        /// </summary>
        public static string Detect3264()
        {
            return Environment.Is64BitOperatingSystem ? "x64" : "x86";
        }
    }
}
