namespace NewAndroidConnection
{
    /// <summary>
    /// 连接过程中的状态：手机的usb插上后才开始自己的工作（Begin），usb设备被移除时关闭连接。
    /// InitState 在连接器挂上事件之前就选好了状态，所以那时进入的状态等到 NotifyUsbDevicePlugIn 再开始，
    /// 以免它的事件没人收到
    /// </summary>
    public abstract class ConnectingState : AndroidConnectionState
    {
        internal override void Enter(AndroidConnection mobileConnector)
        {
            if (!string.IsNullOrEmpty(mobileConnector.UsbId))
            {
                Begin(mobileConnector);
            }
        }

        internal override void NotifyUsbDevicePlugIn(AndroidConnection mobileConnector, string usbId)
        {
            base.NotifyUsbDevicePlugIn(mobileConnector, usbId);
            Begin(mobileConnector);
        }

        internal override void NotifyUsbDeviceRemoved(AndroidConnection mobileConnector, string usbHid)
        {
            Logger.Logger.GetLogger("NewAndroidConnection").Info(GetType().Name + ".NotifyUsbDeviceRemoved usbHid: " + usbHid);
            mobileConnector.HandleUsbDeviceRemoved(usbHid);
        }

        /// <summary>
        /// 本状态的工作
        /// </summary>
        internal virtual void Begin(AndroidConnection mobileConnector)
        {
        }
    }
}
