using System;
using IphoneMobileCore;

namespace IphoneConnection
{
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
    /// An iPhone connection event with the message for the user.
    /// </summary>
    public class IphoneConnecttionArgs : EventArgs
    {
        public IphoneConnecttionArgs(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }

    /// <summary>
    /// The Apple driver is missing or does not run: the user is asked to install it.
    /// </summary>
    public class NotifyUserInstallIphoneDriver : IphoneConnecttionArgs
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
    public class IphoneConnectingDoneArgs : IphoneConnecttionArgs
    {
        public IphoneConnectingDoneArgs(string message, iPhone iphone)
            : base(message)
        {
            Iphone = iphone;
        }

        public iPhone Iphone { get; private set; }
    }
}
