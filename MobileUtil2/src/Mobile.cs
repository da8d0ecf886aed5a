using System;
using AssistantDataProvider;
using MobileBaseLib;
using Tools;

namespace MobileUtil2
{
    /// <summary>
    /// One phone the program works with, Android or iPhone: its connector, its description once
    /// connected, and the operations the program runs on it. A subclass starts its connector in
    /// connect(); when the phone answers it sets PhoneDes, calls LoadPhoneDescription and then
    /// OnPhoneConnected, which raises PhoneConnected.
    /// </summary>
    public abstract class Mobile
    {
        /// <summary>
        /// Install speed in bytes per second assumed until an install has been measured.
        /// </summary>
        private const double DEFAULT_INSTALL_SPEED = 1024 * 1024;

        protected MobileConnector.MobileConnector mConnector;

        protected bool mIsPhoneConnected;

        protected bool mIsStarted;

        private double mInstallSpeed = DEFAULT_INSTALL_SPEED;

        /// <summary>
        /// Raised once the phone's description is loaded.
        /// </summary>
        public event EventHandler PhoneConnected;

        /// <summary>
        /// Raised when the connection fails or the phone goes away.
        /// </summary>
        public event EventHandler PhoneDisconnected;

        public bool IsPhoneConnected { get; set; }

        public PhoneDescription PhoneDes { get; set; }

        public string USB_ID { get; set; }

        public string Id { get; set; }

        /// <summary>
        /// "android" or "iPhone".
        /// </summary>
        public string Type
        {
            get { return getType(); }
        }

        public PhoneInfo PhoneInfo { get; set; }

        public MobileConnector.MobileConnector Connector
        {
            get { return mConnector; }
        }

        protected abstract string getType();

        public abstract void connect();

        public abstract void disconnect();

        /// <summary>
        /// Installs the package: Adb.AdbErrno.OK on success, else an AdbErrno, an Adb.InstallErrno
        /// or a message.
        /// </summary>
        public abstract object install(string apkPath, ApkInstallLocationMode apkInstallLocation, bool alwaysReinstall);

        public abstract bool uninstall(string packageName);

        public abstract bool isInstallToSdcardPossible();

        public abstract string GetInstalledAppPackage();

        /// <summary>
        /// Lists the apps of a type (SpecialPackageName.USER_APP, SYSTEM_APP, or "all") and gives
        /// onDone(true, List of VelrinixAppInfo) or onDone(false, message).
        /// </summary>
        public abstract bool ListApps(string type, Action<bool, object> onDone);

        /// <summary>
        /// The install speed in bytes per second of the last measured install, for the install
        /// progress estimate.
        /// </summary>
        public double getInstallSpeed(double fileSize)
        {
            return mInstallSpeed;
        }

        public void updateInstallSpeed(double fileSize, double speed)
        {
            // An install measured as taking no time gives an infinite speed, which is not kept.
            if (speed > 0 && !double.IsInfinity(speed))
            {
                mInstallSpeed = speed;
            }
        }

        /// <summary>
        /// A launcher shortcut is made by the phone helper app, whose commands are not in the
        /// project, so no shortcut is made.
        /// </summary>
        public virtual void CreateShortCut(string packageName)
        {
            Logger.Logger.GetLogger(this).Info("No shortcut for " + packageName + ": it needs the phone helper app");
        }

        protected void LoadPhoneDescription(PhoneInfo phoneInfo)
        {
            PhoneInfo = phoneInfo;
            Logger.Logger.GetLogger(this).Info("Phone " + getType() + " " + (PhoneDes == null ? "" : PhoneDes.ModelName)
                + ", model " + (phoneInfo == null || phoneInfo.mobileInfo == null ? "unknown" : phoneInfo.mobileInfo.MODEL_ID));
        }

        protected void OnPhoneConnected()
        {
            EventHandler handler = PhoneConnected;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// reason: the connector's event args, or null.
        /// </summary>
        protected void OnPhoneDisconnected(object reason)
        {
            EventHandler handler = PhoneDisconnected;
            if (handler != null)
            {
                handler(this, reason as EventArgs ?? EventArgs.Empty);
            }
        }
    }
}
