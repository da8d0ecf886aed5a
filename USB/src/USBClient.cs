using System;
using System.Collections.Generic;
using System.Threading;

namespace USB
{
    /// <summary>
    /// USB 设备监听：定时（以及 update() 时）重新枚举 USB 设备，与上次的列表比较，报告插入和拔出的设备
    /// </summary>
    public class USBClient
    {
        private const string ENUMERATOR = "USB";
        private const int DIGCF_PRESENT = 0x2;
        private const int DIGCF_ALLCLASSES = 0x4;

        /// <summary>
        /// 定时枚举的间隔（毫秒）
        /// </summary>
        public static int PollInterval = 1000;

        private static readonly USBClient mInstance = new USBClient();

        private readonly object mSyncRoot = new object();
        private List<USBDevice> mDevices = new List<USBDevice>();
        private Timer mTimer;

        /// <summary>
        /// 设备插入，参数为 DeviceEventArgs
        /// </summary>
        public event EventHandler DeviceAddEvent;

        /// <summary>
        /// 设备拔出，参数为 DeviceEventArgs（插入时报告的那个设备对象）
        /// </summary>
        public event EventHandler DeviceRemoveEvent;

        /// <summary>
        /// 设备树有变化（插入或拔出之后）
        /// </summary>
        public event EventHandler DeviceDevNodeChange;

        private USBClient()
        {
        }

        public static USBClient GetInstance()
        {
            return mInstance;
        }

        /// <summary>
        /// 当前的 USB 设备（手机及其接口）
        /// </summary>
        public static List<USBDevice> getDeviceList()
        {
            return DeviceFunction.enumDevices(ENUMERATOR, DIGCF_PRESENT | DIGCF_ALLCLASSES);
        }

        /// <summary>
        /// 开始监听；第一次枚举时已在的设备都报告为插入
        /// </summary>
        public void start()
        {
            lock (mSyncRoot)
            {
                if (mTimer == null)
                {
                    mTimer = new Timer(onTimer, null, 0, PollInterval);
                }
            }
        }

        public void stop()
        {
            lock (mSyncRoot)
            {
                if (mTimer != null)
                {
                    mTimer.Dispose();
                    mTimer = null;
                }
            }
        }

        /// <summary>
        /// 立即重新枚举，报告与上次相比拔出、插入的设备
        /// </summary>
        public void update()
        {
            lock (mSyncRoot)
            {
                List<USBDevice> devices = getDeviceList();
                List<USBDevice> removed = mDevices.FindAll(old => !devices.Exists(d => d.InstanceId == old.InstanceId));
                List<USBDevice> added = devices.FindAll(d => !mDevices.Exists(old => old.InstanceId == d.InstanceId));
                // 仍在的设备保留原对象，拔出时报告的就是插入时的对象
                mDevices = mDevices.FindAll(old => !removed.Contains(old));
                mDevices.AddRange(added);
                foreach (USBDevice device in removed)
                {
                    Logger.Logger.GetLogger(this).Info("USB device removed: " + device.InstanceId);
                    raise(DeviceRemoveEvent, new DeviceEventArgs(device));
                }
                foreach (USBDevice device in added)
                {
                    Logger.Logger.GetLogger(this).Info("USB device added: " + device.InstanceId);
                    raise(DeviceAddEvent, new DeviceEventArgs(device));
                }
                if (removed.Count != 0 || added.Count != 0)
                {
                    raise(DeviceDevNodeChange, EventArgs.Empty);
                }
            }
        }

        private void raise(EventHandler handler, EventArgs e)
        {
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void onTimer(object state)
        {
            try
            {
                update();
            }
            catch (Exception e)
            {
                Logger.Logger.GetLogger(this).Error("USB device enumeration failed", e);
            }
        }
    }
}
