/*
 * Holds at most one iPhone at a time, driven by the shared DetectDeviceType events. The first
 * iPhone connection while none is held creates an IphoneMobile on the single connector and reports
 * it through onMobileAdd; later iPhones are ignored, not queued. A disconnect that matches the
 * held device notifies the connector, reports the removal and clears the state so a new iPhone can
 * be taken. Stop unsubscribes, stops the listener and releases the connector.
 */
using MobileConnector;
using MobileUtil2;
using System;
using System.Linq;
using USB;

namespace MobileSentry
{
    public class IphoneMobileSentry : MobileSentry
    {
        private IphoneMobile mobile;
        private IphoneMobileConnector connector;

        /// <summary>
        /// USB_ID of the held iPhone, or empty when none is held; disconnects are matched against
        /// it.
        /// </summary>
        private String currenUsbId;

        /// <summary>
        /// 构造函数
        /// </summary>
        public IphoneMobileSentry()
        {
            currenUsbId = string.Empty;
            DetectDeviceType.Instance.UsbConnected += DetectDeviceType_UsbConnected;
            DetectDeviceType.Instance.UsbDisconnected += DetectDeviceType_UsbDisconnected;
            connector = new IphoneMobileConnector();
        }

        /// <summary>
        /// USB连接事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void DetectDeviceType_UsbConnected(object sender, UsbConnectedEventArgs e)
        {
            // An iPhone that arrives while another is held is dropped and is not retried after the
            // first one leaves.
            if (e.UsbDeviceTypeEnum == UsbDeviceTypeEnum.iPhone && mobile == null)
            {
                mobile = new IphoneMobile(connector);
                mobile.USB_ID = e.UsbDevice.USB_ID;

                currenUsbId = e.UsbDevice.USB_ID;

                this.onMobileAdd(this, mobile);
            }
        }

        /// <summary>
        /// USB断开事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void DetectDeviceType_UsbDisconnected(object sender, UsbDisconnectedEventArgs e)
        {
            // While an iPhone is held, matches an Apple device whose HId contains its USB_ID.
            if (mobile != null && String.Compare(e.UsbDevice.VID, DetectDeviceType.APPLE_VID, true) == 0 && e.UsbDevice.HId.Contains(currenUsbId))
            {                

                // The connector is told before the removal is reported and before the mobile is
                // cleared.
                connector.OnUsbDeviceRemove();

                this.onMobileRemove(this, mobile);
                mobile = null;

                currenUsbId = String.Empty;
            }
        }

        /// <summary>
        /// 启动USB监听器
        /// </summary>
        public override void Start()
        {
            DetectDeviceType.Instance.Start();
        }


        /// <summary>
        /// 停止USB监听器
        /// </summary>
        public override void Stop()
        {
            try
            {
                DetectDeviceType.Instance.UsbConnected -= DetectDeviceType_UsbConnected;
                DetectDeviceType.Instance.UsbDisconnected -= DetectDeviceType_UsbDisconnected;
                DetectDeviceType.Instance.Stop();
                if (connector != null)
                {
                    connector.Stop();
                    // The connector is never recreated and the handlers are already removed, so
                    // this instance does not pick up devices again after Stop.
                    connector = null;
                }
                this.mobile = null;
            }
            catch
            {

            }
        }
    }
}
