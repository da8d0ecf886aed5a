/*
 * Measures how long each recognized USB device stays connected and reports stays of at least 30
 * seconds to a web handler. ConnectedCountManager listens to DetectDeviceType's connect and
 * disconnect events. On connect it creates a ConnectedCount stamped with the current time for that
 * USB id. On disconnect it removes the entry and queues its report on the thread pool. The report
 * runs only while GlobalConfig.OpenConnectedCount is on. It takes the phone vendor and model from
 * LocalDataProvider and the machine identity from MonitorInfo, sends them with both times as an
 * HTTP GET, and logs any failure. The remaining classes only carry device data and event
 * arguments.
 */
using System;
using System.Collections.Generic;
using Logger;
using Tools;
using System.Net;
using System.Threading;
using AssistantDataProvider;

namespace MobileSentry
{
    public class ConnectedCount
    {
        /// <summary>
        /// This is local time taken at construction. Example: connected at 10:00:00 and reported at
        /// 10:00:45 gives 45 seconds, so it is sent; a 20-second stay sends nothing.
        /// </summary>
        private DateTime _connectedTime;

        /// <summary>
        /// Base address of the web handler the stay is reported to (setting ConnectedCountHost).
        /// </summary>
        public static string ConnectedCountHost = System.Configuration.ConfigurationManager.AppSettings["ConnectedCountHost"] ?? "http://203.0.113.1:23315";

        public string UsbId { get; private set; }

        public ConnectedCount(string usbId)
        {
            UsbId = usbId;
            _connectedTime = DateTime.Now;
        }

        public void SubmitConnectedDuration()
        {
            // Runs on a pool thread, so the caller returns without waiting for the lookup or the
            // request. Here the caller is the manager's disconnect handler, which holds its lock.
            ThreadPool.QueueUserWorkItem(_submitConnectedDuration, null);
        }
        private void _submitConnectedDuration(object o)
        {
            // The flag is read when the work item runs, not at disconnect time.
            if (GlobalConfig.OpenConnectedCount)
            {
                // The end time is taken on the worker thread, so it can trail the real disconnect
                // by the queue delay.
                DateTime disconnectedTime = DateTime.Now;
                double duration = (disconnectedTime - _connectedTime).TotalSeconds;
                if (duration >= 30)
                {
                    try
                    {
                        // Empty vendor and model are sent when phone info is missing, marked as
                        // not supported, or has no mobileInfo.
                        string mobileVendorName = string.Empty;
                        string mobileModelName = string.Empty;
                        PhoneInfo info = LocalDataProvider.getInstance().getPhoneInfo(UsbId, null);
                        if (info != null && info != PhoneInfo.NOT_SUPPORTED_PHONEINFO && info.mobileInfo != null)
                        {
                            mobileVendorName = info.mobileInfo.VENDOR_NAME;
                            mobileModelName = info.mobileInfo.MODEL_NAME;
                        }


                        MonitorInfo monitorInfo = MonitorInfo.GetInstance();

                        string host = ConnectedCountHost;
                        // Both times are local and use the 24-hour yyyy-MM-dd HH:mm:ss format. The
                        // whole path with its query is passed as the handler's url parameter.
                        string url = string.Format("/Monitor/Connected?machineCode={0}&mac={1}&userId={2}&mobileVendorName={3}&mobileModelName={4}&usbId={5}&startTime={6}&endTime={7}",
                            monitorInfo.DeviceId, monitorInfo.MacAddress, monitorInfo.UserId, mobileVendorName, mobileModelName, UsbId, _connectedTime.ToString("yyyy-MM-dd HH:mm:ss"), disconnectedTime.ToString("yyyy-MM-dd HH:mm:ss"));
                        WebClient client = new WebClient();
                        // The response body is ignored; only an exception changes the outcome.
                        client.DownloadString(string.Format("{0}/do/WebHandler.ashx?do=api&m=httpget&url={1}", host, url));
                    }
                    catch (Exception ex)
                    {
                        // Failures of the lookup or the request are logged and swallowed, so the
                        // pool thread does not see an exception.
                        Logger.Logger.GetLogger(this).Error("上报插入次数信息失败", ex);
                    }
                }
            }
        }
    }

    public class ConnectedCountManager
    {
        /// <summary>
        /// A single shared instance is created at type initialization.
        /// </summary>
        public static ConnectedCountManager Instance = new ConnectedCountManager();

        /// <summary>
        /// Holds at most one entry per USB id and is touched only under _locker.
        /// </summary>
        List<ConnectedCount> _connectedList = new List<ConnectedCount>();
        object _locker = new object();
        /// <summary>
        /// Makes Start and Stop idempotent, so the handlers are attached at most once.
        /// </summary>
        volatile bool _bOpen = false;

        public void Start()
        {
            lock (_locker)
            {
                if (!_bOpen)
                {
                    _bOpen = true;
                    DetectDeviceType.Instance.UsbConnected += new EventHandler<UsbConnectedEventArgs>(DetectDeviceType_UsbConnected);
                    DetectDeviceType.Instance.UsbDisconnected += new EventHandler<UsbDisconnectedEventArgs>(DetectDeviceType_UsbDisconnected);
                }
            }
        }

        public void Stop()
        {
            lock (_locker)
            {
                if (_bOpen)
                {
                    _bOpen = false;
                    // Entries still pending at Stop are dropped without any report.
                    _connectedList.Clear();
                    DetectDeviceType.Instance.UsbConnected -= new EventHandler<UsbConnectedEventArgs>(DetectDeviceType_UsbConnected);
                    DetectDeviceType.Instance.UsbDisconnected -= new EventHandler<UsbDisconnectedEventArgs>(DetectDeviceType_UsbDisconnected);
                }
            }
        }

        void DetectDeviceType_UsbConnected(object sender, UsbConnectedEventArgs e)
        {
            lock (_locker)
            {
                // Devices of Unknown type are never tracked, so their disconnect finds nothing.
                if (e.UsbDeviceTypeEnum != UsbDeviceTypeEnum.Unknown)
                {
                    var cc = _connectedList.Find(x => x.UsbId == e.UsbDevice.USB_ID);
                    // A repeated connect for the same id keeps the first entry and its start time.
                    if (cc == null)
                    {
                        _connectedList.Add(new ConnectedCount(e.UsbDevice.USB_ID));
                    }
                }
            }

        }

        void DetectDeviceType_UsbDisconnected(object sender, UsbDisconnectedEventArgs e)
        {
            lock (_locker)
            {
                var cc = _connectedList.Find(x => x.UsbId == e.UsbDevice.USB_ID);
                if (cc != null)
                {
                    // The entry is removed before the report, so a reconnect starts a new entry
                    // with a fresh time.
                    _connectedList.Remove(cc);
                    cc.SubmitConnectedDuration();
                }
            }
        }
    }

    /// <summary>
    /// Pairs a USB device with its detected type. The constructor does not set IsUsbDebug, which
    /// stays false until assigned.
    /// </summary>
    public class UsbDeviceType
    {
        private UsbDeviceTypeEnum _usbTypeMode;
        public UsbDeviceTypeEnum UsbTypeMode
        {
            get
            {
                return _usbTypeMode;
            }
            set
            {
                _usbTypeMode = value;
            }
        }

        private USB.USBDevice _usbDevice;
        public USB.USBDevice UsbDevice
        {
            get
            {
                return _usbDevice;
            }
            set
            {
                _usbDevice = value;
            }
        }

        private bool _isUsbDebug;
        public bool IsUsbDebug
        {
            get
            {
                return _isUsbDebug;
            }
            set
            {
                _isUsbDebug = value;
            }
        }

        public UsbDeviceType(USB.USBDevice usbDevice, UsbDeviceTypeEnum usbType)
        {
            UsbDevice = usbDevice;
            UsbTypeMode = usbType;

        }
    }

    /// <summary>
    /// The constructor does not set IsUsbDebug, which stays false unless the sender assigns it.
    /// </summary>
    public class UsbConnectedEventArgs : EventArgs
    {
        public UsbConnectedEventArgs(UsbDeviceTypeEnum usbDeviceTypeEnum, USB.USBDevice usbDevice)
        {
            this.UsbDeviceTypeEnum = usbDeviceTypeEnum;
            this.UsbDevice = usbDevice;
        }

        private UsbDeviceTypeEnum _usbTypeMode;
        public UsbDeviceTypeEnum UsbDeviceTypeEnum
        {
            get
            {
                return _usbTypeMode;
            }
            set
            {
                _usbTypeMode = value;
            }
        }

        private USB.USBDevice _usbDevice;
        public USB.USBDevice UsbDevice
        {
            get
            {
                return _usbDevice;
            }
            set
            {
                _usbDevice = value;
            }
        }

        private bool _isUsbDebug;
        public bool IsUsbDebug
        {
            get
            {
                return _isUsbDebug;
            }
            set
            {
                _isUsbDebug = value;
            }
        }
    }

    public class UsbDisconnectedEventArgs : EventArgs
    {
        private USB.USBDevice _usbDevice;
        public USB.USBDevice UsbDevice
        {
            get
            {
                return _usbDevice;
            }
            set
            {
                _usbDevice = value;
            }
        }
        public UsbDisconnectedEventArgs(USB.USBDevice usbDevice)
        {
            UsbDevice = usbDevice;
        }
    }
}
