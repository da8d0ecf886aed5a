namespace VELRINIX.BLL
{
    /// <summary>
    /// 交给页面的键、值和消息
    /// </summary>
    public abstract partial class VelrinixMainBLL
    {
        private const string status_KEY = "status";
        private const string status_VALUE_ONLINE = "online";
        private const string status_VALUE_OFFLINE = "offline";
        private const string versionCode_KEY = "versionCode";
        private const string version_KEY = "version";
        private const string clientTypeMode_KEY = "clientTypeMode";
        private const string clientType_KEY = "clientType";
        private const string name_KEY = "name";
        private const string result_KEY = "result";
        private const string result_FAILED = "failed";
        private const string statu_lable_mobile_status = "status";
        private const string statu_lable_mobile_sdk = "sdk";
        private const string statu_lable_mobile_deviceName = "deviceName";
        private const string statu_lable_mobile_cpucode = "cpucode";
        private const string statu_lable_mobile_cpu = "cpu";
        private const string statu_label_mobile_version = "version";
        private const string statu_label_mobile_mobiletype = "mobiletype";
        private const string statu_label_mobile_deviceId = "deviceId";
        private const string statu_label_mobile_detailstatus = "detailstatus";
        private const string statu_label_mobile_cpuType = "cpuType";
        private const string statu_label_mobile_area = "area";
        private const string NEW_MOBILE_DRIVER = "NEW_MOBILE_DRIVER";
        private const string Exporting = "Exporting";
        private const string ExportSuccessfulyMsg = "ExportSuccessfulyMsg";
        private const string StartImportingVideoForWindows = "StartImportingVideoForWindows";
        private const string ImportSuccessfulyMsg = "ImportSuccessfulyMsg";
    }
}
