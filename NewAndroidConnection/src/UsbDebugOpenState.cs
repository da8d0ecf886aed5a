namespace NewAndroidConnection
{
    /// <summary>
    /// 请用户打开usb调试（并在手机上允许这台电脑调试）。手机上线时由adb事件去读手机信息；
    /// 用户说已打开时从头再连
    /// </summary>
    public class UsbDebugOpenState : ConnectingState
    {
        internal override void Begin(AndroidConnection mobileConnector)
        {
            mobileConnector.OnNotifyUserOpenUsbDebug();
        }

        internal override void NotifyUserSureUsbDebugOpen(AndroidConnection mobileConnector)
        {
            base.NotifyUserSureUsbDebugOpen(mobileConnector);
            mobileConnector.State = new InitialState();
        }
    }
}
