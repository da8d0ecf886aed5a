namespace VELRINIX.BLL
{
    /// <summary>
    /// 临时文件和任务使用的名字（与System.Windows.Forms.Keys同名，放在本命名空间内优先使用）
    /// </summary>
    public static class Keys
    {
        /// <summary>
        /// 临时目录下本程序的子目录
        /// </summary>
        public const string TEMP_PATH = "VELRINIX";

        /// <summary>
        /// 手机截图临时文件名的前缀
        /// </summary>
        public const string TEMP_IMAGE_PREFIX = "screen_";

        /// <summary>
        /// 手机截图临时文件名的后缀（screencap -p 保存为PNG）
        /// </summary>
        public const string TEMP_IMAGE_POSTFIX = ".png";

        /// <summary>
        /// 视频导出任务的标识
        /// </summary>
        public const string VIDEO_VALUT = "VIDEO_VALUT";
    }
}
