namespace NewAndroidConnection
{
    /// <summary>
    /// 检查adb接口的驱动：装好了就等adb设备，没装好或检查超时就安装
    /// </summary>
    public class CheckingAdbDriverState : ConnectingState
    {
        internal override void Begin(AndroidConnection mobileConnector)
        {
            mobileConnector.CheckAdbDriver();
        }

        internal override void NotifyCheckingAdbDriverSuccessful(AndroidConnection mobileConnector)
        {
            mobileConnector.State = new WaitingForAdbDeviceState();
        }

        internal override void NotifyCheckingAdbDriverFailed(AndroidConnection mobileConnector)
        {
            mobileConnector.State = new InstallingAdbDriverState();
        }

        internal override void NotifyCheckingAdbDriverTimeout(AndroidConnection mobileConnector)
        {
            mobileConnector.State = new InstallingAdbDriverState();
        }
    }
}
