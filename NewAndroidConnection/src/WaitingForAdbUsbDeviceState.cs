using System.Collections.Generic;
using USB;

namespace NewAndroidConnection
{
    /// <summary>
    /// 等手机的adb接口出现在usb设备列表里：出现了就检查adb驱动；等不到说明手机没开usb调试
    /// </summary>
    public class WaitingForAdbUsbDeviceState : ConnectingState
    {
        internal override void Begin(AndroidConnection mobileConnector)
        {
            if (mobileConnector.FindAdbUsbDevice() != null)
            {
                mobileConnector.State = new CheckingAdbDriverState();
                return;
            }
            mobileConnector.StartWaitingForAdbUsbDevice();
        }

        internal override void Leave(AndroidConnection mobileConnector)
        {
            mobileConnector.StopWaitingForAdbUsbDevice();
        }

        internal override void NotifyUsbDeviceListChanged(AndroidConnection mobileConnector, List<USBDevice> list)
        {
            if (mobileConnector.FindAdbUsbDevice(list) != null)
            {
                mobileConnector.State = new CheckingAdbDriverState();
            }
        }

        internal override void NotifyWaitingForAdbUsbDeviceTimeout(AndroidConnection mobileConnector)
        {
            mobileConnector.State = new UsbDebugOpenState();
        }
    }
}
