/*
 * Collects per-program settings: executable and folder names, command strings, URLs, a pipe name,
 * a port, a wait time, and the phone categories the program handles. Every member is read-only
 * except ConnectScheme.
 */
namespace iPhoneMedia
{
    public interface ILibProgramFunc
    {
        /// <summary>
        /// Takes a LibPhoneCategory, which is a flags type, so a caller may pass a combined value
        /// such as iOS | Android (3). PhoneArray lists the categories one by one.
        /// </summary>
        bool IsSupportPhone(LibPhoneCategory category);

        AndroidConnectType AndroidConnectType { get; }

        string AndroidDevicePictureUrl { get; }

        string AutoUpdateExe { get; }

        EnumConnectScheme ConnectScheme { get; set; }

        string DEAMON_NAME { get; }

        string Deamon_Servier { get; }

        string DeviceNoticeExe { get; }

        string DeviceServerExe { get; }

        string DriverURL { get; }

        string IOSDevicePictureUrl { get; }

        bool IsCService { get; }

        bool IsSupportAnyDoor { get; }

        string LauncherExe { get; }

        string MobileTray { get; }

        string PCSuite { get; }

        string PCSuiteExe { get; }

        LibPhoneCategory[] PhoneArray { get; }

        string PipeName { get; }

        int PORT { get; }

        string ProductFolder { get; }

        string REQUIRE_VERSION { get; }

        string Start_Command { get; }

        string Start_CommandEx { get; }

        string Stop_Command { get; }

        bool SupportService { get; }

        string TCP_FORWARD { get; }

        string UrlVer { get; }

        int WaitADBTime { get; }
    }
}
