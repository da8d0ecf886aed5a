using System;

namespace USB
{
    /// <summary>
    /// USB 设备插入、拔出事件的参数
    /// </summary>
    public class DeviceEventArgs : EventArgs
    {
        public DeviceEventArgs(USBDevice device)
        {
            Device = device;
        }

        public USBDevice Device { get; private set; }
    }
}
