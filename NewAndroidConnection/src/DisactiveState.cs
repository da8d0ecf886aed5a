using Adb;

namespace NewAndroidConnection
{
    /// <summary>
    /// 停用（Disactive）：不理会adb设备的状态，直到 Active 重新激活
    /// </summary>
    public class DisactiveState : AndroidConnectionState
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
