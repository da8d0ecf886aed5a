namespace Tools.AppInfoUtils
{
    /// <summary>
    /// 安装包（apk 或 ipa）的信息
    /// </summary>
    public class ApkOrIpaInfo
    {
        /// <summary>
        /// 安装包的本地路径
        /// </summary>
        public string ApkOrIpaPath { get; set; }

        /// <summary>
        /// 图标：读取信息后是图标在包内的路径，提取图标后是图标文件的本地路径；没有图标时为 null
        /// </summary>
        public string AppIcon { get; set; }

        /// <summary>
        /// 应用名称（apk 的 application label，ipa 的 CFBundleDisplayName）
        /// </summary>
        public string AppName { get; set; }

        /// <summary>
        /// 版本名称（apk 的 versionName，ipa 的 CFBundleShortVersionString）
        /// </summary>
        public string AppVersion { get; set; }

        /// <summary>
        /// 包名（apk 的 package，ipa 的 CFBundleIdentifier）
        /// </summary>
        public string PackageName { get; set; }
    }
}
