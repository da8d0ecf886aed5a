namespace NewAndroidConnection
{
    /// <summary>
    /// 安装usb驱动：成功后刷新设备并等adb接口；失败时留在本状态，等用户重装（ReInstallUsbDriver）
    /// </summary>
    public class InstallingUsbDriverState : ConnectingState
    {
        internal override void Begin(AndroidConnection mobileConnector)
        {
            mobileConnector.InstallUsbDriver();
        }

        internal override void Leave(AndroidConnection mobileConnector)
        {
            mobileConnector.StopInstallingUsbDriver();
        }

        internal override bool IsInstallingDriver(AndroidConnection mobileConnector)
        {
            return true;
        }

        internal override void NotifyUsbDriverInstallingSuccessful(AndroidConnection mobileConnector)
        {
            mobileConnector.OnUsbDriverInstalled();
            mobileConnector.RefreshDevices();
            mobileConnector.State = new WaitingForAdbUsbDeviceState();
        }

        internal override void NotifyUsbDriverInstallingFailed(AndroidConnection mobileConnector)
        {
            mobileConnector.OnUsbDriverInstallingFailed();
        }
    }
}
