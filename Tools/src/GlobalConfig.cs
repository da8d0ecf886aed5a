using System;
using System.Configuration;

namespace Tools
{
    /// <summary>
    /// 全局开关
    /// </summary>
    public static class GlobalConfig
    {
        /// <summary>
        /// 是否上报手机插入时长（设置 OpenConnectedCount，true/false，默认 false）
        /// </summary>
        public static bool OpenConnectedCount = "true".Equals(ConfigurationManager.AppSettings["OpenConnectedCount"], StringComparison.OrdinalIgnoreCase);
    }
}
