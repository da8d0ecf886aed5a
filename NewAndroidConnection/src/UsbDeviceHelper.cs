using System;
using System.Collections.Generic;
using USB;

namespace NewAndroidConnection
{
    /// <summary>
    /// 按手机的usb设备号找usb设备
    /// </summary>
    public static class UsbDeviceHelper
    {
        /// <summary>
        /// 硬件号含 usbId 的全部usb设备（不分大小写）：手机本身和它的接口（如adb接口）；usbId 为空时为空表
        /// </summary>
        public static List<USBDevice> GetUsbDeviceListByUsbId(string usbId)
        {
            List<USBDevice> devices = new List<USBDevice>();
            if (string.IsNullOrEmpty(usbId))
            {
                return devices;
            }
            foreach (USBDevice device in USBClient.getDeviceList())
            {
                if (device.HId != null && device.HId.IndexOf(usbId, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    devices.Add(device);
                }
            }
            return devices;
        }
    }
}
