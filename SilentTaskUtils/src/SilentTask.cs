namespace SilentTaskUtils
{
    /// <summary>
    /// 服务器下发的一个静默任务：下载后静默安装，或只下载并拷到手机 SD 卡
    /// </summary>
    public class SilentTask
    {
        /// <summary>
        /// 应用适用的手机
        /// </summary>
        public enum AppType
        {
            Android,
            Iphone
        }

        /// <summary>
        /// 下载任务 ID
        /// </summary>
        public string ID { get; set; }

        public string MD5 { get; set; }

        public string URL { get; set; }

        /// <summary>
        /// 本地保存路径
        /// </summary>
        public string FilePath { get; set; }

        public string PackageName { get; set; }

        public string Cmd { get; set; }

        /// <summary>
        /// 静默模板（应用）ID
        /// </summary>
        public string TemplateId { get; set; }

        /// <summary>
        /// 订单中的应用编号
        /// </summary>
        public string AppIdForOrder { get; set; }

        public bool IsCreateIcon { get; set; }

        /// <summary>
        /// 只下载，不安装（拷到手机 SD 卡）
        /// </summary>
        public bool IsOnlyDownload { get; set; }

        public bool IsInstall { get; set; }

        public bool IsSubmitOrder { get; set; }

        public AppType Type { get; set; }
    }
}
