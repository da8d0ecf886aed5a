using System;
using System.Collections.Generic;
using System.Threading;
using IphoneMobileCore;
using iPhoneDevice;

namespace IphoneConnection
{
    /// <summary>
    /// Connects the iPhone attached to the PC through Apple's device library. Start watches on a
    /// thread of its own, every PollInterval: while Apple Mobile Device Support is missing or does
    /// not run it asks once for the driver (NotifyUserInstallIphoneDriver); once an iPhone is there
    /// it connects it; while the phone waits for its user to trust this computer it asks once for
    /// that (NotifyUserPressIphoneTrust) and tries again; it ends with IphonConnectSucceed (the
    /// phone, with a session open) or IphoneConnectFailed. Stop ends the watch and the session.
    /// </summary>
    public class IphoneMobileConnection
    {
        /// <summary>
        /// Milliseconds between two looks at the driver and the phone.
        /// </summary>
        public static int PollInterval = 500;

        private readonly object mLock = new object();

        /// <summary>
        /// Set by Stop; each Start watches with one of its own.
        /// </summary>
        private ManualResetEvent mStopped;

        private Thread mThread;

        private iPhone mIphone;

        public event EventHandler<IphoneConnectingDoneArgs> IphonConnectSucceed;

        public event EventHandler<IphoneConnectingDoneArgs> IphoneConnectFailed;

        public event EventHandler<NotifyUserInstallIphoneDriver> NotifyUserInstallIphoneDriver;

        public event EventHandler<IphoneConnecttionArgs> NotifyUserPressIphoneTrust;

        public void Start()
        {
            lock (mLock)
            {
                if (mThread != null)
                {
                    return;
                }
                mStopped = new ManualResetEvent(false);
                mThread = new Thread(Watch);
                mThread.IsBackground = true;
                mThread.Name = "IphoneMobileConnection";
                mThread.Start(mStopped);
            }
        }

        public void Stop()
        {
            iPhone iphone;
            // Not waiting for the watching thread (a handler of its events may be the caller): once
            // stopped it connects no phone, and one it is connecting it lets go itself.
            lock (mLock)
            {
                if (mStopped != null)
                {
                    mStopped.Set();
                }
                mThread = null;
                iphone = mIphone;
                mIphone = null;
            }
            if (iphone != null)
            {
                iphone.Disconnect();
            }
        }

        private void Watch(object state)
        {
            ManualResetEvent stopped = (ManualResetEvent)state;
            bool driverAsked = false;
            bool trustAsked = false;
            while (!stopped.WaitOne(0))
            {
                SupportState support = MobileDevice.GetSupportState();
                if (support != SupportState.Installed)
                {
                    if (!driverAsked)
                    {
                        driverAsked = true;
                        Logger.Logger.GetLogger(this).Info("Apple Mobile Device Support: " + support);
                        Raise(NotifyUserInstallIphoneDriver, new NotifyUserInstallIphoneDriver("Apple Mobile Device Support is " + (support == SupportState.Missing ? "not installed" : "not running"),
                            support == SupportState.Missing ? InstallIphoneDriverMode.DOWNLOAD_INSTALL : InstallIphoneDriverMode.INSTALL));
                    }
                }
                else
                {
                    driverAsked = false;
                    List<AMDevice> devices = MobileDevice.AMDCopyArrayOfDevices();
                    if (devices.Count > 0)
                    {
                        iPhone iphone = new iPhone(devices[0]);
                        int error = iphone.Connect();
                        if (error == (int)kAMDError.kAMDSuccess)
                        {
                            lock (mLock)
                            {
                                if (stopped.WaitOne(0))
                                {
                                    iphone.Disconnect();
                                    return;
                                }
                                mIphone = iphone;
                            }
                            Raise(IphonConnectSucceed, new IphoneConnectingDoneArgs("iPhone connected", iphone));
                            return;
                        }
                        if (error != (int)kAMDError.kAMDPasswordProtectedError)
                        {
                            Raise(IphoneConnectFailed, new IphoneConnectingDoneArgs("iPhone connect failed: " + (kAMDError)error, iphone));
                            return;
                        }
                        if (!trustAsked)
                        {
                            trustAsked = true;
                            Raise(NotifyUserPressIphoneTrust, new IphoneConnecttionArgs("Tap \"Trust\" on the iPhone"));
                        }
                    }
                }
                stopped.WaitOne(PollInterval);
            }
        }

        private void Raise<T>(EventHandler<T> handler, T args) where T : EventArgs
        {
            if (handler != null)
            {
                handler(this, args);
            }
        }
    }
}
