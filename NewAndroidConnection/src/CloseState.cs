using Adb;

namespace NewAndroidConnection
{
    /// <summary>
    /// 手机已拔出，连接关闭：不再理会adb设备的状态
    /// </summary>
    public class CloseState : AndroidConnectionState
    {
        internal override void NotifyAdbDeviceOnline(AndroidConnection mobileConnector, AdbDevice adbDevice)
        {
        }

        internal override void NotifyAdbDeviceOffline(AndroidConnection mobileConnector, AdbDevice adbDevice)
        {
        }

        internal override void NotifyAdbDeviceUnauthorized(AndroidConnection mobileConnector, AdbDevice adbDevice)
        {
        }
    }
}
