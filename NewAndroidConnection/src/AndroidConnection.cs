/*
 * Tracks one Android phone through USB plug-in, driver installation, adb detection and phone-info
 * retrieval, using a state machine in which the current AndroidConnectionState decides how each
 * notification is handled. Device events from the USB client and the adb watcher, and the results
 * of background transaction bodies, enter through Notify methods that lock syncRoot and forward to
 * the current state. The states call back into the internal helpers here to find devices, install
 * or check drivers, poll, wait, and raise the public events. InitState must run before any
 * notification, because currentState is dereferenced without a null check. NotifyUsbDevicePlugIn
 * supplies usbId, which most USB lookups key on, and Clean undoes the subscriptions and resets the
 * shared fields.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Adb;
using MobileBaseLib;
using Tools.AsyncTransaction;
using USB;

namespace NewAndroidConnection
{
    public class AndroidConnection
    {
        /// <summary>
        /// Used by Wait when it is called with 0 or with no argument, which gives a 5000 ms sleep.
        /// </summary>
        private const int DefaultWaitTime = 5000;
        /// <summary>
        /// Timeout for WaitForAdbDevice: if the watched atom has not succeeded within 5000 ms, the
        /// current state receives NotifyWaitingForAdbDeviceTimeout.
        /// </summary>
        private const int WaitForAdbDeviceTimeout = 5000;

        /// <summary>
        /// The internal On... methods below raise these events on whatever thread calls them. For
        /// driver installs and info retrieval, that is the thread running the transaction body.
        /// </summary>
        public event EventHandler<AndroidConnectionStateArgs> StateChanged;
        public event EventHandler<InstallingUsbDriverArgs> BeginInstallingUsbDriver;
        public event EventHandler<InstallingUsbDriverArgs> EndInstallingUsbDriver;
        public event EventHandler<InstallingAdbDriverArgs> BeginInstallingAdbDriver;
        public event EventHandler<InstallingAdbDriverArgs> EndInstallingAdbDriver;
        public event EventHandler<GettingMobileInfoArgs> BeginGettingMobileInfo;
        public event EventHandler<GettingMobileInfoArgs> EndGettingMobileInfo;
        public event EventHandler<MobileConnectionArgs> NotifyUserOpenUsbDebug;
        public event EventHandler<ConnectingDoneArgs> ConnectingDone;
        public event EventHandler<MobileConnectionArgs> UsbDeviceNotFound;
        public event EventHandler<AdbDeviceStatusArgs> AdbDeviceStatus;

        /// <summary>
        /// Loop flag for PollAdbUsbDevice, which keeps polling while it is true.
        /// StopWaitingForAdbUsbDevice, the 2500 ms timeout callback and Clean all set it to false.
        /// </summary>
        private bool isWaitingForAdbUsbDevice;
        /// <summary>
        /// Set by NotifyUsbDevicePlugIn and cleared by Clean. While it is false, USB list changes
        /// are not forwarded to the state and adb removals are ignored.
        /// </summary>
        private bool isUsbDevicePlugged;
        /// <summary>
        /// Client handed over at plug-in. Its node-change and removal events are subscribed in
        /// NotifyUsbDevicePlugIn and unsubscribed in Clean.
        /// </summary>
        private USBClient usbClient;
        /// <summary>
        /// Replaced only through the State setter, so every change runs Leave on the old state and
        /// Enter on the new one.
        /// </summary>
        private AndroidConnectionState currentState;
        /// <summary>
        /// Serializes state transitions and forwarding. Monitor locks are reentrant, so a state
        /// handler that sets State or calls another Notify method from inside a locked call on the
        /// same thread does not deadlock.
        /// </summary>
        private object syncRoot;
        /// <summary>
        /// Node chosen and cached by FindUsbDevice. InstallUsbDriver, HasUsbDriver and
        /// CheckUsbDriverInstalled read it, and Clean sets it to null.
        /// </summary>
        private USBDevice usbDevice;
        /// <summary>
        /// Node cached by FindAdbUsbDevice. InstallAdbDriver and CheckAdbDriverInstalled act on
        /// whatever it holds at the time they are called.
        /// </summary>
        private USBDevice adbUsbDevice;
        /// <summary>
        /// Snapshot of the nodes for usbId. It is taken at plug-in, replaced on list changes only
        /// when the new query is non-empty, and re-queried in HandleUsbDeviceRemoved.
        /// </summary>
        private List<USBDevice> usbDeviceList;
        private string adbSerialNumber;
        /// <summary>
        /// Set at plug-in and emptied by Clean. Active returns immediately while it is null or
        /// empty.
        /// </summary>
        private string usbId;
        /// <summary>
        /// Written only through SetMatchedUsbHid.
        /// </summary>
        private string matchedUsbHid;
        /// <summary>
        /// Started in the constructor and stopped only in OnConnectingSucceeded, so it times from
        /// object creation to the first successful connection.
        /// </summary>
        private Stopwatch connectingStopwatch;
        /// <summary>
        /// The tracked adb device. It is set by InitState or by the first add event while nothing
        /// is tracked, swapped for a fresh object by IsAdbDeviceStillOffline, and set to null on a
        /// matching removal or by Clean.
        /// </summary>
        internal AdbDevice adbDevice;
        /// <summary>
        /// Atom of the most recent ADB driver install. Each InstallAdbDriver call that finds a
        /// device replaces it.
        /// </summary>
        internal AsyncTransactionAtom adbDriverTransaction;
        /// <summary>
        /// Atom of the most recent USB driver install. Each InstallUsbDriver call that finds a
        /// device replaces it.
        /// </summary>
        internal AsyncTransactionAtom usbDriverTransaction;

        /// <summary>
        /// Shared instance built by the static initializer. The constructor is still public, so
        /// separate instances can exist, each with its own state and subscriptions.
        /// </summary>
        public static AndroidConnection Instance = new AndroidConnection();

        internal string UsbId
        {
            get { return usbId; }
        }

        /// <summary>
        /// Records the hardware id of the matched adb device node.
        /// </summary>
        internal void SetMatchedUsbHid(string usbHid)
        {
            matchedUsbHid = usbHid;
        }

        /// <summary>
        /// Starts with the poll flag set and the connection stopwatch already running. No state is
        /// assigned, so InitState has to follow before any Notify call.
        /// </summary>
        public AndroidConnection()
        {
            isWaitingForAdbUsbDevice = true;
            syncRoot = new object();
            connectingStopwatch = new Stopwatch();
            connectingStopwatch.Start();
        }

        /// <summary>
        /// Subscribes to the adb watcher and picks the first state. A found device in adb state 1
        /// goes to info retrieval, state 2 to an online wait built with true, and any other state
        /// to an online wait built with false. With no device, the choice depends on
        /// isOpenUsbDebug.
        /// </summary>
        public void InitState(bool isOpenUsbDebug)
        {
            lock (syncRoot)
            {
                Logger.Logger.GetLogger("").Info("");
                // Subscribing first, inside the lock, means a device that appears during the
                // lookup is not missed. Its add event waits on syncRoot, then either adopts the
                // device or is ignored by the null check if the lookup already found one.
                NewAdbDeviceWatcher.NewAdbDeviceWatcher.getInstance().DeviceAddEvent += OnAdbDeviceAdded;
                NewAdbDeviceWatcher.NewAdbDeviceWatcher.getInstance().DeviceRemoveEvent += OnAdbDeviceRemoved;
                AdbDevice device = FindAdbDevice();
                if (device != null)
                {
                    adbDevice = device;
                    // Subscribed here so that later adb state changes of the adopted device reach
                    // OnAdbDeviceStateChanged.
                    adbDevice.DeviceStateChanged += OnAdbDeviceStateChanged;
                    if (device.State == 1)
                    {
                        State = new GettingMobileInfoState();
                    }
                    else if (device.State == 2)
                    {
                        State = new WaitingForAdbDeviceOnlineState(this, true);
                    }
                    else
                    {
                        State = new WaitingForAdbDeviceOnlineState(this, false);
                    }
                }
                else if (isOpenUsbDebug)
                {
                    State = new InitialState();
                }
                else
                {
                    State = new UsbDebugOpenState();
                }
                Logger.Logger.GetLogger("").Info("");
            }
        }

        /// <summary>
        /// Detaches from the adb watcher and the USB client and resets the connection fields. The
        /// current state, usbDeviceList and adbUsbDevice are left as they are.
        /// </summary>
        public void Clean()
        {
            try
            {
                NewAdbDeviceWatcher.NewAdbDeviceWatcher.getInstance().DeviceAddEvent -= OnAdbDeviceAdded;
                NewAdbDeviceWatcher.NewAdbDeviceWatcher.getInstance().DeviceRemoveEvent -= OnAdbDeviceRemoved;
                if (usbClient != null)
                {
                    usbClient.DeviceDevNodeChange -= OnUsbDevNodeChanged;
                    usbClient.DeviceRemoveEvent -= OnUsbDeviceRemoved;
                }
            }
            catch (Exception e)
            {
                // A failure while unsubscribing is only logged. The finally block still resets
                // every field.
                Logger.Logger.GetLogger(this).Error("" + e.ToString());
            }
            finally
            {
                // Setting the flag to false also ends a running PollAdbUsbDevice loop after its
                // current one-second sleep.
                isWaitingForAdbUsbDevice = false;
                isUsbDevicePlugged = false;
                adbSerialNumber = string.Empty;
                usbId = string.Empty;
                usbClient = null;
                usbDevice = null;
                if (adbDevice != null)
                {
                    adbDevice.DeviceStateChanged -= OnAdbDeviceStateChanged;
                }
                adbDevice = null;
            }
        }

        /// <summary>
        /// Runs for every device the watcher adds, but adopts a device only while none is tracked,
        /// so a second phone cannot replace the first. The adopted device's adb state is forwarded
        /// at once: 1 as online, 2 as unauthorized, anything else as offline.
        /// </summary>
        private void OnAdbDeviceAdded(AdbDevice device)
        {
            lock (syncRoot)
            {
                Logger.Logger.GetLogger("").Info("");
                if (adbDevice == null)
                {
                    adbDevice = device;
                    adbDevice.DeviceStateChanged += OnAdbDeviceStateChanged;
                    if (adbDevice.State == 1)
                    {
                        NotifyAdbDeviceOnline(device);
                    }
                    else if (adbDevice.State == 2)
                    {
                        NotifyAdbDeviceUnauthorized(device);
                    }
                    else
                    {
                        NotifyAdbDeviceOffline(device);
                    }
                }
                Logger.Logger.GetLogger("").Info("");
            }
        }

        /// <summary>
        /// Called by the tracked device on its own thread. It takes no lock itself, but each Notify
        /// method it calls does. An argument of 1 is forwarded as online; otherwise the tracked
        /// device's current State chooses unauthorized for 2 and offline for the rest.
        /// </summary>
        private void OnAdbDeviceStateChanged(int deviceState)
        {
            Logger.Logger.GetLogger("").Info("");
            if (deviceState == 1)
            {
                NotifyAdbDeviceOnline(adbDevice);
            }
            else if (adbDevice.State == 2)
            {
                NotifyAdbDeviceUnauthorized(adbDevice);
            }
            else
            {
                NotifyAdbDeviceOffline(adbDevice);
            }
            Logger.Logger.GetLogger("").Info("");
        }

        /// <summary>
        /// Acts only when the removed device has the same serial number as the tracked one and a
        /// USB plug-in has been seen. It unsubscribes and sets the field to null before telling the
        /// state, so the state never sees a stale tracked device.
        /// </summary>
        private void OnAdbDeviceRemoved(AdbDevice device)
        {
            lock (syncRoot)
            {
                Logger.Logger.GetLogger("").Info("");
                if (adbDevice != null && adbDevice.SerialNumber == device.SerialNumber && isUsbDevicePlugged)
                {
                    adbDevice.DeviceStateChanged -= OnAdbDeviceStateChanged;
                    adbDevice = null;
                    currentState.NotifyAdbDeviceRemoved(this, device);
                }
                Logger.Logger.GetLogger("").Info("");
            }
        }

        /// <summary>
        /// Reading needs no lock. Setting locks syncRoot and needs a non-null value, because
        /// value.GetType() is called for the log line before anything else.
        /// </summary>
        public AndroidConnectionState State
        {
            get
            {
                return currentState;
            }
            internal set
            {
                lock (syncRoot)
                {
                    Logger.Logger.GetLogger("").Info(string.Format("", currentState == null ? "" : currentState.GetType().Name, value.GetType().Name));
                    // The order matters: Leave runs on the old state, the field is swapped, Enter
                    // runs on the new one, and only then do StateChanged listeners see the new
                    // state.
                    AndroidConnectionState preState = currentState;
                    if (preState != null)
                    {
                        preState.Leave(this);
                    }
                    currentState = value;
                    currentState.Enter(this);
                    OnStateChanged(preState, currentState);
                    Logger.Logger.GetLogger("").Info(string.Format("", preState == null ? "" : preState.GetType().Name, currentState.GetType().Name));
                }
            }
        }

        /// <summary>
        /// Entry point when a phone's USB device appears. It records usbId and the client,
        /// subscribes to the client's node-change and removal events, snapshots the node list, and
        /// then lets the current state react.
        /// </summary>
        public void NotifyUsbDevicePlugIn(DeviceInfo deviceInfo)
        {
            lock (syncRoot)
            {
                Logger.Logger.GetLogger("").Info("");
                isUsbDevicePlugged = true;
                usbId = deviceInfo.UsbId;
                usbClient = deviceInfo.UsbClient;
                usbClient.DeviceDevNodeChange += OnUsbDevNodeChanged;
                usbClient.DeviceRemoveEvent += OnUsbDeviceRemoved;
                // The snapshot is taken before forwarding, so the state's handler can already call
                // FindAdbUsbDevice on it.
                usbDeviceList = UsbDeviceHelper.GetUsbDeviceListByUsbId(usbId);
                currentState.NotifyUsbDevicePlugIn(this, usbId);
                Logger.Logger.GetLogger("").Info("");
            }
        }

        /// <summary>
        /// Any node change triggers a full re-query by usbId instead of using the event data.
        /// </summary>
        private void OnUsbDevNodeChanged(object sender, EventArgs e)
        {
            NotifyUsbDeviceListChanged();
        }

        /// <summary>
        /// The cast to DeviceEventArgs throws for any other EventArgs type.
        /// </summary>
        private void OnUsbDeviceRemoved(object sender, EventArgs e)
        {
            DeviceEventArgs args = (DeviceEventArgs)e;
            USBDevice device = args.Device;
            lock (syncRoot)
            {
                // Forwards only removals whose hardware id contains usbId as a substring, and
                // drops them while the current state reports a driver installation in progress.
                if (device.HId.Contains(usbId) && !currentState.IsInstallingDriver(this))
                {
                    NotifyUsbDeviceRemoved(device.HId);
                }
            }
        }

        /// <summary>
        /// Forwards a USB removal with the removed node's hardware id; states can use
        /// HandleUsbDeviceRemoved to decide whether the phone is really gone.
        /// </summary>
        internal void NotifyUsbDeviceRemoved(string usbHid)
        {
            lock (syncRoot)
            {
                Logger.Logger.GetLogger("").Info("");
                currentState.NotifyUsbDeviceRemoved(this, usbHid);
                Logger.Logger.GetLogger("").Info("");
            }
        }

        /// <summary>
        /// Re-queries the nodes for usbId. A non-empty result replaces the snapshot and is
        /// forwarded to the state only after a plug-in has been seen.
        /// </summary>
        public void NotifyUsbDeviceListChanged()
        {
            lock (syncRoot)
            {
                Logger.Logger.GetLogger("").Info("");
                List<USBDevice> devices = UsbDeviceHelper.GetUsbDeviceListByUsbId(usbId);
                if (devices != null && devices.Count != 0)
                {
                    usbDeviceList = devices;
                    if (isUsbDevicePlugged)
                    {
                        currentState.NotifyUsbDeviceListChanged(this, usbDeviceList);
                    }
                }
                else
                {
                    // An empty result keeps the old snapshot and asks the shared USB client to
                    // update, and the next node-change event then re-enters this method.
                    Logger.Logger.GetLogger(this).Info("");
                    USBClient.GetInstance().update();
                }
                Logger.Logger.GetLogger("").Info("");
            }
        }

        /// <summary>
        /// Like the other Notify methods below, this only logs and forwards to the current state
        /// under syncRoot, so results arriving from transaction threads are handled one at a time.
        /// </summary>
        public void NotifyUsbDriverInstallingSuccessful()
        {
            lock (syncRoot)
            {
                Logger.Logger.GetLogger("").Info("");
                currentState.NotifyUsbDriverInstallingSuccessful(this);
                Logger.Logger.GetLogger("").Info("");
            }
        }

        public void NotifyUsbDriverInstallingFailed()
        {
            lock (syncRoot)
            {
                Logger.Logger.GetLogger("").Info("");
                currentState.NotifyUsbDriverInstallingFailed(this);
                Logger.Logger.GetLogger("").Info("");
            }
        }

        public void NotifyAdbDriverInstallingSuccessful()
        {
            lock (syncRoot)
            {
                Logger.Logger.GetLogger("").Info("");
                currentState.NotifyAdbDriverInstallingSuccessful(this);
                Logger.Logger.GetLogger("").Info("");
            }
        }

        public void NotifyAdbDriverInstallingFailed()
        {
            lock (syncRoot)
            {
                Logger.Logger.GetLogger("").Info("");
                currentState.NotifyAdbDriverInstallingFailed(this);
                Logger.Logger.GetLogger("").Info("");
            }
        }

        public void NotifyWaitingForAdbDeviceTimeout()
        {
            lock (syncRoot)
            {
                Logger.Logger.GetLogger("").Info("");
                currentState.NotifyWaitingForAdbDeviceTimeout(this);
                Logger.Logger.GetLogger("").Info("");
            }
        }

        public void NotifyWaitingForAdbUsbDeviceTimeout()
        {
            lock (syncRoot)
            {
                Logger.Logger.GetLogger("").Info("");
                currentState.NotifyWaitingForAdbUsbDeviceTimeout(this);
                Logger.Logger.GetLogger("").Info("");
            }
        }

        /// <summary>
        /// The parameter named Debug carries the phone description that RefreshPhoneDescription
        /// returned.
        /// </summary>
        public void NotifyGettingMobileInfoSuccessful(AndroidFunction androidFunction, PhoneDescription Debug)
        {
            lock (syncRoot)
            {
                Logger.Logger.GetLogger("").Info("");
                currentState.NotifyGettingMobileInfoSuccessful(this, androidFunction, Debug);
                Logger.Logger.GetLogger("").Info("");
            }
        }

        public void NotifyGettingMobileInfoFailed()
        {
            lock (syncRoot)
            {
                Logger.Logger.GetLogger("").Info("");
                currentState.NotifyGettingMobileInfoFailed(this);
                Logger.Logger.GetLogger("").Info("");
            }
        }

        public void NotifyUserSureUsbDebugOpen()
        {
            lock (syncRoot)
            {
                Logger.Logger.GetLogger("").Info("");
                currentState.NotifyUserSureUsbDebugOpen(this);
                Logger.Logger.GetLogger("").Info("");
            }
        }

        public void NotifyGettingUsbInfoSuccessful()
        {
            lock (syncRoot)
            {
                Logger.Logger.GetLogger("").Info("");
                currentState.NotifyGettingUsbInfoSuccessful(this);
                Logger.Logger.GetLogger("").Info("");
            }
        }

        public void NotifyGettingUsbInfoFailed()
        {
            lock (syncRoot)
            {
                Logger.Logger.GetLogger("").Info("");
                currentState.NotifyGettingUsbInfoFailed(this);
                Logger.Logger.GetLogger("").Info("");
            }
        }

        /// <summary>
        /// Virtual, as are the other adb Notify methods, so a subclass can intercept adb events
        /// before they reach the state.
        /// </summary>
        public virtual void NotifyAdbDeviceOnline(AdbDevice adbDevice)
        {
            lock (syncRoot)
            {
                Logger.Logger.GetLogger("").Info("");
                currentState.NotifyAdbDeviceOnline(this, adbDevice);
                Logger.Logger.GetLogger("").Info("");
            }
        }

        public virtual void NotifyAdbDeviceRemoved(AdbDevice adbDevice)
        {
            lock (syncRoot)
            {
                Logger.Logger.GetLogger("").Info("");
                currentState.NotifyAdbDeviceRemoved(this, adbDevice);
                Logger.Logger.GetLogger("").Info("");
            }
        }

        public virtual void NotifyAdbDeviceOffline(AdbDevice adbDevice)
        {
            lock (syncRoot)
            {
                Logger.Logger.GetLogger("").Info("");
                currentState.NotifyAdbDeviceOffline(this, adbDevice);
                Logger.Logger.GetLogger("").Info("");
            }
        }

        public virtual void NotifyAdbDeviceUnauthorized(AdbDevice adbDevice)
        {
            lock (syncRoot)
            {
                Logger.Logger.GetLogger("").Info("");
                currentState.NotifyAdbDeviceUnauthorized(this, adbDevice);
                Logger.Logger.GetLogger("").Info("");
            }
        }

        /// <summary>
        /// Reached from the callback of WaitForAdbDeviceOnline when its 2000 ms wait does not
        /// succeed.
        /// </summary>
        public virtual void NotifyWaitingForAdbDeviceOnlineTimeout()
        {
            lock (syncRoot)
            {
                Logger.Logger.GetLogger("").Info("");
                currentState.NotifyWaitingForAdbDeviceOnlineTimeout(this);
                Logger.Logger.GetLogger("").Info("");
            }
        }

        /// <summary>
        /// Private; only CheckUsbDriverInstalled reports through this method and its successful
        /// counterpart.
        /// </summary>
        private void NotifyCheckingUsbDriverFailed()
        {
            lock (syncRoot)
            {
                Logger.Logger.GetLogger("").Info("");
                currentState.NotifyCheckingUsbDriverFailed(this);
                Logger.Logger.GetLogger("").Info("");
            }
        }

        private void NotifyCheckingUsbDriverSuccessful()
        {
            lock (syncRoot)
            {
                Logger.Logger.GetLogger("").Info("");
                currentState.NotifyCheckingUsbDriverSuccessful(this);
                Logger.Logger.GetLogger("").Info("");
            }
        }

        /// <summary>
        /// The delegate is copied to a local before the null check, so an unsubscribe on another
        /// thread between the check and the call cannot make the call hit null. The parameter
        /// currentState shadows the field.
        /// </summary>
        protected void OnStateChanged(AndroidConnectionState preState, AndroidConnectionState currentState)
        {
            EventHandler<AndroidConnectionStateArgs> handler = StateChanged;
            if (handler != null)
            {
                handler(this, new AndroidConnectionStateArgs(preState, currentState));
            }
        }

        /// <summary>
        /// Picks the first node in the snapshot flagged as an adb device. With a null or empty
        /// snapshot it leaves adbUsbDevice alone and returns whatever was cached before.
        /// </summary>
        internal USBDevice FindAdbUsbDevice()
        {
            if (usbDeviceList != null && usbDeviceList.Count != 0)
            {
                adbUsbDevice = usbDeviceList.Find(device => device.IsAdbDevice);
            }
            return adbUsbDevice;
        }

        /// <summary>
        /// Same search over a list the caller supplies, except that a null or empty list clears the
        /// cache and returns null.
        /// </summary>
        internal USBDevice FindAdbUsbDevice(List<USBDevice> list)
        {
            if (list != null && list.Count != 0)
            {
                adbUsbDevice = list.Find(device => device.IsAdbDevice);
            }
            else
            {
                adbUsbDevice = null;
                Logger.Logger.GetLogger(this).Debug("" + usbId + "");
            }
            return adbUsbDevice;
        }

        /// <summary>
        /// Returns a node only when the match is unambiguous, and caches it in usbDevice. Two or
        /// more nodes whose USB_ID equals usbId, or two or more adb-compatible nodes, give null.
        /// Exactly one of each gives that node only if it is the same object.
        /// </summary>
        internal USBDevice FindUsbDevice()
        {
            USBDevice device = null;
            List<USBDevice> devices = UsbDeviceHelper.GetUsbDeviceListByUsbId(usbId);
            if (devices == null || devices.Count <= 0)
            {
                Logger.Logger.GetLogger(this).Debug("" + usbId + "");
                return device;
            }
            // Example: three nodes where exactly one has USB_ID equal to usbId and none is
            // adb-compatible. The counts are 1 and 0, so the checks at two or more and at
            // one-and-one are skipped, and the single node is returned.
            List<USBDevice> hidDevices = devices.FindAll(d => d.USB_ID == usbId);
            List<USBDevice> adbDevices = devices.FindAll(d => IsAdbCompatibleId(d.CompatibleId));
            if (hidDevices.Count >= 2)
            {
                Logger.Logger.GetLogger(this).Debug("" + usbId);
                return device;
            }
            if (adbDevices.Count >= 2)
            {
                Logger.Logger.GetLogger(this).Debug("" + usbId);
                return device;
            }
            if (hidDevices.Count == adbDevices.Count && adbDevices.Count == 1)
            {
                if (adbDevices[0] == hidDevices[0])
                {
                    device = adbDevices[0];
                    usbDevice = device;
                    return device;
                }
                Logger.Logger.GetLogger(this).Debug("" + usbId);
                return device;
            }
            // The guards above leave the counts 0 or 1 for each list. With no node matching on
            // USB_ID there is nothing to return, even if one adb-compatible node exists.
            if (hidDevices.Count == 0)
            {
                Logger.Logger.GetLogger(this).Debug("");
                return device;
            }
            if (hidDevices.Count == 1)
            {
                device = hidDevices[0];
                usbDevice = device;
            }
            return device;
        }

        /// <summary>
        /// Looks in the watcher's current list and prefers adb state 1, then 2, then 0. A list
        /// whose devices all have other state values yields null, just like an empty list.
        /// </summary>
        internal AdbDevice FindAdbDevice()
        {
            List<AdbDevice> devices = NewAdbDeviceWatcher.NewAdbDeviceWatcher.getInstance().getDeviceList();
            if (devices == null || devices.Count == 0)
            {
                Logger.Logger.GetLogger(this).Debug("");
                return null;
            }
            for (int i = 0; i < devices.Count; i++)
            {
                Logger.Logger.GetLogger(this).Debug("" + i.ToString() + "" + devices[i].SerialNumber);
            }
            AdbDevice device = devices.Find(d => d.State == 1);
            if (device == null)
            {
                device = devices.Find(d => d.State == 2);
                if (device == null)
                {
                    device = devices.Find(d => d.State == 0);
                }
            }
            return device;
        }

        /// <summary>
        /// Blocks the caller while the tracked device has adb state 0, for up to three rounds. Each
        /// round replaces adbDevice with the watcher's object that has the same InstanceId and then
        /// sleeps one second. It returns true if the state is still 0 after about 3 s, and it needs
        /// adbDevice to be non-null.
        /// </summary>
        internal bool IsAdbDeviceStillOffline()
        {
            for (int i = 0; adbDevice.State == 0 && i < 3; i++)
            {
                foreach (AdbDevice device in NewAdbDeviceWatcher.NewAdbDeviceWatcher.getInstance().getDeviceList())
                {
                    if (adbDevice.InstanceId == device.InstanceId)
                    {
                        adbDevice = device;
                    }
                }
                Logger.Logger.GetLogger(this).Debug(string.Concat("", i));
                Thread.Sleep(1000);
            }
            if (adbDevice.State == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Blocks the calling thread. For example, Wait() or Wait(0) sleeps 5000 ms, and Wait(1500)
        /// sleeps 1500 ms.
        /// </summary>
        internal void Wait(int milliseconds = 0)
        {
            if (milliseconds == 0)
            {
                Thread.Sleep(DefaultWaitTime);
                return;
            }
            Thread.Sleep(milliseconds);
        }

        /// <summary>
        /// Returns the atom without calling Commit, leaving it to the caller. If AsyncWait reports
        /// that it did not succeed within 2000 ms, the state receives
        /// NotifyWaitingForAdbDeviceOnlineTimeout.
        /// </summary>
        internal AsyncTransactionAtom WaitForAdbDeviceOnline()
        {
            AsyncTransactionAtom transaction = new AsyncTransactionAtom();
            AsyncTransaction.AsyncWait(2000, transaction, succeeded =>
            {
                if (!succeeded)
                {
                    NotifyWaitingForAdbDeviceOnlineTimeout();
                }
            });
            return transaction;
        }

        /// <summary>
        /// Does nothing until FindUsbDevice has cached a node. The body resolves the driver package
        /// for the node's hardware id under the application folder, makes the files usable, raises
        /// the begin event and installs. A return value of 0 counts as success, and failure is also
        /// reported if the atom does not succeed within 60 s.
        /// </summary>
        internal void InstallUsbDriver()
        {
            if (usbDevice != null)
            {
                // The node is copied to a local so the body keeps installing for this node even if
                // usbDevice changes while it runs.
                USBDevice device = usbDevice;
                usbDriverTransaction = new AsyncTransactionAtom(atom =>
                {
                    string driverPath = InfOperater.Operater.GetInstance().GetDriverPathAndInstall(string.Concat(AppDomain.CurrentDomain.BaseDirectory, ""), device.HId);
                    Logger.Logger.GetLogger(this).Debug(string.Concat("", driverPath));
                    if (string.IsNullOrEmpty(driverPath))
                    {
                        Logger.Logger.GetLogger(this).Debug("");
                        NotifyUsbDriverInstallingFailed();
                        return;
                    }
                    // The resolved path is relative, so the base directory is put in front. After
                    // UnEncryptionFiles, the last three characters are cut off to get the path
                    // that is handed to the installer.
                    driverPath = string.Concat(AppDomain.CurrentDomain.BaseDirectory, driverPath);
                    InfOperater.Operater.GetInstance().UnEncryptionFiles(driverPath);
                    driverPath = driverPath.Substring(0, driverPath.Length - 3);
                    OnInstallingUsbDriver();
                    if (DriverFunction.installDriverFromInf(driverPath, device.HId, device.InstanceId) == 0)
                    {
                        Logger.Logger.GetLogger(this).Debug("");
                        NotifyUsbDriverInstallingSuccessful();
                        return;
                    }
                    Logger.Logger.GetLogger(this).Debug("");
                    NotifyUsbDriverInstallingFailed();
                });
                // The 60 s watch is attached before Commit so it covers the whole body.
                AsyncTransaction.AsyncWait(60000, usbDriverTransaction, succeeded =>
                {
                    if (!succeeded)
                    {
                        NotifyUsbDriverInstallingFailed();
                    }
                });
                usbDriverTransaction.Commit();
            }
        }

        internal void StopInstallingUsbDriver()
        {
        }

        /// <summary>
        /// Does nothing unless adbUsbDevice is cached, and uses a relative path by default. The
        /// body stops with failure when UnEncryptionFiles returns false. Otherwise it drops the
        /// last three characters, so the default "...fzs.inf.lx" becomes "...fzs.inf", then raises
        /// the begin event and installs, with 0 meaning success.
        /// </summary>
        internal void InstallAdbDriver(string driverPath = "USB Drivers\\driver0\\fzs.inf.lx")
        {
            if (adbUsbDevice != null)
            {
                USBDevice device = adbUsbDevice;
                adbDriverTransaction = new AsyncTransactionAtom(atom =>
                {
                    Logger.Logger.GetLogger(this).Debug(string.Concat("", driverPath));
                    if (InfOperater.Operater.GetInstance().UnEncryptionFiles(driverPath))
                    {
                        driverPath = driverPath.Substring(0, driverPath.Length - 3);
                        OnInstallingAdbDriver();
                        if (DriverFunction.installAdbDriverFromCommonInf(driverPath, device.HId, device.InstanceId) == 0)
                        {
                            Logger.Logger.GetLogger(this).Debug(string.Concat("", device.HId));
                            NotifyAdbDriverInstallingSuccessful();
                            return;
                        }
                        Logger.Logger.GetLogger(this).Debug(string.Concat("", device.HId));
                        NotifyAdbDriverInstallingFailed();
                        return;
                    }
                    Logger.Logger.GetLogger(this).Debug("");
                    NotifyAdbDriverInstallingFailed();
                });
                // Same 60 s guard as the USB install: if the atom does not succeed in time, the
                // state is told the ADB driver install failed.
                AsyncTransaction.AsyncWait(60000, adbDriverTransaction, succeeded =>
                {
                    if (!succeeded)
                    {
                        NotifyAdbDriverInstallingFailed();
                    }
                });
                adbDriverTransaction.Commit();
            }
        }

        internal void StopInstallingAdbDriver()
        {
        }

        /// <summary>
        /// Sets the flag, then runs PollAdbUsbDevice in a transaction watched for 2500 ms. If the
        /// wait reports it did not succeed, the callback sets the flag to false, which ends the
        /// poll loop, and forwards the timeout to the state.
        /// </summary>
        internal void StartWaitingForAdbUsbDevice()
        {
            isWaitingForAdbUsbDevice = true;
            Logger.Logger.GetLogger(this).Debug("");
            AsyncTransactionAtom transaction = new AsyncTransactionAtom(PollAdbUsbDevice);
            AsyncTransaction.AsyncWait(2500, transaction, succeeded =>
            {
                if (!succeeded)
                {
                    Logger.Logger.GetLogger(this).Debug("");
                    isWaitingForAdbUsbDevice = false;
                    NotifyWaitingForAdbUsbDeviceTimeout();
                }
            });
            transaction.Commit();
        }

        /// <summary>
        /// Ends the poll loop at its next check, after at most one more one-second sleep, and the
        /// loop then marks its atom as succeeded.
        /// </summary>
        internal void StopWaitingForAdbUsbDevice()
        {
            isWaitingForAdbUsbDevice = false;
        }

        /// <summary>
        /// Like WaitForAdbDeviceOnline, this returns an uncommitted atom, here with the 5000 ms
        /// timeout constant.
        /// </summary>
        internal AsyncTransactionAtom WaitForAdbDevice()
        {
            Logger.Logger.GetLogger("").Info("");
            AsyncTransactionAtom transaction = new AsyncTransactionAtom();
            AsyncTransaction.AsyncWait(WaitForAdbDeviceTimeout, transaction, succeeded =>
            {
                if (!succeeded)
                {
                    NotifyWaitingForAdbDeviceTimeout();
                }
            });
            return transaction;
        }

        /// <summary>
        /// The parameter usbId shadows the field and is passed through to RefreshPhoneDescription;
        /// it is null by default. The body needs a tracked adb device, and in each branch the atom
        /// is marked before the state is notified.
        /// </summary>
        internal void GetMobileInfo(string usbId = null)
        {
            AsyncTransactionAtom transaction = new AsyncTransactionAtom(atom =>
            {
                try
                {
                    if (adbDevice != null)
                    {
                        AndroidFunction androidFunction = new AndroidFunction(adbDevice, Tools.AndroidDaemonConfig.GetBroadcastTarget());
                        // The daemon start runs on the thread pool at the same time as the
                        // description refresh. A failure to install the daemon, or any other
                        // exception there, is only logged.
                        ThreadPool.QueueUserWorkItem(unused =>
                        {
                            try
                            {
                                androidFunction.active(null);
                            }
                            catch (AndroidFunctionException.CannotInstallDaemon)
                            {
                                Logger.Logger.GetLogger(this).Debug("");
                            }
                            catch (Exception ex)
                            {
                                Logger.Logger.GetLogger(this).Error("", ex);
                            }
                        });
                        // The refresh runs on this thread while active() may still be running on
                        // the pool. A null description counts as failure.
                        PhoneDescription description = androidFunction.RefreshPhoneDescription(usbId);
                        if (description == null)
                        {
                            Logger.Logger.GetLogger(this).Debug(string.Concat("", adbDevice.SerialNumber));
                            atom.Fail();
                            NotifyGettingMobileInfoFailed();
                        }
                        else
                        {
                            Logger.Logger.GetLogger(this).Debug(string.Concat("", adbDevice.SerialNumber));
                            atom.Succeed();
                            NotifyGettingMobileInfoSuccessful(androidFunction, description);
                        }
                    }
                    else
                    {
                        // With no tracked adb device, the body only logs: the atom is neither
                        // succeeded nor failed and the state hears nothing.
                        Logger.Logger.GetLogger(this).Debug("");
                    }
                }
                catch (Exception e)
                {
                    // Any exception, including one from the AndroidFunction constructor, fails the
                    // atom and is reported as an info failure.
                    Logger.Logger.GetLogger(this).Error("", e);
                    atom.Fail();
                    NotifyGettingMobileInfoFailed();
                }
            });
            transaction.Commit();
        }

        internal void StopGettingMobileInfo()
        {
        }

        /// <summary>
        /// Checks the ADB driver for adbUsbDevice in a committed transaction. A 60 s watch reports
        /// a timeout to the state if the atom has not succeeded by then.
        /// </summary>
        internal AsyncTransactionAtom CheckAdbDriver()
        {
            AsyncTransactionAtom transaction = new AsyncTransactionAtom(CheckAdbDriverInstalled);
            AsyncTransaction.AsyncWait(60000, transaction, succeeded =>
            {
                if (!succeeded)
                {
                    NotifyCheckingAdbDriverTimeout();
                }
            });
            transaction.Commit();
            return transaction;
        }

        private void NotifyCheckingAdbDriverTimeout()
        {
            lock (syncRoot)
            {
                Logger.Logger.GetLogger("").Info("");
                currentState.NotifyCheckingAdbDriverTimeout(this);
                Logger.Logger.GetLogger("").Info("");
            }
        }

        private void NotifyCheckingAdbDriverFailed()
        {
            lock (syncRoot)
            {
                Logger.Logger.GetLogger("").Info("");
                currentState.NotifyCheckingAdbDriverFailed(this);
                Logger.Logger.GetLogger("").Info("");
            }
        }

        private void NotifyCheckingAdbDriverSuccessful()
        {
            lock (syncRoot)
            {
                Logger.Logger.GetLogger("").Info("");
                currentState.NotifyCheckingAdbDriverSuccessful(this);
                Logger.Logger.GetLogger("").Info("");
            }
        }

        /// <summary>
        /// Asks DeviceFunction to remove the device for usbId while holding syncRoot. An exception
        /// is logged and returns false, the same result as a refused removal.
        /// </summary>
        internal bool RemoveUsbDevice()
        {
            try
            {
                lock (syncRoot)
                {
                    if (DeviceFunction.RemoveDevice(usbId))
                    {
                        Logger.Logger.GetLogger(this).Debug("" + usbId);
                        return true;
                    }
                    Logger.Logger.GetLogger(this).Debug("" + usbId);
                    return false;
                }
            }
            catch (Exception e)
            {
                Logger.Logger.GetLogger(this).Error("" + e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Runs DriverFunction.refresh in a transaction with no timeout watch. The outcome only
        /// marks the atom and is never forwarded to the state.
        /// </summary>
        internal void RefreshDevices()
        {
            AsyncTransactionAtom transaction = new AsyncTransactionAtom(atom =>
            {
                try
                {
                    Logger.Logger.GetLogger(this).Debug("");
                    DriverFunction.refresh();
                    Logger.Logger.GetLogger(this).Debug("");
                    atom.Succeed();
                }
                catch (Exception e)
                {
                    Logger.Logger.GetLogger(this).Error("" + e.ToString());
                    atom.Fail();
                }
            });
            transaction.Commit();
        }

        /// <summary>
        /// This and the other On... raisers copy the delegate before the null check, so a handler
        /// removed concurrently cannot cause a null invocation.
        /// </summary>
        internal void OnBeginInstallingUsbDriver()
        {
            EventHandler<InstallingUsbDriverArgs> handler = BeginInstallingUsbDriver;
            if (handler != null)
            {
                handler(this, new InstallingUsbDriverArgs(""));
            }
        }

        /// <summary>
        /// Raises the same BeginInstallingUsbDriver event as OnBeginInstallingUsbDriver.
        /// InstallUsbDriver calls it right before the installer runs.
        /// </summary>
        internal void OnInstallingUsbDriver()
        {
            EventHandler<InstallingUsbDriverArgs> handler = BeginInstallingUsbDriver;
            if (handler != null)
            {
                handler(this, new InstallingUsbDriverArgs(""));
            }
        }

        /// <summary>
        /// Success and failure both go through EndInstallingUsbDriver and differ only in the result
        /// value carried by the args.
        /// </summary>
        internal void OnUsbDriverInstalled()
        {
            EventHandler<InstallingUsbDriverArgs> handler = EndInstallingUsbDriver;
            if (handler != null)
            {
                handler(this, new InstallingUsbDriverArgs("", InstallingUsbDriverResult.SUCCESSFUL));
            }
        }

        internal void OnUsbDriverInstallingFailed()
        {
            EventHandler<InstallingUsbDriverArgs> handler = EndInstallingUsbDriver;
            if (handler != null)
            {
                handler(this, new InstallingUsbDriverArgs("", InstallingUsbDriverResult.FAILED));
            }
        }

        internal void OnBeginInstallingAdbDriver()
        {
            EventHandler<InstallingAdbDriverArgs> handler = BeginInstallingAdbDriver;
            if (handler != null)
            {
                handler(this, new InstallingAdbDriverArgs(""));
            }
        }

        /// <summary>
        /// Raises BeginInstallingAdbDriver, as OnBeginInstallingAdbDriver does. InstallAdbDriver
        /// calls it right before the installer runs.
        /// </summary>
        internal void OnInstallingAdbDriver()
        {
            EventHandler<InstallingAdbDriverArgs> handler = BeginInstallingAdbDriver;
            if (handler != null)
            {
                handler(this, new InstallingAdbDriverArgs(""));
            }
        }

        internal void OnAdbDriverInstalled()
        {
            EventHandler<InstallingAdbDriverArgs> handler = EndInstallingAdbDriver;
            if (handler != null)
            {
                handler(this, new InstallingAdbDriverArgs("", InstallingAdbDriverResult.SUCCESSFUL));
            }
        }

        internal void OnAdbDriverInstallingFailed()
        {
            EventHandler<InstallingAdbDriverArgs> handler = EndInstallingAdbDriver;
            if (handler != null)
            {
                handler(this, new InstallingAdbDriverArgs("", InstallingAdbDriverResult.FAILED));
            }
        }

        internal void OnUsbDeviceNotFound()
        {
            EventHandler<MobileConnectionArgs> handler = UsbDeviceNotFound;
            if (handler != null)
            {
                handler(this, new MobileConnectionArgs(""));
            }
        }

        /// <summary>
        /// Only this path stops the stopwatch. A failed attempt leaves it running.
        /// </summary>
        internal void OnConnectingSucceeded()
        {
            connectingStopwatch.Stop();
            EventHandler<ConnectingDoneArgs> handler = ConnectingDone;
            if (handler != null)
            {
                handler(this, new ConnectingDoneArgs("", MobileConnectorResult.SUCCESSFUL));
            }
        }

        /// <summary>
        /// The message is appended to a fixed prefix in the args; the stopwatch is not stopped
        /// here.
        /// </summary>
        internal void OnConnectingFailed(string message)
        {
            EventHandler<ConnectingDoneArgs> handler = ConnectingDone;
            if (handler != null)
            {
                handler(this, new ConnectingDoneArgs("" + message, MobileConnectorResult.FAILED));
            }
        }

        internal void OnNotifyUserOpenUsbDebug()
        {
            EventHandler<MobileConnectionArgs> handler = NotifyUserOpenUsbDebug;
            if (handler != null)
            {
                handler(this, new MobileConnectionArgs(""));
            }
        }

        /// <summary>
        /// The four adb status raisers share the AdbDeviceStatus event and differ only in the
        /// result value.
        /// </summary>
        internal void OnAdbDeviceOnlineStatus()
        {
            EventHandler<AdbDeviceStatusArgs> handler = AdbDeviceStatus;
            if (handler != null)
            {
                handler(this, new AdbDeviceStatusArgs("", AdbDeviceStatusResult.ONLINE));
            }
        }

        internal void OnAdbDeviceUnauthorizedStatus()
        {
            EventHandler<AdbDeviceStatusArgs> handler = AdbDeviceStatus;
            if (handler != null)
            {
                handler(this, new AdbDeviceStatusArgs("", AdbDeviceStatusResult.UNAUTHORIZED));
            }
        }

        internal void OnAdbDeviceOfflineStatus()
        {
            EventHandler<AdbDeviceStatusArgs> handler = AdbDeviceStatus;
            if (handler != null)
            {
                handler(this, new AdbDeviceStatusArgs("", AdbDeviceStatusResult.OFFLINE));
            }
        }

        internal void OnAdbDeviceErrorStatus()
        {
            EventHandler<AdbDeviceStatusArgs> handler = AdbDeviceStatus;
            if (handler != null)
            {
                handler(this, new AdbDeviceStatusArgs("", AdbDeviceStatusResult.ERROR));
            }
        }

        internal void OnBeginGettingMobileInfo()
        {
            EventHandler<GettingMobileInfoArgs> handler = BeginGettingMobileInfo;
            if (handler != null)
            {
                handler(this, new GettingMobileInfoArgs(""));
            }
        }

        /// <summary>
        /// Passes the AndroidFunction and description on to listeners. The failure variant passes
        /// null for both.
        /// </summary>
        internal void OnGettingMobileInfoSucceeded(AndroidFunction androidFunction, PhoneDescription description)
        {
            EventHandler<GettingMobileInfoArgs> handler = EndGettingMobileInfo;
            if (handler != null)
            {
                handler(this, new GettingMobileInfoArgs("", GettingMobileInfoResult.SUCCESSFUL, androidFunction, description));
            }
        }

        internal void OnGettingMobileInfoFailed()
        {
            EventHandler<GettingMobileInfoArgs> handler = EndGettingMobileInfo;
            if (handler != null)
            {
                handler(this, new GettingMobileInfoArgs("", GettingMobileInfoResult.FAILED, null, null));
            }
        }

        /// <summary>
        /// Unlike CheckAdbDriver, this commits with no timeout watch, so a body that never
        /// completes is not reported.
        /// </summary>
        internal AsyncTransactionAtom CheckUsbDriver()
        {
            AsyncTransactionAtom transaction = new AsyncTransactionAtom(CheckUsbDriverInstalled);
            transaction.Commit();
            return transaction;
        }

        /// <summary>
        /// Only posts a restart request to the adb watcher and returns true whatever happens to
        /// that request.
        /// </summary>
        public bool ReStartAdbServer()
        {
            Logger.Logger.GetLogger("").Info("");
            NewAdbDeviceWatcher.NewAdbDeviceWatcher.getInstance().RequestForRestartingAdb();
            Logger.Logger.GetLogger("").Info("");
            return true;
        }

        /// <summary>
        /// Reuses InstallUsbDriver unchanged, so it is still a no-op when no USB node is cached.
        /// </summary>
        public void ReInstallUsbDriver()
        {
            InstallUsbDriver();
        }

        public void ReInstallAdbDriver()
        {
            InstallAdbDriver("");
        }

        /// <summary>
        /// Null or empty ids are never compatible. The id is lower-cased before the substring test,
        /// so a match does not depend on letter case.
        /// </summary>
        private bool IsAdbCompatibleId(string compatibleId)
        {
            if (string.IsNullOrEmpty(compatibleId))
            {
                return false;
            }
            return compatibleId.ToLower().Contains("");
        }

        /// <summary>
        /// FindUsbDevice also caches the node in usbDevice, so a successful report means the driver
        /// install and check methods have a node to work on.
        /// </summary>
        internal void GetUsbInfo()
        {
            USBDevice device = FindUsbDevice();
            if (device != null)
            {
                NotifyGettingUsbInfoSuccessful();
                return;
            }
            NotifyGettingUsbInfoFailed();
        }

        /// <summary>
        /// Dereferences usbDevice, so FindUsbDevice must have found a node first. It returns true
        /// only when the resolved path is non-null and contains the marker substring.
        /// </summary>
        internal bool HasUsbDriver()
        {
            string driverPath = InfOperater.Operater.GetInstance().GetDriverPathAndInstall(AppDomain.CurrentDomain.BaseDirectory + "", usbDevice.HId);
            if (driverPath != null && driverPath.Contains(""))
            {
                Logger.Logger.GetLogger(this).Debug("");
                return true;
            }
            return false;
        }

        /// <summary>
        /// With a cached node list, a removal matters only if the removed hardware id is in that
        /// list, compared case-insensitively. The list is then re-queried, and the connection
        /// closes only when no node is left. Without a cached list, every call re-queries. For
        /// example, removing one node of two leaves one, so nothing happens; removing the last one
        /// closes the connection.
        /// </summary>
        internal void HandleUsbDeviceRemoved(string usbHid)
        {
            if (usbDeviceList != null && usbDeviceList.Count != 0)
            {
                Logger.Logger.GetLogger(this).Debug(string.Concat("", usbDeviceList.Count));
                USBDevice device = usbDeviceList.Find(d => d.HId.ToUpper() == usbHid.ToUpper());
                if (device != null)
                {
                    Logger.Logger.GetLogger(this).Debug("" + usbHid + "");
                    usbDeviceList = UsbDeviceHelper.GetUsbDeviceListByUsbId(usbId);
                    if (usbDeviceList == null || usbDeviceList.Count == 0)
                    {
                        State = new CloseState();
                        OnUsbDeviceNotFound();
                    }
                }
            }
            else
            {
                usbDeviceList = UsbDeviceHelper.GetUsbDeviceListByUsbId(usbId);
                Logger.Logger.GetLogger(this).Debug(string.Concat("", usbDeviceList == null ? 0 : usbDeviceList.Count));
                if (usbDeviceList == null || usbDeviceList.Count == 0)
                {
                    State = new CloseState();
                    OnUsbDeviceNotFound();
                }
            }
        }

        /// <summary>
        /// Re-checks from scratch after a pause. IdleState is set first so the notifications that
        /// follow reach its handlers. Missing USB hardware is reported as a USB removal, a missing
        /// adb device as an adb removal with null, and an adb device in state 0 as offline.
        /// </summary>
        public void Active()
        {
            if (string.IsNullOrEmpty(usbId))
            {
                return;
            }
            State = new IdleState();
            if (FindUsbDevice() == null)
            {
                NotifyUsbDeviceRemoved(usbId);
                return;
            }
            AdbDevice device = FindAdbDevice();
            if (device == null)
            {
                NotifyAdbDeviceRemoved(null);
                return;
            }
            if (device.State == 0)
            {
                NotifyAdbDeviceOffline(device);
            }
        }

        /// <summary>
        /// Switches to DisactiveState through the State setter, so the current state's Leave still
        /// runs.
        /// </summary>
        public void Disactive()
        {
            State = new DisactiveState();
        }

        /// <summary>
        /// Runs inside the transaction until the flag is false, checking once a second. Every
        /// non-empty query leads to NotifyUsbDeviceListChanged, which queries again and forwards
        /// under the lock, so the state sees the list repeatedly while the node stays present.
        /// </summary>
        private void PollAdbUsbDevice(AsyncTransactionAtom atom)
        {
            while (isWaitingForAdbUsbDevice)
            {
                List<USBDevice> devices = UsbDeviceHelper.GetUsbDeviceListByUsbId(usbId);
                if (devices != null && devices.Count > 0)
                {
                    NotifyUsbDeviceListChanged();
                }
                Thread.Sleep(1000);
            }
            atom.Succeed();
        }

        /// <summary>
        /// Both result 0 and result -1 from checkDriver count as installed, and any other value
        /// counts as missing. Here an exception is logged and also counts as installed. Either way,
        /// the result goes to the state and the atom itself is left unmarked.
        /// </summary>
        private void CheckAdbDriverInstalled(AsyncTransactionAtom atom)
        {
            bool installed = false;
            USBDevice device = adbUsbDevice;
            try
            {
                // CMP_WaitNoPendingInstallEvents with uint.MaxValue waits with no time limit until
                // Windows has no pending device-install events, so the check does not read a
                // driver that is still being installed. The 60 s watch in CheckAdbDriver is what
                // bounds the wait.
                SetupApi.CMP_WaitNoPendingInstallEvents(uint.MaxValue);
                Thread.Sleep(100);
                int result = DriverFunction.checkDriver(device.HId, device.InstanceId);
                if (result == 0)
                {
                    Logger.Logger.GetLogger(this).Debug("" + device.HId);
                    installed = true;
                }
                else if (result == -1)
                {
                    Logger.Logger.GetLogger(this).Debug("" + device.HId);
                    installed = true;
                }
                else
                {
                    Logger.Logger.GetLogger(this).Debug("" + device.HId);
                    installed = false;
                }
            }
            catch (Exception e)
            {
                Logger.Logger.GetLogger(this).Error("" + device.HId + "" + device.InstanceId + "", e);
                installed = true;
            }
            if (installed)
            {
                NotifyCheckingAdbDriverSuccessful();
                return;
            }
            NotifyCheckingAdbDriverFailed();
        }

        /// <summary>
        /// Same check for the cached USB node, except that an exception, including one thrown when
        /// usbDevice is null, counts as not installed.
        /// </summary>
        private void CheckUsbDriverInstalled(AsyncTransactionAtom atom)
        {
            bool installed = false;
            try
            {
                USBDevice device = usbDevice;
                SetupApi.CMP_WaitNoPendingInstallEvents(uint.MaxValue);
                Thread.Sleep(100);
                int result = DriverFunction.checkDriver(device.HId, device.InstanceId);
                if (result == 0)
                {
                    Logger.Logger.GetLogger(this).Debug("" + device.USB_ID);
                    installed = true;
                }
                else if (result == -1)
                {
                    Logger.Logger.GetLogger(this).Debug("" + device.USB_ID);
                    installed = true;
                }
                else
                {
                    Logger.Logger.GetLogger(this).Debug("" + device.USB_ID);
                    installed = false;
                }
            }
            catch (Exception e)
            {
                Logger.Logger.GetLogger(this).Error("" + e.Message);
                // Only the exception message is logged, and the failure is reported to the state.
                installed = false;
            }
            if (installed)
            {
                NotifyCheckingUsbDriverSuccessful();
                return;
            }
            NotifyCheckingUsbDriverFailed();
        }
    }
}
