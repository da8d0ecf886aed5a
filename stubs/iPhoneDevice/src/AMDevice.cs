// Stand-in for Apple's device library (iTunesMobileDevice.dll) and an iPhone: one attached device
// (AMDeviceRef) with its lockdown connection, pairing ("Trust this computer"), session, values and
// services. The iPhone's answers come from its folder (IphoneFolder.cs); a device whose folder no
// longer says present answers kAMDNotConnectedError.
using System;

namespace iPhoneDevice
{
    /// <summary>
    /// A service started on the device (AMDServiceConnectionRef): its name and device.
    /// </summary>
    public class AMService
    {
        internal AMService(AMDevice device, string name)
        {
            Device = device;
            Name = name;
        }

        public AMDevice Device { get; private set; }

        public string Name { get; private set; }
    }

    /// <summary>
    /// One attached iPhone.
    /// </summary>
    public class AMDevice
    {
        public const string AFC_SERVICE = "com.apple.afc";
        public const string AFC2_SERVICE = "com.apple.afc2";
        public const string INSTALLATION_PROXY_SERVICE = "com.apple.mobile.installation_proxy";
        public const string SPRINGBOARD_SERVICE = "com.apple.springboardservices";

        private bool mConnected;

        private bool mSession;

        internal AMDevice(IphoneFolder folder, string identifier)
        {
            Folder = folder;
            Identifier = identifier;
        }

        internal IphoneFolder Folder { get; private set; }

        /// <summary>
        /// The device's UDID (AMDeviceCopyDeviceIdentifier).
        /// </summary>
        public string Identifier { get; private set; }

        /// <summary>
        /// AMDeviceConnect: opens the lockdown connection.
        /// </summary>
        public int AMDeviceConnect()
        {
            if (!IsThere())
            {
                return AMDError.kAMDNotConnectedError;
            }
            mConnected = true;
            return AMDError.kAMDSuccess;
        }

        public int AMDeviceDisconnect()
        {
            mConnected = false;
            mSession = false;
            return AMDError.kAMDSuccess;
        }

        /// <summary>
        /// AMDeviceIsPaired: 1 when this computer is trusted, else 0.
        /// </summary>
        public int AMDeviceIsPaired()
        {
            return mConnected && IsThere() && Folder.IsTrusted() ? 1 : 0;
        }

        /// <summary>
        /// AMDevicePair: the phone asks its user to trust this computer; until the user has,
        /// kAMDPasswordProtectedError.
        /// </summary>
        public int AMDevicePair()
        {
            if (!mConnected || !IsThere())
            {
                return AMDError.kAMDNotConnectedError;
            }
            return Folder.IsTrusted() ? AMDError.kAMDSuccess : AMDError.kAMDPasswordProtectedError;
        }

        public int AMDeviceValidatePairing()
        {
            if (!mConnected || !IsThere())
            {
                return AMDError.kAMDNotConnectedError;
            }
            return Folder.IsTrusted() ? AMDError.kAMDSuccess : AMDError.kAMDInvalidHostIDError;
        }

        public int AMDeviceStartSession()
        {
            int error = AMDeviceValidatePairing();
            if (error == AMDError.kAMDSuccess)
            {
                mSession = true;
            }
            return error;
        }

        public int AMDeviceStopSession()
        {
            mSession = false;
            return AMDError.kAMDSuccess;
        }

        /// <summary>
        /// AMDeviceCopyValue: a lockdown value of a domain (null for the main one), null when the
        /// device has none or no session is open.
        /// </summary>
        public string AMDeviceCopyValue(string domain, string key)
        {
            if (Check() != AMDError.kAMDSuccess)
            {
                return null;
            }
            return Folder.Value(key);
        }

        /// <summary>
        /// AMDeviceStartService: afc, installation_proxy and springboardservices; afc2 only on a
        /// jailbroken phone.
        /// </summary>
        public int AMDeviceStartService(string name, out AMService service)
        {
            service = null;
            int error = Check();
            if (error != AMDError.kAMDSuccess)
            {
                return error;
            }
            if (name != AFC_SERVICE && name != INSTALLATION_PROXY_SERVICE && name != SPRINGBOARD_SERVICE
                && (name != AFC2_SERVICE || !Folder.IsJailbroken()))
            {
                return AMDError.kAMDInvalidServiceError;
            }
            service = new AMService(this, name);
            return AMDError.kAMDSuccess;
        }

        /// <summary>
        /// kAMDSuccess while the device is there with a session open.
        /// </summary>
        internal int Check()
        {
            if (!mConnected || !IsThere())
            {
                return AMDError.kAMDNotConnectedError;
            }
            return mSession ? AMDError.kAMDSuccess : AMDError.kAMDSessionInactiveError;
        }

        /// <summary>
        /// The folder still says present, for this same phone.
        /// </summary>
        private bool IsThere()
        {
            return Folder.IsPresent() && string.Equals(Folder.Value("UniqueDeviceID"), Identifier, StringComparison.OrdinalIgnoreCase);
        }
    }
}
