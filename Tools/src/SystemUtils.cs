namespace Tools
{
    /// <summary>
    /// 客户端信息：渠道、客户端类型、版本，写入监控信息
    /// </summary>
    public class SystemUtils
    {
        private static readonly SystemUtils sInstance = new SystemUtils();

        public static SystemUtils GetInstance()
        {
            return sInstance;
        }

        public string Channel { get; private set; }

        public string ClientType { get; private set; }

        public string ClientTypeMode { get; private set; }

        public string Version { get; private set; }

        public string VersionCode { get; private set; }

        public void SetClientInfo(string channel, string clientType, string clientTypeMode, string version, string versionCode)
        {
            Channel = channel;
            ClientType = clientType;
            ClientTypeMode = clientTypeMode;
            Version = version;
            VersionCode = versionCode;
            MonitorInfo.GetInstance().ClientTypeId = ClientTypeTool.ClientTypeToClientTypeId(clientType);
            Logger.Logger.GetLogger(this).Info("客户端：" + channel + " " + clientType + " " + clientTypeMode + " " + version + "(" + versionCode + ")");
        }

        /// <summary>
        /// 程序退出：清除客户端信息
        /// </summary>
        public void Stop()
        {
            Channel = ClientType = ClientTypeMode = Version = VersionCode = null;
        }
    }
}
