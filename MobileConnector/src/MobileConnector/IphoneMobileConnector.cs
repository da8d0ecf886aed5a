namespace MobileConnector
{
    using System;
    using Adb;
    using IphoneConnection;
    using CountlySDK;
    
    using System.Runtime.CompilerServices;
    using MobileBaseLib;

    /// <summary>
    /// Relays events from the native iPhone connection to this class's own subscribers and records
    /// a connect analytics event on success.
    /// </summary>
    public class IphoneMobileConnector : MobileConnector
    {
        // iphone native connection
        IphoneMobileConnection mNativeDaemon;

        // event user notify
        public event EventHandler<NotifyUserInstallIphoneDriver> NotifyUserInstallIphoneComponent;
        public event EventHandler<MobileConnectionArgs> NotifyUserPressIphoneTrust;
        public event EventHandler<IphoneConnectingDoneArgs> IphoneConnectSucceed;
        public event EventHandler<IphoneConnectingDoneArgs> IphoneConnectFailed;
        // connection lost
        public event EventHandler<MobileConnectionArgs> UsbDeviceRemove;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IphoneMobileConnector()
        {
            IsStoping = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        override public void Start(string msg = null)
        {
            // The timer starts before the native connection, so ConsumedTime includes its setup.
            base.Start(msg);
            // A new native connection is built on every Start; calling Start twice without Stop
            // leaves the first one running and subscribed.
            this.mNativeDaemon = new IphoneMobileConnection();
            this.mNativeDaemon.IphonConnectSucceed += this.OnIphoneConnectSucceed;
            this.mNativeDaemon.IphoneConnectFailed += this.OnIphoneConnectFailed;
            this.mNativeDaemon.NotifyUserInstallIphoneDriver += this.OnNotifyUserInstallIphoneDriver;
            this.mNativeDaemon.NotifyUserPressIphoneTrust += this.OnNotifyUserPressIphoneTrust;

            // Handlers are attached before starting so no early prompt or result is missed.
            this.mNativeDaemon.Start();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        override public void Stop()
        {
            base.Stop();
            if (this.mNativeDaemon != null)
            {
                try
                {
                    // Unsubscribing before stopping the native connection keeps late callbacks
                    // from reaching subscribers during shutdown.
                    this.mNativeDaemon.IphonConnectSucceed -= this.OnIphoneConnectSucceed;
                    this.mNativeDaemon.IphoneConnectFailed -= this.OnIphoneConnectFailed;
                    this.mNativeDaemon.NotifyUserInstallIphoneDriver -= this.OnNotifyUserInstallIphoneDriver;
                    this.mNativeDaemon.NotifyUserPressIphoneTrust -= this.OnNotifyUserPressIphoneTrust;

                    // IsStoping stays true if the native Stop throws, because the empty catch
                    // skips the reset.
                    this.IsStoping = true;
                    this.mNativeDaemon.Stop();
                    this.mNativeDaemon = null;
                    this.IsStoping = false;
                }
                catch { }

            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnNotifyUserInstallIphoneDriver(object sender, IphoneConnection.NotifyUserInstallIphoneDriver e)
        {
            // notify user
            EventHandler<NotifyUserInstallIphoneDriver> handler = this.NotifyUserInstallIphoneComponent;
            if (handler != null)
            {
                // Only DOWNLOAD_INSTALL is carried over as is; every other native mode is reported
                // as INSTALL.
                if (e.InstallIphoneDriverMode == IphoneConnection.InstallIphoneDriverMode.DOWNLOAD_INSTALL)
                {
                    handler(this, new NotifyUserInstallIphoneDriver(e.Message, InstallIphoneDriverMode.DOWNLOAD_INSTALL));
                }
                else
                {
                    handler(this, new NotifyUserInstallIphoneDriver(e.Message, InstallIphoneDriverMode.INSTALL));
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnNotifyUserPressIphoneTrust(object sender, IphoneConnection.IphoneConnecttionArgs e)
        {
            // notify user
            EventHandler<MobileConnectionArgs> handler = this.NotifyUserPressIphoneTrust;
            if (handler != null)
            {
                handler(this, new MobileConnectionArgs(e.Message));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnIphoneConnectSucceed(object sender, IphoneConnection.IphoneConnectingDoneArgs e)
        {
            // notify user
            EventHandler<IphoneConnectingDoneArgs> handler = this.IphoneConnectSucceed;
            if (handler != null)
            {
                handler(this, new IphoneConnectingDoneArgs(e.Message, e.Iphone));
            }

            // The analytics event is recorded even when no one subscribes to IphoneConnectSucceed.
            Segmentation segmentation = new Segmentation();
            segmentation.Add("Phone type", PhoneTypeEnum.Iphone.ToString());
            Countly.RecordEvent(CountlyEventEnum.CONNECT.ToString(), segmentation, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnIphoneConnectFailed(object sender, IphoneConnection.IphoneConnectingDoneArgs e)
        {
            // notify user
            EventHandler<IphoneConnectingDoneArgs> handler = this.IphoneConnectFailed;
            if (handler != null)
            {
                handler(this, new IphoneConnectingDoneArgs(e.Message, e.Iphone));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnUsbDeviceRemove()
        {
            // notify user
            EventHandler<MobileConnectionArgs> handler = this.UsbDeviceRemove;
            if (handler != null)
            {
                handler(this, new MobileConnectionArgs("Device Back Ground"));
            }
        }
    }
}
