using System;

namespace AutoUpgradeUtils
{
    /// <summary>
    /// 新版本中的一个升级包（如 installer），下载后保存为 &lt;Type&gt;_&lt;VersionCode&gt;.zip
    /// </summary>
    public class PackageVersionInfo
    {
        /// <summary>
        /// 升级包类型，如 installer
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// 升级包的版本号
        /// </summary>
        public long VersionCode { get; set; }

        /// <summary>
        /// 文件大小（字节）
        /// </summary>
        public long Size { get; set; }

        /// <summary>
        /// 文件 md5，下载后校验
        /// </summary>
        public string Md5 { get; set; }

        /// <summary>
        /// 文件在下载根地址（VersionInfo.UrlRoot 解析出的根）下的路径
        /// </summary>
        public string Path { get; set; }
    }
}
