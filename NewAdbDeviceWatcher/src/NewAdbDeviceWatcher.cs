using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Net.Sockets;
using System.IO;
using Logger;
using Adb;

namespace NewAdbDeviceWatcher
{
    public class NewAdbDeviceWatcher : MessageReaderListener, IDeviceWatcher
    {
        /// <summary>
        /// The adb host protocol prefixes each request with its length as four hex digits. For
        /// example, "host:devices" has 12 characters, which gives "000C".
        /// </summary>
        private const string ADB_HOST_DEVICES = "000Chost:devices";
        /// <summary>
        /// "host:track-devices" has 18 characters, so its prefix is hex 0012. After this request
        /// the server keeps the socket open and pushes a new device list whenever one changes.
        /// </summary>
        private const string ADB_HOST_TRACK_DEVICES = "0012host:track-devices";
        private const string DEVICE_STATE_OFFLINE = "offline";
        private const string DEVICE_STATE_DEVICE = "device";
        private const string DEVICE_STATE_UNAUTHORIZED = "unauthorized";

        private static readonly byte[] TRACKDEVICECOMMAND = Encoding.ASCII.GetBytes(ADB_HOST_DEVICES);
        private static readonly byte[] HOSTCOMMAND = Encoding.ASCII.GetBytes(ADB_HOST_TRACK_DEVICES);

        private bool mIsThreadFinished = false;
        private Thread mWatcherThread;
        private TcpClient mClient;

        private NetworkStream mClientStream;
        private MessageReader mMsgReader;

        private NewAdbDeviceWatcherListener mWatcherListener;


        private object _obj4TimerCallBackProcess;
        private NewAdbDeviceWatcherState mWatcherState;

        private static IDeviceWatcher _NewAdbDeviceWatcher;
        private byte[] adbServerReceiveStringBuffer;
        private object _obj4DevicesList;
        private List<AdbDevice> lastRequestDeviceList;
        private static readonly AdbDevicesComparer _AdbDevicesComparer = new AdbDevicesComparer();

        public NewAdbDeviceWatcherState State
        {
            get { return mWatcherState; }
            internal set
            {
                mWatcherState = value;
                Logger.Logger.GetLogger(this).Info("State:" + mWatcherState);
                // The listener is told of every state change on whichever thread makes it, which
                // can be the watcher thread or the caller of start, stop or clear.
                if (mWatcherListener != null)
                {
                    mWatcherListener.onStateChanged(mWatcherState);
                }
            }
        }




        public event AdbDeviceEventHandler DeviceAddEvent;
        public event AdbDeviceEventHandler DeviceRemoveEvent;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static IDeviceWatcher getInstance()
        {
            // This check is not locked, so the first call should come from a single thread.
            if(_NewAdbDeviceWatcher == null)
            {
                _NewAdbDeviceWatcher = new NewAdbDeviceWatcher();
            }
            return _NewAdbDeviceWatcher;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private NewAdbDeviceWatcher()
        {
            _obj4TimerCallBackProcess = new object();

            adbServerReceiveStringBuffer = new byte[1024];
            _obj4DevicesList = new object(); // 防止从主线程使用设备列表时，由于异步操作从线程1访问列表导致混乱。
            mWatcherState = new NewAdbDeviceWatcherState.NewAdbDeviceWatcherInitState(this);
        }


        /// <summary>
        /// 5037 is the adb server's default port. It is AdbClient's port, so that RecoverAdb checks the
        /// same server.
        /// </summary>
        private static int AdbPort { get { return AdbClient.AdbPort; } set { AdbClient.AdbPort = value; } }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void RedefineAdbPort(int port)
        {
            AdbPort = port;
        }



        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void setListener(NewAdbDeviceWatcherListener listener)
        {
            mWatcherListener = listener;
        }



        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void WatcherThreadStart()
        {
            mIsThreadFinished = false;
            mWatcherThread = new Thread(new ThreadStart(WatcherThreadProcess));
            mWatcherThread.Start();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void WatcherThreadStop()
        {
            mIsThreadFinished = true;
            CloseAdbConnection();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void CloseAdbConnection()
        {
            if(mClient != null)
            {
                if(mClient.Connected)
                {
                    mClient.Close();
                }
            }
            // The cached list is cleared with the connection. The next report after reconnecting
            // treats every device as new and raises add events for them.
            lastRequestDeviceList = null;
        }



        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool AdbConnect()
        {
            // A new reader is made for each connection so that partial data from an earlier socket
            // is not mixed into the new stream.
            mMsgReader = new MessageReader(this);
            try
            {
                mClient = new TcpClient();
                // The adb server is reached only on the loopback address. The port can be changed
                // through RedefineAdbPort before connecting.
                mClient.Connect("127.0.0.1", AdbPort);
                mClientStream = mClient.GetStream();

                // Only the track request is sent. Every later device list arrives unasked on this
                // same stream, and the state machine only reads it.
                mClientStream.Write(HOSTCOMMAND, 0, HOSTCOMMAND.Length);

                return true;
            }
            catch (SocketException e)
            {
                // Only socket errors become a false return, which sends the watcher to the recover
                // state.
                Logger.Logger.GetLogger(this).Info("Adb Connect Failed", e);
                return false;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool IsTcpConnected()
        {
            if (mClient.Client == null || !mClient.Client.Connected || !mClientStream.CanRead)
            {
                return false;
            }
            try
            {
                byte[] tcpStatusBuf = new byte[1];
                mClient.Client.Blocking = false;
                // A zero-byte send on a non-blocking socket probes the connection without putting
                // data on the wire. Blocking is restored in the finally block so the stream reads
                // that follow still wait normally.
                mClient.Client.Send(tcpStatusBuf, 0, SocketFlags.None);
                return true;
            }
            catch(SocketException e)
            {
                // 10035 is the Winsock would-block code. It means the socket is alive but could
                // not finish the call right away, so it counts as connected.
                if(e.NativeErrorCode.Equals(10035))
                {
                    return true;
                }

                Logger.Logger.GetLogger(this).Info("IsTcpConnected", e);
                return false;
            }
            finally
            {
                mClient.Client.Blocking = true;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool TraceAdbDevice()
        {
            if (IsTcpConnected())
            {
                // No pending data means no change in the device list. This returns true so the
                // trace state stays put instead of reconnecting every 100 ms. A socket that polls
                // readable with no data was closed by the server, and the read below returns 0.
                if (!mClientStream.DataAvailable && !mClient.Client.Poll(0, SelectMode.SelectRead))
                {
                    return true;
                }

                int readByteNum;
                string recvStr;
                try
                {
                    // One read takes at most 1024 bytes. The message reader, not this method,
                    // decides where a message ends, so a list split across reads is passed on in
                    // pieces.
                    readByteNum = mClientStream.Read(adbServerReceiveStringBuffer, 0, 1024);

                    if (readByteNum > 0)
                    {
                        recvStr = Encoding.ASCII.GetString(adbServerReceiveStringBuffer, 0, readByteNum);
                        Logger.Logger.GetLogger(this).Info("Debug info from Adb Server<-: " + recvStr);
                        // A false result from the reader ends this connection. Shutdown comes
                        // before the closes so both directions are torn down, and the caller then
                        // falls back to the init state.
                        if (onMsgPackageReceived(recvStr))
                        {
                            return true;
                        }
                        mClient.Client.Shutdown(SocketShutdown.Both);
                        mClientStream.Close();
                        mClient.Close();
                        return false;
                    }
                    else
                    {
                        // Zero bytes read means the server closed its side. A false return makes
                        // the state machine connect again.
                        return false;
                    }
                }
                catch (System.IO.IOException e)
                {
                    if (e.InnerException is SocketException)
                    {
                        SocketException se = e.InnerException as SocketException;
                        // A timeout closes the socket here. Any other IO error only gets logged,
                        // and both paths return false so the init state reconnects.
                        if (se.ErrorCode == 10060) // 连接超时
                        {
                            mClient.Client.Shutdown(SocketShutdown.Both);
                            mClientStream.Close();
                            mClient.Close();
                        }
                        else
                        {
                            Logger.Logger.GetLogger(this).Info("trace device in Connected status IO exception:", e);
                        }
                    }
                    else
                    {
                        Logger.Logger.GetLogger(this).Info("trace device in Connected status IO exception:", e);
                    }
                    return false;

                }
                catch (SocketException e)
                {
                    Logger.Logger.GetLogger(this).Info("trace device in Connected status:", e);
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool RecoverAdbServer()
        {
            Logger.Logger.GetLogger(this).Debug("Try to Recover Adb Server.");
            return AdbClient.RecoverAdb();
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void WatcherThreadProcess()
        {
            while (!mIsThreadFinished)
            {
                // Each work call holds the same lock as start, stop, clear and
                // RequestForRestartingAdb. A state change from the caller's thread therefore never
                // overlaps a step of this loop. A step that waited for the lock while stop ran is
                // skipped, so it cannot move the stopped watcher out of the init state.
                lock (_obj4TimerCallBackProcess)
                {
                    if (!mIsThreadFinished)
                    {
                        State.work();
                    }
                }
                // The loop polls every 100 ms. This sets how quickly device changes are seen and
                // how often a failing connection or recovery is retried.
                Thread.Sleep(100);
            }
        }




        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool onMsgPackageReceived(string msgStr)
        {
            return mMsgReader.onMsgReceived(msgStr);
        }



        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void onMsgCompleted(string msg)
        {
            // Once stop has been requested, late messages are dropped so no events fire during
            // shutdown.
            if (mIsThreadFinished)
            {
                return;
            }

            List<AdbDevice> newList = new List<AdbDevice>();


            if (!(string.IsNullOrEmpty(msg)))
            {
                // A list that ends in "offline" is reported as an empty device list. Every known
                // device is then removed, not just the one whose line carried the state.
                if (msg.EndsWith(DEVICE_STATE_OFFLINE))
                {
                    notifyAdbDeviceChanged(new List<AdbDevice>());
                    return;
                }

                StringReader stringReader = new StringReader(msg);
                if (stringReader.Peek() > 0)
                {
                    string line = null;
                    Dictionary<string, string> deviceStates = new Dictionary<string, string>();
                    // has devices/emulators in the list
                    while (!string.IsNullOrEmpty(line = stringReader.ReadLine()))
                    {
                        string[] parameters = line.Split(new char[] { '\t' }, StringSplitOptions.RemoveEmptyEntries);

                        if (parameters.Length == 2)
                        {
                            string serialNumber = parameters[0];
                            if (!serialNumber.Contains("<unreadable>"))
                            {
                                string state = parameters[1];
                                if (!deviceStates.ContainsKey(serialNumber))
                                {
                                    deviceStates.Add(serialNumber, state);
                                }
                                else if (deviceStates[serialNumber].CompareTo(DEVICE_STATE_UNAUTHORIZED) != 0 && deviceStates[serialNumber].CompareTo(DEVICE_STATE_DEVICE) != 0)
                                {
                                    deviceStates[serialNumber] = state;
                                }
                            }
                        }
                    }

                    // create the adb devices.
                    foreach (KeyValuePair<string, string> entry in deviceStates)
                    {
                        // A state other than device, offline or unauthorized drops the serial from
                        // the new list. If it was known before, it is reported as removed.
                        string state = entry.Value;
                        if (state.CompareTo(DEVICE_STATE_DEVICE) == 0)
                        {
                            newList.Add(new AdbDevice(entry.Key, AdbDevice.DeviceState.ONLINE));
                        }
                        else if (state.CompareTo(DEVICE_STATE_OFFLINE) == 0)
                        {
                            newList.Add(new AdbDevice(entry.Key, AdbDevice.DeviceState.OFFLINE));
                        }
                        else if (state.CompareTo(DEVICE_STATE_UNAUTHORIZED) == 0)
                        {
                            newList.Add(new AdbDevice(entry.Key, AdbDevice.DeviceState.UNAUTHORIZED));
                        }
                    }
                }
            }

            notifyAdbDeviceChanged(newList);
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void notifyAdbDeviceChanged(List<AdbDevice> newList)
        {
            if (mIsThreadFinished)
            {
                return;
            }

            // The reference is taken once so every comparison in this call works on the same list.
            // The shared list itself is only changed below, under _obj4DevicesList.
            List<AdbDevice> lastRequestDeviceTemp = lastRequestDeviceList;
            newList.Sort(_AdbDevicesComparer);

            // b stays true only when no device was added or removed. In that case the shared list
            // is left alone and no event is raised.
            bool b = true;
            int iIndex = -1;



            List<AdbDevice> curUpdatedItemLst = new List<AdbDevice>();
            List<AdbDevice> curRemovedItemLst = new List<AdbDevice>();


            if (lastRequestDeviceTemp != null)
            {
                foreach (var lastDev in lastRequestDeviceTemp)
                {
                    // Both lists must be sorted by serial number with the same comparer for
                    // BinarySearch to work. That is why newList is sorted above and
                    // lastRequestDeviceList is re-sorted after each change.
                    if ((iIndex = newList.BinarySearch(lastDev, _AdbDevicesComparer)) < 0) // this device does not exist any more,remove it.
                    {
                        curRemovedItemLst.Add(lastDev);
                        b = false;
                    }
                    else // update the device.
                    {
                        // 来自Adb Server查询而更新的最新连接状态
                        // 如果新的连接状态与当前状态不一致，则更新
                        // lastRequestDeviceTemp在IsInDeviceActive中被用到，用来判断设备是否可用，当设备为Offline时不可用
                        // 此方法为被线程调用
                        var newDev = newList[iIndex];
                        if (lastDev.State != newDev.State)
                        {
                            // State changes update the existing object in place and raise no add
                            // or remove event. Callers holding that AdbDevice see the new state
                            // through it.
                            lastDev.setState(newDev.State);
                        }
                    }
                }

                // find the new devices/emulators that we should add in our list
                foreach (var newDevice in newList)
                {
                    if (lastRequestDeviceTemp.BinarySearch(newDevice, _AdbDevicesComparer) < 0)
                    {
                        curUpdatedItemLst.Add(newDevice);
                        b = false;
                    }
                }
            }
            else
            {
                b = false;
                foreach (var newDevice in newList)
                {
                    curUpdatedItemLst.Add(newDevice);
                }
            }

            if (!b)
            {
                // build the list of devices
                lock (_obj4DevicesList)
                {
                    if (lastRequestDeviceList == null)
                    {
                        // On the first report the sorted new list becomes the shared list itself.
                        // Later reports change that list in place.
                        lastRequestDeviceList = newList;
                    }
                    else
                    {
                        foreach (var dev in curRemovedItemLst)
                        {
                            lastRequestDeviceList.Remove(dev);
                        }
                        foreach (var dev in curUpdatedItemLst)
                        {
                            lastRequestDeviceList.Add(dev);
                        }
                    }

                    lastRequestDeviceList.Sort(_AdbDevicesComparer);
                }

                // notify of the new device list
                foreach (var dev in curRemovedItemLst)
                {
                    // Each removed device is told of its removal before listeners and events hear
                    // of it.
                    dev.TriggerRemove();
                    notifyUsbDeviceRemove(dev);
                }

                foreach (var dev in curUpdatedItemLst)
                {
                    notifyUsbDeviceAdd(dev);
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void notifyUsbDeviceAdd(AdbDevice dev)
        {
            Logger.Logger.GetLogger(this).Info("Device Added: " + dev.SerialNumber);
            if (mWatcherListener != null)
            {
                mWatcherListener.onDeviceAdd(dev);
            }

            if (DeviceAddEvent != null)
            {
                DeviceAddEvent(dev);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void notifyUsbDeviceRemove(AdbDevice dev)
        {
            Logger.Logger.GetLogger(this).Info("Device Removed: " + dev.SerialNumber);
            if (mWatcherListener != null)
            {
                mWatcherListener.onDeviceRemove(dev);
            }

            if (DeviceRemoveEvent != null)
            {
                DeviceRemoveEvent(dev);
            }
        }




        //interface
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        List<AdbDevice> IDeviceWatcher.getDeviceList()
        {
            lock (_obj4DevicesList)
            {
                // Callers get a new list holding the same AdbDevice objects. Adding or removing
                // items in it leaves the shared list unchanged, but state changes on the devices
                // still show through. The result is null until the first report arrives.
                return lastRequestDeviceList == null ? null : lastRequestDeviceList.ConvertAll((r) => { return r; });
            }
        }



        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        bool IDeviceWatcher.IsInDeviceActive(string serialNumber)
        {
            lock (_obj4DevicesList)
            {
                if (lastRequestDeviceList == null)
                {
                    return false;
                }
                AdbDevice dev = lastRequestDeviceList.Find((item) =>
                {
                    return item.SerialNumber == serialNumber;
                });
                // A device counts as active only when its state is ONLINE. An unknown serial, or
                // no list yet, returns false.
                bool b= dev != null && dev.State == AdbDevice.DeviceState.ONLINE;
                return b;
            }
        }



        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void IDeviceWatcher.start()
        {
            lock (_obj4TimerCallBackProcess)
            {
                Logger.Logger.GetLogger(this).Info("Device Watcher starting...");
                this.State.start();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void IDeviceWatcher.stop()
        {
            lock (_obj4TimerCallBackProcess)
            {
                Logger.Logger.GetLogger(this).Info("Device Watcher stoping...");
                this.State.stop();
                // The list is cleared only after the state has stopped the thread and closed the
                // connection, so a later start reports every device as added again.
                lastRequestDeviceList = null;
            }

            // Join runs outside the lock because the watcher thread takes
            // _obj4TimerCallBackProcess for each work call. Holding the lock here would keep that
            // thread from ever finishing.
            if (mWatcherThread != null)
            {
                mWatcherThread.Join();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void IDeviceWatcher.clear()
        {
            lock (_obj4TimerCallBackProcess)
            {
                this.State.clear();
                lastRequestDeviceList = null;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void IDeviceWatcher.RequestForRestartingAdb()
        {
            lock (_obj4TimerCallBackProcess)
            {
                this.State.RequestForRestartingAdb();
            }
        }


        private class AdbDevicesComparer : IComparer<AdbDevice>
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public int Compare(AdbDevice x, AdbDevice y)
            {
                // Ordering is by ordinal-free string comparison of serial numbers. Two devices
                // with the same serial count as one.
                return x.SerialNumber.CompareTo(y.SerialNumber);
            }
        }
    }



    /// <summary>
    /// The watcher's states go as follows. Init connects and moves to trace, or to recover if
    /// connecting fails. Trace reads updates and goes back to init on failure. Recover restarts the
    /// server and goes to init once that succeeds. Stop always returns the watcher to init.
    /// </summary>
    public abstract class NewAdbDeviceWatcherState
    {

        protected NewAdbDeviceWatcher mWatcher;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NewAdbDeviceWatcherState(NewAdbDeviceWatcher watcher)
        {
            this.mWatcher = watcher;
        }

        public abstract void start();
        public abstract void stop();
        public abstract void clear();
        public abstract void work();
        public abstract void RequestForRestartingAdb();

#region class NewAdbDeviceWatcherInitState
        public class NewAdbDeviceWatcherInitState : NewAdbDeviceWatcherState
        {
            public NewAdbDeviceWatcherInitState(NewAdbDeviceWatcher watcher)
                : base(watcher)
            {
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void start()
            {
                mWatcher.WatcherThreadStart();
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void stop()
            {
                mWatcher.WatcherThreadStop();
                mWatcher.State = new NewAdbDeviceWatcherInitState(mWatcher);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void clear()
            { }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void work()
            {
                // Work runs once per loop pass, so a failed connect goes to recover, and the loop
                // retries there every 100 ms until the restart succeeds.
                if (mWatcher.AdbConnect())
                {
                    mWatcher.State = new NewAdbDeviceWatcherTraceState(mWatcher);
                }
                else
                {
                    mWatcher.State = new NewAdbDevcieWatcherRecoverState(mWatcher);
                }
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void RequestForRestartingAdb()
            { }
        }
#endregion

#region class NewAdbDeviceWatcherTraceState
        public class NewAdbDeviceWatcherTraceState : NewAdbDeviceWatcherState
        {
            public NewAdbDeviceWatcherTraceState(NewAdbDeviceWatcher watcher)
                : base(watcher)
            { }


            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void start()
            {
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void stop()
            {
                mWatcher.WatcherThreadStop();
                mWatcher.State = new NewAdbDeviceWatcherInitState(mWatcher);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void clear()
            {
                // Clear drops the connection and the cached list. The next pass in init then
                // connects again and reports every device as new.
                mWatcher.CloseAdbConnection();
                mWatcher.State = new NewAdbDeviceWatcherInitState(mWatcher);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void work()
            {
                if (!mWatcher.TraceAdbDevice())
                {
                    mWatcher.State = new NewAdbDeviceWatcherInitState(mWatcher);
                }
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void RequestForRestartingAdb()
            {
                // The connection is left open here. The recover state only restarts the server,
                // and the init state then opens a new connection.
                mWatcher.State = new NewAdbDevcieWatcherRecoverState(mWatcher);
            }

        }
#endregion

#region class NewAdbDevcieWatcherRecoverState
        public class NewAdbDevcieWatcherRecoverState : NewAdbDeviceWatcherState
        {
            public NewAdbDevcieWatcherRecoverState(NewAdbDeviceWatcher watcher)
                : base(watcher)
            { }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void start()
            {
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void stop()
            {
                mWatcher.WatcherThreadStop();
                mWatcher.State = new NewAdbDeviceWatcherInitState(mWatcher);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void clear()
            {
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void work()
            {
                // While the restart keeps failing, the state stays recover and tries again on the
                // next pass.
                if (mWatcher.RecoverAdbServer())
                {
                    mWatcher.State = new NewAdbDeviceWatcherInitState(mWatcher);
                }
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void RequestForRestartingAdb()
            {
                ;
            }
        }
        #endregion
    }



}
