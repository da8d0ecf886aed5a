using MobileConnector;
using MobileUtil2;
using NewAndroidConnection;
using System.Collections.Generic;
using USB;


namespace MobileSentry
{
    public class AndroidMobileSentry : MobileSentry
    {


        /// <summary>
        /// Queue of connected Android devices, in arrival order; the head is the one in use.
        /// </summary>
        private List<UsbConnectedEventArgs> eventArgsList;

        private AndroidMobile mobile;//一部手机接入后对应的对象
        private AndroidMobileConnector connector;//一部手机接入后对应的连接对象

        /// <summary>
        /// 构造函数
        /// </summary>
        public AndroidMobileSentry()
        {
            this.eventArgsList = new List<UsbConnectedEventArgs>();
            DetectDeviceType.Instance.UsbConnected += DetectDeviceType_UsbConnected;
            DetectDeviceType.Instance.UsbDisconnected += DetectDeviceType_UsbDisconnected;
            connector = new AndroidMobileConnector();
            connector.OnMobileRemoveEvent += connector_OnMobileRemove;
        }


        /// <summary>
        /// USB已断开的处理事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void DetectDeviceType_UsbDisconnected(object sender, UsbDisconnectedEventArgs e)
        {
            // Only the queue is cleared; the active mobile is dropped only through
            // connector_OnMobileRemove.
            eventArgsList.RemoveAll(item => item.UsbDevice.USB_ID == e.UsbDevice.USB_ID);
        }


        /// <summary>
        /// 未快加连接的USB已连接的处理事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void DetectDeviceType_UsbConnected(object sender, UsbConnectedEventArgs e)
        {
            //将接入的android设备记录到队列中，当前没有手机时立即触发连接
            if (e.UsbDeviceTypeEnum == UsbDeviceTypeEnum.Android && !ExistUsbId(e.UsbDevice.USB_ID))
            {
                // Every new Android device is queued, but only one is announced at a time.
                eventArgsList.Add(e);
                if (this.mobile == null)
                {
                    SendForAdd(e);
                }
            }
        }

        /// <summary>
        /// 触发手机连接事件
        /// </summary>
        /// <param name="e"></param>
        private void SendForAdd(UsbConnectedEventArgs e)
        {
            AndroidMobile androidMobile = new AndroidMobile(connector);
            androidMobile.USB_ID = e.UsbDevice.USB_ID;

            DeviceInfo info = new DeviceInfo();
            info.UsbClient = USB.USBClient.GetInstance();
            info.UsbId = e.UsbDevice.USB_ID;
            // The shared connector is pointed at this device before listeners learn of it.
            connector.DeviceInfo = info;
            connector.IsOpenUsbDebug = e.IsUsbDebug;
            this.mobile = androidMobile;
            this.onMobileAdd(this, this.mobile);
        }

        /// <summary>
        /// 是否存在指定USB_ID的列表
        /// </summary>
        /// <param name="usbid"></param>
        /// <returns></returns>
        private bool ExistUsbId(string usbid)
        {
            // Equality on USB_ID prevents the same device being queued twice.
            return eventArgsList.Find(item => item.UsbDevice.USB_ID == usbid) != null;
        }

        /// <summary>
        /// 启动监听器
        /// </summary>
        public override void Start()
        {
            DetectDeviceType.Instance.Start();
        }


        /// <summary>
        /// 关闭USB监听器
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
                    connector.OnMobileRemoveEvent -= connector_OnMobileRemove;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 手机断开
        /// </summary>
        /// <param name="connector"></param>
        private void connector_OnMobileRemove(AndroidMobileConnector connector)
        {
            // Assumes mobile is set; the removed device is taken out before the next one is
            // promoted.
            eventArgsList.RemoveAll(e => e.UsbDevice.USB_ID == mobile.USB_ID);
            AndroidMobile androidMobile = this.mobile;
            this.mobile = null;

            // Listeners are notified on a background thread so this handler is not held up by
            // them.
            new System.Threading.Thread(delegate()
            {
                this.onMobileRemove(this, androidMobile);

                // The next queued device is connected once the removal is told, so the shared
                // connector is let go before it is handed on, and devices wait their turn instead
                // of being lost. One plugged in meanwhile has already been connected.
                if (this.mobile == null && eventArgsList.Count > 0)
                {
                    SendForAdd(eventArgsList[0]);
                }
            }) { IsBackground = true }.Start();
        }
    }
}
