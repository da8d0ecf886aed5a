using System.Configuration;

namespace SilentUtils
{
    /// <summary>
    /// 程序的发布信息
    /// </summary>
    public static class AssemblyInfoStrings
    {
        /// <summary>
        /// 发布渠道（设置Channel）
        /// </summary>
        public static string Channel
        {
            get { return ConfigurationManager.AppSettings["Channel"] ?? string.Empty; }
        }
    }
}
