using System;
using System.IO;

namespace Tools
{
    /// <summary>
    /// 客户端的数据目录
    /// </summary>
    public static class ClientProfile
    {
        /// <summary>
        /// 手机助手的数据目录（程序目录下的data）
        /// </summary>
        public static string GetMobileAssistantViaDataFolder()
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
        }
    }
}
