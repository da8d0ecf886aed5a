// Stand-in for Apple's device library (iTunesMobileDevice.dll of Apple Mobile Device Support, which
// iTunes installs) and for the iPhone behind it. The iPhone is a folder (see IphoneFolder.cs): the one
// of MobileDevice.DeviceDir when set (tests), else of setting IphoneDeviceDir (relative to the program
// folder; default none: no iPhone). Whether the library is on the PC stands for the iTunes registry
// keys and the Apple Mobile Device service: setting AppleMobileDeviceSupport, "installed" (default),
// "stopped" (installed, its service not running) or "missing", or MobileDevice.Support when set.
// The functions answer as the library's do: 0 (kAMDSuccess) or an error number (AMDError).
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;

namespace iPhoneDevice
{
    /// <summary>
    /// Whether Apple Mobile Device Support is on the PC and running.
    /// </summary>
    public enum SupportState
    {
        Installed,
        Stopped,
        Missing
    }

    /// <summary>
    /// The library's error numbers the stand-in gives (those of Apple's kAMDError).
    /// </summary>
    public static class AMDError
    {
        public const int kAMDSuccess = 0;
        public const int kAMDUndefinedError = unchecked((int)0xe8000001);
        public const int kAMDReadError = unchecked((int)0xe8000004);
        public const int kAMDInvalidArgumentError = unchecked((int)0xe8000007);
        public const int kAMDNotFoundError = unchecked((int)0xe8000008);
        public const int kAMDPermissionError = unchecked((int)0xe800000a);
        public const int kAMDNotConnectedError = unchecked((int)0xe800000b);
        public const int kAMDPasswordProtectedError = unchecked((int)0xe800001a);
        public const int kAMDInvalidHostIDError = unchecked((int)0xe800001c);
        public const int kAMDSessionInactiveError = unchecked((int)0xe800001e);
        public const int kAMDInvalidServiceError = unchecked((int)0xe8000022);
    }

    /// <summary>
    /// The library's entry points that do not need a device.
    /// </summary>
    public static class MobileDevice
    {
        /// <summary>
        /// The iPhone's folder, instead of setting IphoneDeviceDir (set by tests).
        /// </summary>
        public static string DeviceDir;

        /// <summary>
        /// The state of Apple Mobile Device Support, instead of setting AppleMobileDeviceSupport (set
        /// by tests).
        /// </summary>
        public static SupportState? Support;

        /// <summary>
        /// Apple Mobile Device Support's state on this PC.
        /// </summary>
        public static SupportState GetSupportState()
        {
            if (Support.HasValue)
            {
                return Support.Value;
            }
            string setting = ConfigurationManager.AppSettings["AppleMobileDeviceSupport"];
            if (string.Equals(setting, "missing", StringComparison.OrdinalIgnoreCase))
            {
                return SupportState.Missing;
            }
            if (string.Equals(setting, "stopped", StringComparison.OrdinalIgnoreCase))
            {
                return SupportState.Stopped;
            }
            return SupportState.Installed;
        }

        /// <summary>
        /// The devices attached now (AMDCopyArrayOfDevices): the iPhone while its folder says present;
        /// none while the library is not running.
        /// </summary>
        public static List<AMDevice> AMDCopyArrayOfDevices()
        {
            List<AMDevice> devices = new List<AMDevice>();
            string dir = Folder();
            if (GetSupportState() == SupportState.Installed && dir != null)
            {
                IphoneFolder folder = new IphoneFolder(dir);
                if (folder.IsPresent())
                {
                    devices.Add(new AMDevice(folder, folder.Value("UniqueDeviceID")));
                }
            }
            return devices;
        }

        private static string Folder()
        {
            if (!string.IsNullOrEmpty(DeviceDir))
            {
                return DeviceDir;
            }
            string setting = ConfigurationManager.AppSettings["IphoneDeviceDir"];
            if (string.IsNullOrEmpty(setting))
            {
                return null;
            }
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, setting.Trim());
        }
    }
}
