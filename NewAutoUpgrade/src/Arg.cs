using System;

namespace NewAutoUpgrade
{
    /// <summary>
    /// 启动参数：用户、渠道、区域、客户端VersionId 随升级检查发给服务器；静默时不显示托盘图标和进度窗口
    /// </summary>
    public static class Arg
    {
        public static bool IsSilent { get; set; }

        public static string UserId { get; set; }

        public static string ChannelId { get; set; }

        public static string RegionId { get; set; }

        public static string ClientVersionId { get; set; }
    }
}
