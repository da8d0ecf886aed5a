using System;

namespace Adb
{
    /// <summary>
    /// Handler of the device watcher's add and remove events.
    /// </summary>
    public delegate void AdbDeviceEventHandler(AdbDevice device);

    /// <summary>
    /// One device as the adb server lists it: its serial number and connection state. The watcher
    /// keeps one object per serial while the device is listed and changes its state in place.
    /// </summary>
    public class AdbDevice
    {
        /// <summary>
        /// The connection states. Callers compare State both with these names and with the numbers
        /// 0, 1 and 2, so they are plain int constants.
        /// </summary>
        public static class DeviceState
        {
            public const int OFFLINE = 0;
            public const int ONLINE = 1;
            public const int UNAUTHORIZED = 2;
        }

        private volatile int mState;
        private volatile bool mIsRemoved;

        /// <summary>
        /// Commands of every AdbClient of this device go one at a time through this lock in batch mode.
        /// </summary>
        internal readonly object mCommandLock = new object();

        public AdbDevice(string serial, int state)
        {
            SerialNumber = serial;
            // The adb server knows a device only by its serial, so that is also its instance id.
            InstanceId = serial;
            mState = state;
        }

        public string SerialNumber { get; private set; }

        public string InstanceId { get; private set; }

        public int State
        {
            get { return mState; }
        }

        /// <summary>
        /// True once the device has left the adb server's list. Its clients then send no more commands.
        /// </summary>
        internal bool IsRemoved
        {
            get { return mIsRemoved; }
        }

        /// <summary>
        /// Raised with the new state after a change.
        /// </summary>
        public event Action<int> DeviceStateChanged;

        public void setState(int state)
        {
            if (mState == state)
            {
                return;
            }
            mState = state;
            Action<int> handler = DeviceStateChanged;
            if (handler != null)
            {
                handler(state);
            }
        }

        /// <summary>
        /// Told by the watcher when the device is no longer listed.
        /// </summary>
        public void TriggerRemove()
        {
            mIsRemoved = true;
            Logger.Logger.GetLogger(this).Info("Adb device removed: " + SerialNumber);
        }
    }
}
