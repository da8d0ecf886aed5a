namespace NewAndroidConnection
{
    /// <summary>
    /// 检查手机usb设备的驱动：装好了就等adb接口，没装好就安装
    /// </summary>
    public class CheckingUsbDriverState : ConnectingState
    {
        internal override void Begin(AndroidConnection mobileConnector)
        {
            mobileConnector.CheckUsbDriver();
        }

        internal override void NotifyCheckingUsbDriverSuccessful(AndroidConnection mobileConnector)
        {
            mobileConnector.State = new WaitingForAdbUsbDeviceState();
        }

        internal override void NotifyCheckingUsbDriverFailed(AndroidConnection mobileConnector)
        {
            mobileConnector.State = new InstallingUsbDriverState();
        }
    }
}
