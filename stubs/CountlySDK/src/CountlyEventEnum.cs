// Stand-in for the Countly analytics SDK (see Countly.cs): the event and phone type names the
// program records; their names are the event keys.
namespace CountlySDK
{
    public enum CountlyEventEnum
    {
        CONNECT,
        ConnectMobileSuc,
        ConnectMobileFail,
        MOBILE_PHONE_TYPE,
        BackupApp,
        UserLogin,
        CountlyEvent_InstallationSuccess,
        CountlyEvent_InstallationFailed,
        CountlyEvent_DownloadFailed
    }

    public enum PhoneTypeEnum
    {
        Android,
        Iphone
    }
}
