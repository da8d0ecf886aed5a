using Adb;
using MobileBaseLib;

namespace NewAndroidConnection
{
    /// <summary>
    /// adb设备在线，读手机信息；读完连接结束，进入空闲
    /// </summary>
    public class GettingMobileInfoState : ConnectingState
    {
        internal override void Begin(AndroidConnection mobileConnector)
        {
            mobileConnector.OnAdbDeviceOnlineStatus();
            mobileConnector.OnBeginGettingMobileInfo();
            mobileConnector.GetMobileInfo(mobileConnector.UsbId);
        }

        internal override void Leave(AndroidConnection mobileConnector)
        {
            mobileConnector.StopGettingMobileInfo();
        }

        /// <summary>
        /// 已在读，不再重新开始
        /// </summary>
        internal override void NotifyAdbDeviceOnline(AndroidConnection mobileConnector, AdbDevice adbDevice)
        {
        }

        internal override void NotifyGettingMobileInfoSuccessful(AndroidConnection mobileConnector, AndroidFunction androidFunction, PhoneDescription info)
        {
            mobileConnector.OnGettingMobileInfoSucceeded(androidFunction, info);
            mobileConnector.OnConnectingSucceeded();
            mobileConnector.State = new IdleState();
        }

        internal override void NotifyGettingMobileInfoFailed(AndroidConnection mobileConnector)
        {
            mobileConnector.OnGettingMobileInfoFailed();
            mobileConnector.OnConnectingFailed("Reading the phone info failed");
            mobileConnector.State = new IdleState();
        }
    }
}
