using System;
using System.Globalization;

namespace RendadexDebug
{
    /// <summary>
    /// 调试、地区信息
    /// </summary>
    public static class DebugInfo
    {
        private const string SUPER_USER_LOCALE = "ko-KR";

        /// <summary>
        /// 当前地区是否为 ko-KR（三星公用驱动映射 InfMap 只在此地区加载）
        /// </summary>
        public static bool isSuperUserLocale()
        {
            return string.Equals(CultureInfo.CurrentCulture.Name, SUPER_USER_LOCALE, StringComparison.OrdinalIgnoreCase);
        }
    }
}
