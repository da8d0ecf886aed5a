using Tools.AsyncTransaction;

namespace NewAndroidConnection
{
    /// <summary>
    /// adb设备未授权或离线，等它上线（最多2秒）。未授权等不到就请用户打开（允许）usb调试；
    /// 离线等不到就再查3秒，仍离线报adb设备出错
    /// </summary>
    public class WaitingForAdbDeviceOnlineState : ConnectingState
    {
        private readonly bool mIsUnauthorized;
        private readonly AsyncTransactionAtom mWaiting;

        public WaitingForAdbDeviceOnlineState(AndroidConnection mobileConnector, bool isUnauthorized)
        {
            mIsUnauthorized = isUnauthorized;
            mWaiting = mobileConnector.WaitForAdbDeviceOnline();
        }

        internal override void Begin(AndroidConnection mobileConnector)
        {
            if (mIsUnauthorized)
            {
                mobileConnector.OnAdbDeviceUnauthorizedStatus();
            }
            else
            {
                mobileConnector.OnAdbDeviceOfflineStatus();
            }
        }

        internal override void Leave(AndroidConnection mobileConnector)
        {
            mWaiting.Succeed();
        }

        internal override void NotifyWaitingForAdbDeviceOnlineTimeout(AndroidConnection mobileConnector)
        {
            base.NotifyWaitingForAdbDeviceOnlineTimeout(mobileConnector);
            if (mIsUnauthorized)
            {
                mobileConnector.State = new UsbDebugOpenState();
            }
            else if (mobileConnector.adbDevice == null || mobileConnector.IsAdbDeviceStillOffline())
            {
                mobileConnector.OnAdbDeviceErrorStatus();
            }
        }
    }
}
