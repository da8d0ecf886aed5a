using Adb;

namespace NewAndroidConnection
{
    /// <summary>
    /// 空闲：连接已结束（或由 Active 重新激活）。adb设备消失时从头再连
    /// </summary>
    public class IdleState : ConnectingState
    {
        internal override void NotifyAdbDeviceRemoved(AndroidConnection mobileConnector, AdbDevice adbDevice)
        {
            base.NotifyAdbDeviceRemoved(mobileConnector, adbDevice);
            mobileConnector.State = new InitialState();
        }
    }
}
