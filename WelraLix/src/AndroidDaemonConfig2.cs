using System;
using System.IO;
using System.Xml.Serialization;

namespace WelraLix
{
    /// <summary>
    /// 安卓守护程序（手机助手）的配置文件，如工作目录下的 AndroidDaemon.xml：
    /// &lt;AndroidDaemonConfig2&gt; 下的元素 Package、Activity、Activity2、Server、VersionCode
    /// （Tools.AndroidDaemonConfig 从中读取 Package）
    /// </summary>
    public class AndroidDaemonConfig2
    {
        public string Package { get; set; }

        public string Activity { get; set; }

        public string Activity2 { get; set; }

        public string Server { get; set; }

        public string VersionCode { get; set; }

        /// <summary>
        /// 读取配置文件；文件不存在或不是这样的配置时返回 null
        /// </summary>
        public static AndroidDaemonConfig2 Create(string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }
            try
            {
                using (FileStream stream = File.OpenRead(path))
                {
                    return (AndroidDaemonConfig2)new XmlSerializer(typeof(AndroidDaemonConfig2)).Deserialize(stream);
                }
            }
            catch (Exception e)
            {
                Logger.Logger.GetLogger(typeof(AndroidDaemonConfig2)).Error("读取守护程序配置失败：" + path, e);
                return null;
            }
        }

        /// <summary>
        /// 写入配置文件
        /// </summary>
        public void Save(string path)
        {
            using (FileStream stream = File.Create(path))
            {
                new XmlSerializer(typeof(AndroidDaemonConfig2)).Serialize(stream, this);
            }
        }
    }
}
