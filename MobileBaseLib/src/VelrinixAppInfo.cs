namespace MobileBaseLib
{
    /// <summary>
    /// 手机上一个应用的信息，查可升级应用时再填上新版本
    /// </summary>
    public class VelrinixAppInfo
    {
        public string name;
        public string packageName;
        public string versionName;
        /// <summary>
        /// 图标文件名，位于 ScreenShootApi.PicturePath 下
        /// </summary>
        public string iconPath;
        public bool isSysApp;
        /// <summary>
        /// 大小（字节）
        /// </summary>
        public long size;
        public string newVersionName;
        public string templateId;
        public string newSize;
    }
}
