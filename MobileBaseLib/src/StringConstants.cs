namespace MobileBaseLib
{
    /// <summary>
    /// 手机操作返回给界面的错误信息
    /// </summary>
    public static class StringConstants
    {
        public const string TempFilePermissionsError = "复制安装包到临时目录失败，权限不足";

        /// <summary>
        /// {0} 错误名，{1} 错误号
        /// </summary>
        public const string TransferFileFailed = "传输安装包到手机失败：{0}（{1}）";

        /// <summary>
        /// {0} 错误名，{1} 错误号
        /// </summary>
        public const string AppInstallFailed = "安装应用失败：{0}（{1}）";

        public const string AppsGetListFailed = "获取应用列表失败";
    }
}
