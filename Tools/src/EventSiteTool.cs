namespace Tools
{
    /// <summary>
    /// 上报事件发生的位置（ReportObject 的事件名）
    /// </summary>
    public class EventSiteTool
    {
        /// <summary>
        /// 手机帐号登录
        /// </summary>
        public static readonly string VELRINIX_START_LOGIN_INFORMATION = "VELRINIX_START_LOGIN_INFORMATION";

        /// <summary>
        /// 手机帐号登录时的网络连接
        /// </summary>
        public static readonly string VELRINIX_START_CONNECTION_NETWORK_INFORMATION = "VELRINIX_START_CONNECTION_NETWORK_INFORMATION";
    }
}
