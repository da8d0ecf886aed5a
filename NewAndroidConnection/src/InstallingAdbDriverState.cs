namespace NewAndroidConnection
{
    /// <summary>
    /// 安装adb驱动：成功后刷新设备并等adb设备；失败时留在本状态，等用户重装（ReInstallAdbDriver）
    /// </summary>
    public class InstallingAdbDriverState : ConnectingState
    {
        internal override void Begin(AndroidConnection mobileConnector)
        {
            mobileConnector.InstallAdbDriver();
        }

        internal override void Leave(AndroidConnection mobileConnector)
        {
            mobileConnector.StopInstallingAdbDriver();
        }

        internal override bool IsInstallingDriver(AndroidConnection mobileConnector)
        {
            return true;
        }

        internal override void NotifyAdbDriverInstallingSuccessful(AndroidConnection mobileConnector)
        {
            mobileConnector.OnAdbDriverInstalled();
            mobileConnector.RefreshDevices();
            mobileConnector.State = new WaitingForAdbDeviceState();
        }

        internal override void NotifyAdbDriverInstallingFailed(AndroidConnection mobileConnector)
        {
            mobileConnector.OnAdbDriverInstallingFailed();
        }
    }
}
