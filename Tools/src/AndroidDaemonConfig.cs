using System;
using System.IO;
using System.Xml.Linq;

namespace Tools
{
    /// <summary>
    /// 安卓守护程序（手机助手）的配置，即工作目录下的 AndroidDaemon.xml，更新守护程序时由
    /// VelrinixClient.UpdateDaemon 写入（元素 Package、Activity、Activity2、Server、VersionCode）
    /// </summary>
    public static class AndroidDaemonConfig
    {
        private const string CONFIG_FILE = "AndroidDaemon.xml";

        /// <summary>
        /// 电脑发广播的目标，即守护程序的包名（配置中的 Package）；没有配置时为 null
        /// </summary>
        public static string GetBroadcastTarget()
        {
            try
            {
                if (!File.Exists(CONFIG_FILE))
                {
                    Logger.Logger.GetLogger(typeof(AndroidDaemonConfig)).Info("No daemon config: " + Path.GetFullPath(CONFIG_FILE));
                    return null;
                }
                foreach (XElement element in XDocument.Load(CONFIG_FILE).Descendants("Package"))
                {
                    string package = element.Value.Trim();
                    return package == "" ? null : package;
                }
            }
            catch (Exception e)
            {
                Logger.Logger.GetLogger(typeof(AndroidDaemonConfig)).Error("Reading the daemon config failed", e);
            }
            return null;
        }
    }
}
