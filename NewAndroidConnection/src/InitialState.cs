namespace NewAndroidConnection
{
    /// <summary>
    /// 开始连接：找手机的usb设备，找到了就检查usb驱动，找不到就直接等adb设备
    /// </summary>
    public class InitialState : ConnectingState
    {
        internal override void Begin(AndroidConnection mobileConnector)
        {
            mobileConnector.GetUsbInfo();
        }

        internal override void NotifyGettingUsbInfoSuccessful(AndroidConnection mobileConnector)
        {
            mobileConnector.State = new CheckingUsbDriverState();
        }

        internal override void NotifyGettingUsbInfoFailed(AndroidConnection mobileConnector)
        {
            mobileConnector.State = new WaitingForAdbDeviceState();
        }
    }
}
