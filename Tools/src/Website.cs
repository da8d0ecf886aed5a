using System.IO;

namespace Tools
{
    /// <summary>
    /// 界面网页取本地文件（如应用图标）的方式：网页从本地文件打开，文件以 file:/// 地址给出
    /// </summary>
    public class Website
    {
        /// <summary>
        /// 网页取文件的方式
        /// </summary>
        public enum WebsiteType
        {
            /// <summary>
            /// 网页从本地文件打开，文件按本地路径取
            /// </summary>
            RelativePath,
        }

        private static readonly Website sInstance = new Website();

        private Website()
        {
            Type = WebsiteType.RelativePath;
        }

        public static Website GetInstance()
        {
            return sInstance;
        }

        public WebsiteType Type { get; private set; }

        /// <summary>
        /// 本地文件的网页地址，如 file:///C:/app/icon/1.png
        /// </summary>
        public string RoutePath(string path)
        {
            return "file:///" + Path.GetFullPath(path).Replace('\\', '/').TrimStart('/');
        }
    }
}
