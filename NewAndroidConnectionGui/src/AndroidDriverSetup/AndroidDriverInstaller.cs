/*
 * Turns events raised by an Android mobile connector into named status updates for the GUI, each
 * passed to the SetConnectionStatus callback together with a small dictionary of details.
 * AttachConnector subscribes the private handlers to the connector's events. While attached, each
 * handler logs and may report a status such as "InstallingUsbDriver" or "ConnectedMobile". A
 * USB-removal event unsubscribes all of them and drops the connector reference. The public methods
 * forward user choices (confirming USB debugging, reinstalling drivers, restarting the ADB server)
 * back to the stored connector, so they need an attached connector.
 */
using System;
using System.Collections.Generic;
using MobileConnector;
using Key = System.Tuple<string, string>;
using Value = System.String;
using sds = System.Collections.Generic.Dictionary<string, string>;
using Logger;
using System.Runtime.CompilerServices;

namespace AndroidDriverSetup
{
    /// <summary>
    /// Status, message and stop handling come from ConnectionMonitorBase. This class only adds the
    /// Android-specific event wiring.
    /// </summary>
    class AndroidDriverInstaller : ConnectionMonitorBase
    {
        /// <summary>
        /// Set only by AttachConnector and cleared to null by UnRegEvent; the public forwarding
        /// methods dereference it without a null check.
        /// </summary>
        private AndroidMobileConnector AndroidMobileConnector;

        /// <summary>
        /// Fixed tag sent as the Constants.status value in most reports, so the receiver can tell
        /// which listener produced the update.
        /// </summary>
        private String id;

        /// <summary>
        /// NoInlining, used on every member here, stops the JIT from inlining, so each method stays
        /// a separate stack frame.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AndroidDriverInstaller(Action<string, Dictionary<string, string>> setConnectionStatus)
        {
            id = "NewAndroidConnectionGui.AndroidEventListener";
            this.SetConnectionStatus = setConnectionStatus;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void AttachConnector(MobileConnector.MobileConnector n)
        {
            // Once the inherited stop flag is set, no new subscriptions are made.
            if (stop)
            {
                return;
            }
            if (n == null)
            {
                return;
            }
            // A connector of another type yields null here and is silently ignored, leaving the
            // field null.
            AndroidMobileConnector = n as AndroidMobileConnector;
            if (AndroidMobileConnector != null)
            {
                // This subscription list must stay in step with the removals in UnRegEvent, or
                // handlers would outlive the device and keep firing.
                AndroidMobileConnector.AdbDeviceStatus += new EventHandler<AdbDeviceStatusArgs>(AndroidUpdate_AdbDeviceStatus);
                AndroidMobileConnector.MobileModelName += new EventHandler<MobileConnectionArgs>(AndroidUpdate_MobileModelName);
                AndroidMobileConnector.NotifyUserOpenUsbDebug += new EventHandler<MobileConnectionArgs>(AndroidUpdate_NotifyUserOpenUsbDebug);
                AndroidMobileConnector.ConnectingDone += new EventHandler<ConnectingDoneArgs>(AndroidUpdate_ConnectingDone);
                AndroidMobileConnector.BeginInstallingUsbDriver += new EventHandler<InstallingUsbDriverArgs>(BeginInstallingUsbDriver);
                AndroidMobileConnector.EndInstallingUsbDriver += new EventHandler<InstallingUsbDriverArgs>(EndInstallingUsbDriver);
                AndroidMobileConnector.BeginGettingMobileInfo += new EventHandler<GettingMobileInfoArgs>(BeginGettingMobileInfo);
                AndroidMobileConnector.EndGettingMobileInfo += new EventHandler<GettingMobileInfoArgs>(EndGettingMobileInfo);
                AndroidMobileConnector.BeginInstallingAdbDriver += new EventHandler<InstallingAdbDriverArgs>(BeginInstallingAdbDriver);
                AndroidMobileConnector.EndInstallingAdbDriver += new EventHandler<InstallingAdbDriverArgs>(EndInstallingAdbDriver);
                AndroidMobileConnector.UsbDeviceRemove += new EventHandler<MobileConnectionArgs>(AndroidEventListener_UsbDeviceRemove);
                // BeginIdle and EndIdle are plain Action events, unlike the EventHandler events
                // above.
                AndroidMobileConnector.BeginIdle += new Action(BeginIdle_Handle);
                AndroidMobileConnector.EndIdle += new Action(EndIdle_Handle);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EndIdle_Handle()
        {
            // End of idle reports the same "PiPeplineEnd" status as the model-name event.
            PiPeplineEndIidle();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BeginIdle_Handle()
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AndroidUpdate_MobileModelName(object sender, MobileConnectionArgs e)
        {
            // Receiving the model name is treated as the end of the pipeline; the event args are
            // not used.
            Logger.Logger.GetLogger(this).Debug("Call AndroidUpdate_MobileModelName id:" + id);
            PiPeplineEndIidle();
            Logger.Logger.GetLogger(this).Debug("Call AndroidUpdate_MobileModelName done. id:" + id);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AndroidUpdate_NotifyUserOpenUsbDebug(Object sender, MobileConnectionArgs e)
        {
            Logger.Logger.GetLogger(this).Debug("AndroidUpdate_NotifyUserOpenUsbDebug: " + e.Message);
            var ss = new sds();
            ss.Add(Constants.status, id);
            ss.Add(Constants.message, e.Message);
            // The status name is passed exactly as written; the receiver must match this spelling.
            SetConnectionStatus("IdleFindMobileUsbDebugOpenNedd", ss);
            Logger.Logger.GetLogger(this).Debug("AndroidUpdate_NotifyUserOpenUsbDebug: done: " + e.Message);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AndroidUpdate_ConnectingDone(object sender, ConnectingDoneArgs e)
        {
            // Runs only when the tool's device type is "android", compared without regard to case;
            // otherwise the event is ignored, not even logged.
            if (MTools.mTools.GetDeviceType().ToLower() == "android")
            {
                Logger.Logger.GetLogger(this).Debug("ConnectingDone: " + ((MobileConnectionArgs)e).Message);
                var ss = new sds();
                // Only Success reports a status ("ConnectedMobile"). Failed and TryAlternate are
                // just logged, and any other result value does nothing.
                switch (e.MobileConnectorResult)
                {
                    case MobileConnectorResult.Failed:
                        Logger.Logger.GetLogger(this).Debug("ConnectingDone Failed: " + e.Message);
                        break;
                    case MobileConnectorResult.Success:

                        ss.Add(Constants.status, id);
                        ss.Add(Constants.message, e.Message);
                        SetConnectionStatus("ConnectedMobile", ss);
                        break;
                    case MobileConnectorResult.TryAlternate:
                        Logger.Logger.GetLogger(this).Debug("ConnectingDone TryAlternate: " + e.Message);
                        break;
                }
                Logger.Logger.GetLogger(this).Debug("ConnectingDone: " + e.Message);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BeginInstallingUsbDriver(Object sender, InstallingUsbDriverArgs e)
        {
            Logger.Logger.GetLogger(this).Debug("BeginInstallingUsbDriver: " + e.Message);

            var ss = new sds();
            ss.Add(Constants.status, id);
            ss.Add(Constants.message, e.Message);
            SetConnectionStatus("InstallingUsbDriver", ss);
            Logger.Logger.GetLogger(this).Debug("BeginInstallingUsbDriver: done: " + e.Message);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EndInstallingUsbDriver(Object sender, InstallingUsbDriverArgs e)
        {
            Logger.Logger.GetLogger(this).Debug("EndInstallingUsbDriver: " + e.Message);
            var ss = new sds();
            // Only a failed install reaches the GUI, as "InstallingUsbDriverFail". Success and
            // Alternate leave the last reported status in place.
            switch (e.InstallingUsbDriverResult)
            {
                case InstallingUsbDriverResult.Alternate:
                    break;
                case InstallingUsbDriverResult.Failed:
                    ss.Add(Constants.status, id);
                    ss.Add(Constants.message, e.Message);
                    SetConnectionStatus("InstallingUsbDriverFail", ss);
                    break;
                case InstallingUsbDriverResult.Success:
                    break;
            }
            // The cast to MobileConnectionArgs only changes the static type; it reads the same
            // Message as e.Message.
            Logger.Logger.GetLogger(this).Debug("EndInstallingUsbDriver: done: " + ((MobileConnectionArgs)e).Message);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BeginGettingMobileInfo(System.Object sender, GettingMobileInfoArgs e)
        {
            Logger.Logger.GetLogger(this).Debug("BeginGettingMobileInfo: " + ((MobileConnectionArgs)e).Message);
            var ss = new sds();
            ss.Add(Constants.status, id);
            ss.Add(Constants.message, e.Message);
            SetConnectionStatus("GettingMobileInfo", ss);
            Logger.Logger.GetLogger(this).Debug("BeginGettingMobileInfo: done: " + e.Message);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EndGettingMobileInfo(System.Object sender, GettingMobileInfoArgs e)
        {
            Logger.Logger.GetLogger(this).Debug("EndingGettingMobileInfo: " + e.Message);
            // Every branch is empty, so ending the mobile-info step reports nothing whatever the
            // result; only the log lines run.
            switch (e.GettingMobileInfoResult)
            {
                case GettingMobileInfoResult.Failed:
                    break;
                case GettingMobileInfoResult.Success:
                    //Do Nothing
                    break;
                case GettingMobileInfoResult.TryAlternate:
                    //Do Nothing
                    break;
            }
            Logger.Logger.GetLogger(this).Debug("EndingGettingMobileInfo: done: " + e.Message);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BeginInstallingAdbDriver(Object sender, InstallingAdbDriverArgs e)
        {
            Logger.Logger.GetLogger(this).Debug("BeginInstallingAdbDriver: " + e.Message);
            var ss = new sds();
            ss.Add(Constants.status, id);
            ss.Add(Constants.message, e.Message);
            SetConnectionStatus("InstallingAdbDriver", ss);
            Logger.Logger.GetLogger(this).Debug("BeginInstallingAdbDriver: done: " + e.Message);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EndInstallingAdbDriver(Object sender, InstallingAdbDriverArgs e)
        {
            Logger.Logger.GetLogger(this).Debug("EndInstallingAdbDriver: " + e.Message);
            var ss = new sds();
            // Same as the USB case: only Failed is reported, as "InstallingAdbDriverFail".
            switch (e.InstallingAdbDriverResult)
            {
                case InstallingAdbDriverResult.Alternate:
                    break;
                case InstallingAdbDriverResult.Failed:
                    ss.Add(Constants.status, id);
                    ss.Add(Constants.message, e.Message);
                    SetConnectionStatus("InstallingAdbDriverFail", ss);
                    break;
                case InstallingAdbDriverResult.Success:
                    break;
            }
            Logger.Logger.GetLogger(this).Debug("EndInstallingAdbDriver: done: " + e.Message);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AndroidUpdate_AdbDeviceStatus(object sender, AdbDeviceStatusArgs e)
        {
            // The same device-type check as in ConnectingDone applies.
            if (MTools.mTools.GetDeviceType().ToLower() == "android")
            {
                Logger.Logger.GetLogger(this).Debug("AdbDeviceStatus: " + e.Message);
                var ss = new sds();
                // These reports carry only Constants.message and no Constants.status key, unlike
                // the other handlers, so the receiver cannot read the id from them.
                switch (e.AdbDeviceStatusResult)
                {
                    case AdbDeviceStatusResult.Failed:
                        ss.Add(Constants.message, e.Message);
                        SetConnectionStatus("AdbDeviceFail", ss);
                        break;
                    case AdbDeviceStatusResult.Success:
                        ss.Add(Constants.message, e.Message);
                        SetConnectionStatus("ConnectedAdbDevice", ss);
                        break;
                    case AdbDeviceStatusResult.Waiting:
                        ss.Add(Constants.message, e.Message);
                        SetConnectionStatus("WaitingAdbDevice", ss);
                        break;
                }
                Logger.Logger.GetLogger(this).Debug("AdbDeviceStatus done: " + e.Message);
            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AndroidEventListener_UsbDeviceRemove(object sender, MobileConnectionArgs e)
        {
            // The base class's unregistering runs first, then this class removes its own handlers.
            // A removed device leaves the listener detached until AttachConnector is called again.
            base.ImpUnRegEvent();
            UnRegEvent();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UnRegEvent()
        {
            // When stop is set, handlers are left subscribed and the connector reference is kept.
            if (stop)
            {
                return;
            }
            try
            {
                if (AndroidMobileConnector != null)
                {
                    // Removing with a new delegate works because delegates compare equal when
                    // target and method match, so each line undoes the matching subscription in
                    // AttachConnector.
                    AndroidMobileConnector.AdbDeviceStatus -= new EventHandler<AdbDeviceStatusArgs>(AndroidUpdate_AdbDeviceStatus);
                    AndroidMobileConnector.MobileModelName -= new EventHandler<MobileConnectionArgs>(AndroidUpdate_MobileModelName);
                    AndroidMobileConnector.NotifyUserOpenUsbDebug -= new EventHandler<MobileConnectionArgs>(AndroidUpdate_NotifyUserOpenUsbDebug);
                    AndroidMobileConnector.ConnectingDone -= new EventHandler<ConnectingDoneArgs>(AndroidUpdate_ConnectingDone);
                    AndroidMobileConnector.BeginInstallingUsbDriver -= new EventHandler<InstallingUsbDriverArgs>(BeginInstallingUsbDriver);
                    AndroidMobileConnector.EndInstallingUsbDriver -= new EventHandler<InstallingUsbDriverArgs>(EndInstallingUsbDriver);
                    AndroidMobileConnector.BeginGettingMobileInfo -= new EventHandler<GettingMobileInfoArgs>(BeginGettingMobileInfo);
                    AndroidMobileConnector.EndGettingMobileInfo -= new EventHandler<GettingMobileInfoArgs>(EndGettingMobileInfo);
                    AndroidMobileConnector.BeginInstallingAdbDriver -= new EventHandler<InstallingAdbDriverArgs>(BeginInstallingAdbDriver);
                    AndroidMobileConnector.EndInstallingAdbDriver -= new EventHandler<InstallingAdbDriverArgs>(EndInstallingAdbDriver);
                    AndroidMobileConnector.UsbDeviceRemove -= new EventHandler<MobileConnectionArgs>(AndroidEventListener_UsbDeviceRemove);
                    AndroidMobileConnector.BeginIdle -= new Action(BeginIdle_Handle);
                    AndroidMobileConnector.EndIdle -= new Action(EndIdle_Handle);
                    // Clearing the field makes a second call do nothing. Afterwards the public
                    // forwarding methods have no connector to call.
                    AndroidMobileConnector = null;
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Shared by the EndIdle and MobileModelName handlers; reports "PiPeplineEnd" with the id
        /// and an empty message.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PiPeplineEndIidle()
        {
            Logger.Logger.GetLogger(this).Debug("PiPeplineEndIidle Start");
            try
            {
                var ss = new sds();
                ss.Add(Constants.status, id);
                ss.Add(Constants.message, "");
                SetConnectionStatus("PiPeplineEnd", ss);
            }
            catch (Exception ex)
            {
                Logger.Logger.GetLogger(this).Error(ex);
            }
            Logger.Logger.GetLogger(this).Debug("PiPeplineEndIidle Fisnish");
        }

        /// <summary>
        /// Forwards the user's confirmation that USB debugging is on. It needs an attached Android
        /// connector, or the dereference throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConfirmUsbDebugOpen()
        {
            // These user-action entries log under a fixed logger name instead of this instance.
            Logger.Logger.GetLogger("EpocAndorid").Info("NotifyUserSureUsbDebugOpen Start");
            AndroidMobileConnector.NotifyUserSureUsbDebugOpen();
            Logger.Logger.GetLogger("EpocAndorid").Info("NotifyUserSureUsbDebugOpen Fisnish");
        }
        /// <summary>
        /// Asks the connector to reinstall the USB driver. Progress comes back through the
        /// BeginInstallingUsbDriver and EndInstallingUsbDriver handlers if the connector raises
        /// them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReinstallUsbDriver()
        {
            Logger.Logger.GetLogger("EpocAndorid").Info("ReInstallUsbDriver Start");
            AndroidMobileConnector.ReInstallUsbDriver();
            Logger.Logger.GetLogger("EpocAndorid").Info("ReInstallUsbDriver Fisnish");
        }
        /// <summary>
        /// Asks the connector to reinstall the ADB driver. Results arrive through the ADB install
        /// handlers above.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReinstallAdbDriver()
        {

            Logger.Logger.GetLogger("EpocAndorid").Info("ReInstallAdbDriver Start");
            AndroidMobileConnector.ReInstallAdbDriver();
            Logger.Logger.GetLogger("EpocAndorid").Info("ReInstallAdbDriver Fisnish");
        }
        /// <summary>
        /// Asks the connector to restart the ADB server. Like the other forwarding methods, it
        /// requires AttachConnector to have stored a connector that no USB removal has since
        /// cleared.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RestartAdbServer()
        {
            Logger.Logger.GetLogger("EpocAndorid").Info("ReStartAdbServer Start");
            AndroidMobileConnector.ReStartAdbServer();
            Logger.Logger.GetLogger("EpocAndorid").Info("ReStartAdbServer Fisnish");
        }
    }
}
