namespace MobileConnector
{
    using System;
    using AssistantDataProvider;
    using MobileBaseLib;

    /// <summary>
    /// Outcome of a connection. The upper-case names are the connection library's, the others the
    /// wizard's names for the same values.
    /// </summary>
    public enum MobileConnectorResult
    {
        SUCCESSFUL,
        FAILED,
        TIMEOUT,
        Success = SUCCESSFUL,
        Failed = FAILED,
        TryAlternate = TIMEOUT
    }

    public enum InstallingUsbDriverResult
    {
        SUCCESSFUL,
        FAILED,
        TIMEOUT,
        Success = SUCCESSFUL,
        Failed = FAILED,
        Alternate = TIMEOUT
    }

    public enum InstallingAdbDriverResult
    {
        SUCCESSFUL,
        FAILED,
        TIMEOUT,
        Success = SUCCESSFUL,
        Failed = FAILED,
        Alternate = TIMEOUT
    }

    public enum GettingMobileInfoResult
    {
        SUCCESSFUL,
        FAILED,
        TIMEOUT,
        Success = SUCCESSFUL,
        Failed = FAILED,
        TryAlternate = TIMEOUT
    }

    /// <summary>
    /// State of the phone's adb device. For the wizard, Success is online, Waiting is waiting for
    /// the user to allow USB debugging (unauthorized), Failed is no usable adb device.
    /// </summary>
    public enum AdbDeviceStatusResult
    {
        UNAUTHORIZED,
        OFFLINE,
        ONLINE,
        ERROR,
        Success = ONLINE,
        Waiting = UNAUTHORIZED,
        Failed = ERROR
    }

    /// <summary>
    /// A connection event with the message for the user.
    /// </summary>
    public class MobileConnectionArgs : EventArgs
    {
        public MobileConnectionArgs(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }

    public class ConnectingDoneArgs : MobileConnectionArgs
    {
        public ConnectingDoneArgs(string message, MobileConnectorResult result = MobileConnectorResult.SUCCESSFUL)
            : base(message)
        {
            MobileConnectorResult = result;
        }

        public MobileConnectorResult MobileConnectorResult { get; private set; }
    }

    public class InstallingUsbDriverArgs : MobileConnectionArgs
    {
        public InstallingUsbDriverArgs(string message, InstallingUsbDriverResult result = InstallingUsbDriverResult.SUCCESSFUL)
            : base(message)
        {
            InstallingUsbDriverResult = result;
        }

        public InstallingUsbDriverResult InstallingUsbDriverResult { get; private set; }
    }

    public class InstallingAdbDriverArgs : MobileConnectionArgs
    {
        public InstallingAdbDriverArgs(string message, InstallingAdbDriverResult result = InstallingAdbDriverResult.SUCCESSFUL)
            : base(message)
        {
            InstallingAdbDriverResult = result;
        }

        public InstallingAdbDriverResult InstallingAdbDriverResult { get; private set; }
    }

    public class GettingMobileInfoArgs : MobileConnectionArgs
    {
        public GettingMobileInfoArgs(string message, GettingMobileInfoResult result = GettingMobileInfoResult.SUCCESSFUL, PhoneDescription mobileInfo = null)
            : base(message)
        {
            GettingMobileInfoResult = result;
            MobileInfo = mobileInfo;
        }

        public GettingMobileInfoResult GettingMobileInfoResult { get; private set; }

        public PhoneDescription MobileInfo { get; private set; }
    }

    public class AdbDeviceStatusArgs : MobileConnectionArgs
    {
        public AdbDeviceStatusArgs(string message, AdbDeviceStatusResult result = AdbDeviceStatusResult.UNAUTHORIZED)
            : base(message)
        {
            AdbDeviceStatusResult = result;
        }

        public AdbDeviceStatusResult AdbDeviceStatusResult { get; private set; }
    }

    /// <summary>
    /// A phone connected: its description, its functions and its entry in the phone data (null
    /// when it was not looked up).
    /// </summary>
    public class ConnectSucceededArgs : EventArgs
    {
        public ConnectSucceededArgs(PhoneDescription phoneDescription, AndroidFunction androidFunction, PhoneInfo phoneInfo)
        {
            PhoneDescription = phoneDescription;
            AndroidFunction = androidFunction;
            PhoneInfo = phoneInfo;
        }

        public PhoneDescription PhoneDescription { get; private set; }

        public AndroidFunction AndroidFunction { get; private set; }

        public PhoneInfo PhoneInfo { get; private set; }
    }

    /// <summary>
    /// A connection failed, with the reason as text.
    /// </summary>
    public class ConnectFailedArgs : MobileConnectionArgs
    {
        public ConnectFailedArgs(object reason)
            : base(reason == null ? null : reason.ToString())
        {
        }
    }

    /// <summary>
    /// How the Apple driver (Apple Mobile Device Support, which comes with iTunes) is to be put on
    /// the PC: installed again (it is there but does not run), or downloaded and installed.
    /// </summary>
    public enum InstallIphoneDriverMode
    {
        INSTALL,
        DOWNLOAD_INSTALL
    }

    /// <summary>
    /// The Apple driver is missing or does not run: the user is asked to install it.
    /// </summary>
    public class NotifyUserInstallIphoneDriver : MobileConnectionArgs
    {
        public NotifyUserInstallIphoneDriver(string message, InstallIphoneDriverMode mode)
            : base(message)
        {
            InstallIphoneDriverMode = mode;
        }

        public InstallIphoneDriverMode InstallIphoneDriverMode { get; private set; }
    }

    /// <summary>
    /// An iPhone connected, or failed to: the phone.
    /// </summary>
    public class IphoneConnectingDoneArgs : MobileConnectionArgs
    {
        public IphoneConnectingDoneArgs(string message, IphoneMobileCore.iPhone iphone)
            : base(message)
        {
            Iphone = iphone;
        }

        public IphoneMobileCore.iPhone Iphone { get; private set; }
    }
}
