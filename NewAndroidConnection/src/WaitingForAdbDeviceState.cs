using Adb;
using Tools.AsyncTransaction;

namespace NewAndroidConnection
{
    /// <summary>
    /// 等adb服务列出手机：已列出的按它的状态走，列出后由adb事件切换状态；等不到时报adb设备出错、连接失败，
    /// 留在本状态等用户重启adb服务
    /// </summary>
    public class WaitingForAdbDeviceState : ConnectingState
    {
        private AsyncTransactionAtom mWaiting;

        internal override void Begin(AndroidConnection mobileConnector)
        {
            AdbDevice device = mobileConnector.adbDevice;
            if (device == null)
            {
                mWaiting = mobileConnector.WaitForAdbDevice();
            }
            else if (device.State == AdbDevice.DeviceState.ONLINE)
            {
                NotifyAdbDeviceOnline(mobileConnector, device);
            }
            else if (device.State == AdbDevice.DeviceState.UNAUTHORIZED)
            {
                NotifyAdbDeviceUnauthorized(mobileConnector, device);
            }
            else
            {
                NotifyAdbDeviceOffline(mobileConnector, device);
            }
        }

        internal override void Leave(AndroidConnection mobileConnector)
        {
            if (mWaiting != null)
            {
                mWaiting.Succeed();
            }
        }

        internal override void NotifyWaitingForAdbDeviceTimeout(AndroidConnection mobileConnector)
        {
            mobileConnector.OnAdbDeviceErrorStatus();
            mobileConnector.OnConnectingFailed("No adb device");
        }
    }
}
