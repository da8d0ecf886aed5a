using System.Collections.Generic;

namespace Adb
{
    /// <summary>
    /// Follows the adb server's device list and tells of devices that come and go.
    /// </summary>
    public interface IDeviceWatcher
    {
        event AdbDeviceEventHandler DeviceAddEvent;
        event AdbDeviceEventHandler DeviceRemoveEvent;

        /// <summary>
        /// The devices now listed, or null before the first list arrived.
        /// </summary>
        List<AdbDevice> getDeviceList();

        /// <summary>
        /// True when the device with this serial is listed and online.
        /// </summary>
        bool IsInDeviceActive(string serialNumber);

        void start();
        void stop();
        void clear();
        void RequestForRestartingAdb();
    }
}
