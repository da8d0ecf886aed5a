using USB;

namespace NewAndroidConnection
{
    /// <summary>
    /// 插上的安卓手机：USB 库和手机的 USB 设备号
    /// </summary>
    public class DeviceInfo
    {
        public USBClient UsbClient { get; set; }

        public string UsbId { get; set; }
    }
}
