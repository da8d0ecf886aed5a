namespace VELRINIX.BLL
{
    /// <summary>
    /// 交给页面的消息中使用的键和值
    /// </summary>
    public static class StringConsts
    {
        public const string ActionMethod = "ActionMethod";
        public const string NowState = "NowState";
        public const string UsedTime = "UsedTime";
        public const string TaskType = "TaskType";
        public const string DownloadCode = "DownloadCode";
        public const string AppInstallCode = "AppInstallCode";
        public const string TemplateID = "TemplateID";
        public const string Name = "Name";
        public const string PhoneType = "PhoneType";
        public const string ResourceType = "ResourceType";
        public const string Version = "Version";
        public const string Size = "Size";
        public const string IconAddress = "IconAddress";
        public const string FilePath = "FilePath";
        public const string Percent = "Percent";
        public const string Download = "Download";
        public const string Pending = "Pending";
        public const string ComponentDownloadIphoneClientStatusChanged = "ComponentDownloadIphoneClientStatusChanged";
        public const string ComponentDownloadIphoneClientProgressChanged = "ComponentDownloadIphoneClientProgressChanged";
        public const string ComponentDownloadIphoneDriverStatusChanged = "ComponentDownloadIphoneDriverStatusChanged";
        public const string DownloadResult = "DownloadResult";
        public const string DownloadResultMessage = "DownloadResultMessage";
        public const string DownloadResultArg = "DownloadResultArg";
        public const string DownloadMessageArg = "DownloadMessageArg";
        public const string Succeed = "Succeed";
        public const string Fail = "Fail";
        public const string CommonMessage = "CommonMessage";
        public const string Flash = "Flash";
        public const string ResourceId = "ResourceId";
    }
}
