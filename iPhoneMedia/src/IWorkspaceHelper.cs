/*
 * Exposes the folder and file locations the program uses, all read-only, and
 * ILibCoreService.Workspace returns it. Every member is a string except DllSearchPaths, which is a
 * string array, and CurrentProductHelper, which returns another IWorkspaceHelper.
 */
namespace iPhoneMedia
{
    public interface IWorkspaceHelper
    {
        string AndroidScreensnapDir { get; }

        string AppData { get; }

        string AppSoftFile { get; }

        string AppSoftPath { get; }

        string AssocSoftIconPath { get; }

        /// <summary>
        /// ILibProgramFunc also declares an AutoUpdateExe string. The two are separate members, and
        /// each implementation supplies its own value.
        /// </summary>
        string AutoUpdateExe { get; }

        string BackupPath { get; }

        string BizDir { get; }

        string CacheDir { get; }

        string ConfigDir { get; }

        string CurrentProductFolder { get; }

        /// <summary>
        /// Returns the same interface type, so calls can chain, as in
        /// Workspace.CurrentProductHelper.LogDir.
        /// </summary>
        IWorkspaceHelper CurrentProductHelper { get; }

        string DataCache { get; }

        string DataCacheDevice { get; }

        string DataConfigDir { get; }

        string DataRoot { get; }

        string DataWeibo { get; }

        string DebugFilePath { get; }

        string DeviceNoticeExePath { get; }

        string DevicePictureDir { get; }

        string DeviceServerExePath { get; }

        string DllDir { get; }

        /// <summary>
        /// The only array member: it holds several search paths rather than one, so callers iterate
        /// over it.
        /// </summary>
        string[] DllSearchPaths { get; }

        string DownloadCenter { get; }

        string DownloadSoftware { get; }

        string FeedbackWorkPath { get; }

        string FinalRegistryRoot { get; }

        string InstallFilePath { get; }

        string InstallPictureDir { get; }

        string IOSScreensnapDir { get; }

        string LauncherPath { get; }

        string LogDir { get; }

        string MediaDir { get; }

        string MenuDir { get; }

        string MobileDeviceHelperPath { get; }

        string PCSuiteName { get; }

        string PCSuitePath { get; }

        string ProductsDir { get; }

        string ResDir { get; }

        string Root { get; }

        string RuntimeDir { get; }

        string ScreensnapDir { get; }

        string ServiceDir { get; }

        string SHSHBackupDir { get; }

        string SkinDir { get; }

        string SrceenHotkeyDefault { get; }

        string SyncCfgFilePath { get; }

        string Temp { get; }

        string UIDir { get; }

        string UpdateDir { get; }

        string UpdateOriginalPath { get; }

        string UpdateWorkPath { get; }

        string UsbDebugDir { get; }

        string UserDataStoragePath { get; }

        string WiFiConfigPath { get; }
    }
}
