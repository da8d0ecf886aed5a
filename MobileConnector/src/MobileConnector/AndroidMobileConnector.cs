/*
 * Wraps a USB-connected Android phone for the rest of the application by driving the object
 * returned by AndroidConnection.Instance and re-raising its events under this namespace's own
 * event argument types. Start first publishes a model name guessed from a local text file keyed by
 * the USB id, then initialises the connection, subscribes a handler to each of its events and
 * reports the plugged-in device. The handlers mostly translate result enums one to one, but the
 * mobile-info handler also resolves a PhoneInfo record and reports overall success or failure
 * through the base class. Stop removes the same handlers, cleans the connection and drops the
 * reference, after which the public pass-through methods do nothing.
 */
using System;
using System.Linq;
using System.Text;
using NewAndroidConnection;
using Logger;
using System.IO;
using AssistantDataProvider;
namespace MobileConnector
{
    /**
     * 安卓手机连接器
     * 
     * 提供安卓手机连接功能
     */
    public class AndroidMobileConnector : MobileConnector
    {

        /// <summary>
        /// Set in Start and cleared in Stop; the pass-through methods below test it for null, so
        /// calling them before Start or after Stop has no effect.
        /// </summary>
        private AndroidConnection m_adbConn = null;

        /// <summary>
        /// Signature for OnMobileRemoveEvent, which hands subscribers the connector itself rather
        /// than a message.
        /// </summary>
        public delegate void MobileRemoveHandler(AndroidMobileConnector connector);
        public event MobileRemoveHandler OnMobileRemoveEvent;


        /// <summary>
        /// Must be assigned before Start: its UsbId feeds the cached model-name lookup and the
        /// analytics segmentation, and the whole object is passed to NotifyUsbDevicePlugIn.
        /// </summary>
        public NewAndroidConnection.DeviceInfo DeviceInfo { get; set; }

        /// <summary>
        /// Passed to InitState at the start of each Start call.
        /// </summary>
        public bool IsOpenUsbDebug { get; set; }

        #region 事件

        /// <summary>
        /// Raised from the StateChanged handler when the connection enters an IdleState.
        /// </summary>
        public event System.Action BeginIdle;
        public event System.Action EndIdle;
        
        /// <summary>
        /// Raised once per Start with the cached model name, which is an empty string when no line
        /// of the name file matches or the lookup throws.
        /// </summary>
        public event EventHandler<MobileConnectionArgs> MobileModelName;
        public event EventHandler<InstallingUsbDriverArgs> BeginInstallingUsbDriver;
        public event EventHandler<InstallingUsbDriverArgs> EndInstallingUsbDriver;
        public event EventHandler<InstallingAdbDriverArgs> BeginInstallingAdbDriver;
        public event EventHandler<InstallingAdbDriverArgs> EndInstallingAdbDriver;
        public event EventHandler<GettingMobileInfoArgs> BeginGettingMobileInfo;
        public event EventHandler<GettingMobileInfoArgs> EndGettingMobileInfo;
        public event EventHandler<MobileConnectionArgs> NotifyUserOpenUsbDebug;
        public event EventHandler<ConnectingDoneArgs> ConnectingDone;
        public event EventHandler<AdbDeviceStatusArgs> AdbDeviceStatus;
        public event EventHandler<MobileConnectionArgs> UsbDeviceRemove;

        #endregion

        /// <summary>
        /// The underlying connection reports the device as gone; both removal notifications are
        /// raised, the message-carrying one first.
        /// </summary>
        void m_adbConn_UsbDeviceNotFound(object sender, NewAndroidConnection.MobileConnectionArgs e)
        {
            if (UsbDeviceRemove != null)
            {
                UsbDeviceRemove(this, new MobileConnectionArgs(e.Message));
            }
            if (OnMobileRemoveEvent != null)
            {
                OnMobileRemoveEvent(this);
            }
        }

        /// <summary>
        /// Statistics are recorded only when ConnectingDone has a subscriber, since the whole body
        /// sits inside that check; subscribers are notified before the event is recorded.
        /// </summary>
        void m_adbConn_ConnectingDone(object sender, NewAndroidConnection.ConnectingDoneArgs e)
        {
            // 统计数据
            if (ConnectingDone != null)
            {
                // Segmentation always carries the connect mode and the device's USB id; the
                // failure branch adds the error message on top.
                var seg = new CountlySDK.Segmentation();
                seg.Add(CountStatistics.Tags.ConnectMode.ToString(), CountlySDK.PhoneTypeEnum.Android.ToString());
                seg.Add(CountlyUtils.UsbId.ToString(), DeviceInfo.UsbId);

                // Only SUCCESSFUL and FAILED record an analytics event; TIMEOUT and any other
                // value are just forwarded, the latter through the message-only constructor.
                switch (e.MobileConnectorResult)
                {
                    case NewAndroidConnection.MobileConnectorResult.SUCCESSFUL:
                        ConnectingDone(this, new ConnectingDoneArgs(e.Message, MobileConnectorResult.SUCCESSFUL));
                        CountlySDK.Countly.RecordEvent(CountlySDK.CountlyEventEnum.ConnectMobileSuc.ToString(), seg, false);
                        break;
                    case NewAndroidConnection.MobileConnectorResult.FAILED:

                        seg.Add(CountStatistics.Tags.ErrorInfo.ToString(), e.Message);

                        ConnectingDone(this, new ConnectingDoneArgs(e.Message, MobileConnectorResult.FAILED));
                        CountlySDK.Countly.RecordEvent(CountlySDK.CountlyEventEnum.ConnectMobileFail.ToString(), seg, false);
                        break;
                    case NewAndroidConnection.MobileConnectorResult.TIMEOUT:
                        ConnectingDone(this, new ConnectingDoneArgs(e.Message, MobileConnectorResult.TIMEOUT));
                        break;
                    default:
                        ConnectingDone(this, new ConnectingDoneArgs(e.Message));
                        break;
                }
            }
        }

        /// <summary>
        /// Forwards the request to ask the user to enable USB debugging; the user's answer comes
        /// back through NotifyUserSureUsbDebugOpen.
        /// </summary>
        void m_adbConn_NotifyUserOpenUsbDebug(object sender, NewAndroidConnection.MobileConnectionArgs e)
        {
            if (NotifyUserOpenUsbDebug != null)
            {
                NotifyUserOpenUsbDebug(this, new MobileConnectionArgs(e.Message));
            }
        }

        /// <summary>
        /// Translates the library's result enum to the same-named local value; any value outside
        /// the three known ones is forwarded without a result via the message-only constructor.
        /// </summary>
        void m_adbConn_EndInstallingAdbDriver(object sender, NewAndroidConnection.InstallingAdbDriverArgs e)
        {
            if (EndInstallingAdbDriver != null)
            {
                switch (e.InstallingAdbDriverResult)
                {
                    case NewAndroidConnection.InstallingAdbDriverResult.SUCCESSFUL:
                        EndInstallingAdbDriver(this, new InstallingAdbDriverArgs(e.Message, InstallingAdbDriverResult.SUCCESSFUL));
                        break;
                    case NewAndroidConnection.InstallingAdbDriverResult.FAILED:
                        EndInstallingAdbDriver(this, new InstallingAdbDriverArgs(e.Message, InstallingAdbDriverResult.FAILED));
                        break;
                    case NewAndroidConnection.InstallingAdbDriverResult.TIMEOUT:
                        EndInstallingAdbDriver(this, new InstallingAdbDriverArgs(e.Message, InstallingAdbDriverResult.TIMEOUT));
                        break;
                    default:
                        EndInstallingAdbDriver(this, new InstallingAdbDriverArgs(e.Message));
                        break;
                }
            }
        }

        /// <summary>
        /// Same one-to-one enum translation as the end-of-install handler, for the begin event.
        /// </summary>
        void m_adbConn_BeginInstallingAdbDriver(object sender, NewAndroidConnection.InstallingAdbDriverArgs e)
        {
            if (BeginInstallingAdbDriver != null)
            {
                switch (e.InstallingAdbDriverResult)
                {
                    case NewAndroidConnection.InstallingAdbDriverResult.SUCCESSFUL:
                        BeginInstallingAdbDriver(this, new InstallingAdbDriverArgs(e.Message, InstallingAdbDriverResult.SUCCESSFUL));
                        break;
                    case NewAndroidConnection.InstallingAdbDriverResult.FAILED:
                        BeginInstallingAdbDriver(this, new InstallingAdbDriverArgs(e.Message, InstallingAdbDriverResult.FAILED));
                        break;
                    case NewAndroidConnection.InstallingAdbDriverResult.TIMEOUT:
                        BeginInstallingAdbDriver(this, new InstallingAdbDriverArgs(e.Message, InstallingAdbDriverResult.TIMEOUT));
                        break;
                    default:
                        BeginInstallingAdbDriver(this, new InstallingAdbDriverArgs(e.Message));
                        break;
                }
            }
        }

        /// <summary>
        /// Same translation pattern for the USB driver install end event; unknown results lose
        /// their result value.
        /// </summary>
        void m_adbConn_EndInstallingUsbDriver(object sender, NewAndroidConnection.InstallingUsbDriverArgs e)
        {
            if (EndInstallingUsbDriver != null)
            {
                switch (e.InstallingUsbDriverResult)
                {
                    case NewAndroidConnection.InstallingUsbDriverResult.SUCCESSFUL:
                        EndInstallingUsbDriver(this, new InstallingUsbDriverArgs(e.Message, InstallingUsbDriverResult.SUCCESSFUL));
                        break;
                    case NewAndroidConnection.InstallingUsbDriverResult.FAILED:
                        EndInstallingUsbDriver(this, new InstallingUsbDriverArgs(e.Message, InstallingUsbDriverResult.FAILED));
                        break;
                    case NewAndroidConnection.InstallingUsbDriverResult.TIMEOUT:
                        EndInstallingUsbDriver(this, new InstallingUsbDriverArgs(e.Message, InstallingUsbDriverResult.TIMEOUT));
                        break;
                    default:
                        EndInstallingUsbDriver(this, new InstallingUsbDriverArgs(e.Message));
                        break;
                }
            }
        }

        /// <summary>
        /// Begin event for USB driver install, translated the same way.
        /// </summary>
        void m_adbConn_BeginInstallingUsbDriver(object sender, NewAndroidConnection.InstallingUsbDriverArgs e)
        {
            if (BeginInstallingUsbDriver != null)
            {
                switch (e.InstallingUsbDriverResult)
                {
                    case NewAndroidConnection.InstallingUsbDriverResult.SUCCESSFUL:
                        BeginInstallingUsbDriver(this, new InstallingUsbDriverArgs(e.Message, InstallingUsbDriverResult.SUCCESSFUL));
                        break;
                    case NewAndroidConnection.InstallingUsbDriverResult.FAILED:
                        BeginInstallingUsbDriver(this, new InstallingUsbDriverArgs(e.Message, InstallingUsbDriverResult.FAILED));
                        break;
                    case NewAndroidConnection.InstallingUsbDriverResult.TIMEOUT:
                        BeginInstallingUsbDriver(this, new InstallingUsbDriverArgs(e.Message, InstallingUsbDriverResult.TIMEOUT));
                        break;
                    default:
                        BeginInstallingUsbDriver(this, new InstallingUsbDriverArgs(e.Message));
                        break;
                }
            }
        }

        /// <summary>
        /// Unlike the other handlers, this one does work beyond forwarding, so the subscriber check
        /// is applied per call rather than around the whole switch.
        /// </summary>
        void m_adbConn_EndGettingMobileInfo(object sender, NewAndroidConnection.GettingMobileInfoArgs e)
        {
            // Success and failure of the overall connection are reported whether or not
            // EndGettingMobileInfo has a subscriber.
            {
                switch (e.GettingMobileInfoResult)
                {
                    case NewAndroidConnection.GettingMobileInfoResult.SUCCESSFUL:
                        if (EndGettingMobileInfo != null) EndGettingMobileInfo(this, new GettingMobileInfoArgs(e.Message, GettingMobileInfoResult.SUCCESSFUL, e.MobileInfo));
                        // Looks up the phone record by the reported model name, passing null as
                        // the first argument.
                        PhoneInfo phoneInfo = LocalDataProvider.getInstance().getPhoneInfo(null, e.MobileInfo.ModelName);
                        // A null result and the NOT_SUPPORTED_PHONEINFO sentinel are treated
                        // alike: both fall back to the generic Android record, so
                        // onConnectSucceeded always receives a PhoneInfo from the provider.
                        if (phoneInfo == null || phoneInfo == PhoneInfo.NOT_SUPPORTED_PHONEINFO)
                        {
                            phoneInfo = LocalDataProvider.getInstance().GetCommonAndroidPhoneInfo();
                        }
                        // Bundles the device info, the available functions and the resolved
                        // PhoneInfo for the base-class success notification.
                        ConnectSucceededArgs connectSucceededArgs = new ConnectSucceededArgs(e.MobileInfo, e.AndroidFunction, phoneInfo);
                        onConnectSucceeded(this, connectSucceededArgs);
                        break;
                    case NewAndroidConnection.GettingMobileInfoResult.FAILED:
                        if (EndGettingMobileInfo != null) EndGettingMobileInfo(this, new GettingMobileInfoArgs(e.Message, GettingMobileInfoResult.FAILED, e.MobileInfo));
                        // Failure of the info step ends the connection attempt and is reported
                        // with the library's message.
                        ConnectFailedArgs connectFailedArgs = new ConnectFailedArgs(e.Message);
                        onConnectFailed(this, connectFailedArgs);

                        break;
                    // Timeout and unknown results are only forwarded; neither onConnectSucceeded
                    // nor onConnectFailed is called for them.
                    case NewAndroidConnection.GettingMobileInfoResult.TIMEOUT:
                        if (EndGettingMobileInfo != null) EndGettingMobileInfo(this, new GettingMobileInfoArgs(e.Message, GettingMobileInfoResult.TIMEOUT, e.MobileInfo));
                        break;
                    default:
                        if (EndGettingMobileInfo != null) EndGettingMobileInfo(this, new GettingMobileInfoArgs(e.Message));
                        break;
                }
            }
        }

        /// <summary>
        /// Begin event for gathering device info; the MobileInfo is passed along for the three
        /// known results but dropped in the default case.
        /// </summary>
        void m_adbConn_BeginGettingMobileInfo(object sender, NewAndroidConnection.GettingMobileInfoArgs e)
        {
            if (BeginGettingMobileInfo != null)
            {
                switch (e.GettingMobileInfoResult)
                {
                    case NewAndroidConnection.GettingMobileInfoResult.SUCCESSFUL:
                        BeginGettingMobileInfo(this, new GettingMobileInfoArgs(e.Message, GettingMobileInfoResult.SUCCESSFUL, e.MobileInfo));
                        break;
                    case NewAndroidConnection.GettingMobileInfoResult.FAILED:
                        BeginGettingMobileInfo(this, new GettingMobileInfoArgs(e.Message, GettingMobileInfoResult.FAILED, e.MobileInfo));
                        break;
                    case NewAndroidConnection.GettingMobileInfoResult.TIMEOUT:
                        BeginGettingMobileInfo(this, new GettingMobileInfoArgs(e.Message, GettingMobileInfoResult.TIMEOUT, e.MobileInfo));
                        break;
                    default:
                        BeginGettingMobileInfo(this, new GettingMobileInfoArgs(e.Message));
                        break;
                }
            }
        }

        /// <summary>
        /// Forwards the adb-level device state, translating each of the four known values to the
        /// local enum.
        /// </summary>
        void m_adbConn_AdbDeviceStatus(object sender, NewAndroidConnection.AdbDeviceStatusArgs e)
        {
            if (AdbDeviceStatus != null)
            {
                switch (e.AdbDeviceStatusResult)
                {
                    case NewAndroidConnection.AdbDeviceStatusResult.UNAUTHORIZED://刚接入手机未打开调试或者打开了调试后断开，重新接入手机
                        AdbDeviceStatus(this, new AdbDeviceStatusArgs(e.Message, AdbDeviceStatusResult.UNAUTHORIZED));
                        break;
                    case NewAndroidConnection.AdbDeviceStatusResult.OFFLINE:
                        AdbDeviceStatus(this, new AdbDeviceStatusArgs(e.Message, AdbDeviceStatusResult.OFFLINE));
                        break;
                    case NewAndroidConnection.AdbDeviceStatusResult.ONLINE:
                        AdbDeviceStatus(this, new AdbDeviceStatusArgs(e.Message, AdbDeviceStatusResult.ONLINE));
                        break;
                    case NewAndroidConnection.AdbDeviceStatusResult.ERROR:
                        AdbDeviceStatus(this, new AdbDeviceStatusArgs(e.Message, AdbDeviceStatusResult.ERROR));
                        break;
                    default:
                        AdbDeviceStatus(this, new AdbDeviceStatusArgs(e.Message));
                        break;
                }
            }
        }

        /// <summary>
        /// Tells the connection that the user confirmed USB debugging is on, answering a
        /// NotifyUserOpenUsbDebug prompt.
        /// </summary>
        public void NotifyUserSureUsbDebugOpen()
        {
            if (m_adbConn != null)
            {
                m_adbConn.NotifyUserSureUsbDebugOpen();
            }
        }

        /// <summary>
        /// Triggers a USB driver reinstall on the live connection; progress is reported through the
        /// driver install events.
        /// </summary>
        public void ReInstallUsbDriver()
        {
            if (m_adbConn != null)
            {
                m_adbConn.ReInstallUsbDriver();
            }
        }

        /// <summary>
        /// Triggers an adb driver reinstall; progress arrives through the adb driver install
        /// events.
        /// </summary>
        public void ReInstallAdbDriver()
        {
            if (m_adbConn != null)
            {
                m_adbConn.ReInstallAdbDriver();
            }
        }

        /// <summary>
        /// Returns the connection's own result, or false when there is no live connection.
        /// </summary>
        public bool ReStartAdbServer()
        {
            if (m_adbConn != null)
            {
                return m_adbConn.ReStartAdbServer();
            }
            return false;
        }

        /// <summary>
        /// The stopping flag starts cleared; Stop raises it only around Clean.
        /// </summary>
        public AndroidMobileConnector()
        {
            IsStoping = false;
        }

        /// <summary>
        /// The msg argument is not used; the base class is always started with null.
        /// </summary>
        public override void Start(string msg = null)
        {
            base.Start(null);

            // 从缓存中查找型号
            RaiseModelNameFromCache();

            // 连接
            m_adbConn = AndroidConnection.Instance;
            // State is initialised before any handler is attached.
            m_adbConn.InitState(IsOpenUsbDebug);

            // Each subscription here has a matching removal in Stop; a handler added here but not
            // removed there would keep this connector reachable from the connection object and
            // keep receiving its events.
            m_adbConn.BeginInstallingUsbDriver += new EventHandler<NewAndroidConnection.InstallingUsbDriverArgs>(m_adbConn_BeginInstallingUsbDriver);
            m_adbConn.EndInstallingUsbDriver += new EventHandler<NewAndroidConnection.InstallingUsbDriverArgs>(m_adbConn_EndInstallingUsbDriver);
            m_adbConn.BeginInstallingAdbDriver += new EventHandler<NewAndroidConnection.InstallingAdbDriverArgs>(m_adbConn_BeginInstallingAdbDriver);
            m_adbConn.EndInstallingAdbDriver += new EventHandler<NewAndroidConnection.InstallingAdbDriverArgs>(m_adbConn_EndInstallingAdbDriver);
            m_adbConn.NotifyUserOpenUsbDebug += new EventHandler<NewAndroidConnection.MobileConnectionArgs>(m_adbConn_NotifyUserOpenUsbDebug);
            m_adbConn.ConnectingDone += new EventHandler<NewAndroidConnection.ConnectingDoneArgs>(m_adbConn_ConnectingDone);
            m_adbConn.UsbDeviceNotFound += new EventHandler<NewAndroidConnection.MobileConnectionArgs>(m_adbConn_UsbDeviceNotFound);

            m_adbConn.BeginGettingMobileInfo += new EventHandler<NewAndroidConnection.GettingMobileInfoArgs>(m_adbConn_BeginGettingMobileInfo);
            m_adbConn.EndGettingMobileInfo += new EventHandler<NewAndroidConnection.GettingMobileInfoArgs>(m_adbConn_EndGettingMobileInfo);
            m_adbConn.AdbDeviceStatus += new EventHandler<NewAndroidConnection.AdbDeviceStatusArgs>(m_adbConn_AdbDeviceStatus);
            m_adbConn.StateChanged += new EventHandler<AndroidConnectionStateArgs>(m_adbConn_StateChanged);
            // Comes after all subscriptions so that events raised while handling the plug-in can
            // reach this connector's handlers.
            m_adbConn.NotifyUsbDevicePlugIn(DeviceInfo);
        }

        /// <summary>
        /// Only entry into an IdleState is acted on; every other state change is ignored.
        /// </summary>
        void m_adbConn_StateChanged(object sender, AndroidConnectionStateArgs e)
        {
            if (e.CurrentState is IdleState)
            {
                if (BeginIdle!=null)
                {
                    BeginIdle();
                }
            }
        }
         /// <summary>
         /// Base Stop runs first, then the connection is detached; without a live connection only
         /// the base part runs.
         /// </summary>
         public override void Stop()
         {
             base.Stop();
             if (m_adbConn != null)
             {
                 try
                 {
                     // Removal with a freshly built delegate works because delegates compare equal
                     // when they share the same target and method.
                     m_adbConn.BeginInstallingUsbDriver -= new EventHandler<NewAndroidConnection.InstallingUsbDriverArgs>(m_adbConn_BeginInstallingUsbDriver);
                     m_adbConn.EndInstallingUsbDriver -= new EventHandler<NewAndroidConnection.InstallingUsbDriverArgs>(m_adbConn_EndInstallingUsbDriver);
                     m_adbConn.BeginInstallingAdbDriver -= new EventHandler<NewAndroidConnection.InstallingAdbDriverArgs>(m_adbConn_BeginInstallingAdbDriver);
                     m_adbConn.EndInstallingAdbDriver -= new EventHandler<NewAndroidConnection.InstallingAdbDriverArgs>(m_adbConn_EndInstallingAdbDriver);
                     m_adbConn.NotifyUserOpenUsbDebug -= new EventHandler<NewAndroidConnection.MobileConnectionArgs>(m_adbConn_NotifyUserOpenUsbDebug);
                     m_adbConn.ConnectingDone -= new EventHandler<NewAndroidConnection.ConnectingDoneArgs>(m_adbConn_ConnectingDone);
                     m_adbConn.UsbDeviceNotFound -= new EventHandler<NewAndroidConnection.MobileConnectionArgs>(m_adbConn_UsbDeviceNotFound);

                     m_adbConn.BeginGettingMobileInfo -= new EventHandler<NewAndroidConnection.GettingMobileInfoArgs>(m_adbConn_BeginGettingMobileInfo);
                     m_adbConn.EndGettingMobileInfo -= new EventHandler<NewAndroidConnection.GettingMobileInfoArgs>(m_adbConn_EndGettingMobileInfo);
                     m_adbConn.AdbDeviceStatus -= new EventHandler<NewAndroidConnection.AdbDeviceStatusArgs>(m_adbConn_AdbDeviceStatus);
                     m_adbConn.StateChanged -= new EventHandler<AndroidConnectionStateArgs>(m_adbConn_StateChanged);
                     // The flag is set only for the duration of Clean, letting code that checks it
                     // tell a deliberate stop from a real disconnect.
                     IsStoping = true;
                     m_adbConn.Clean();
                     // Dropping the reference turns the pass-through methods into no-ops until the
                     // next Start.
                     m_adbConn = null;
                     IsStoping = false;
                 }
                 catch
                 {

                 }
             }
         }

        #region 从缓存中获取型号

        /// <summary>
        /// Runs at the start of Start, so subscribers can show a likely model name before the real
        /// device info is read.
        /// </summary>
        private void RaiseModelNameFromCache()
        {
            string modelName = GetModelNameCache();
            if (MobileModelName != null)
            {
                MobileModelName(this, new MobileConnectionArgs(modelName));
            }
        }

        /**
         * 根据硬件Id号，从缓存文件中获取型号
         **/
        private string GetModelNameCache()
        {
            // Stays empty when nothing matches or when any step below throws.
            string modelName = string.Empty;
            try
            {
                // The USB id is split on '&' and only its first segment is used.
                string[] arrayUsbId = DeviceInfo.UsbId.Split('&');
                // Each line of the name file is expected to hold a model name followed by '#' and
                // the text searched for the key.
                string[] arrayAllDevices = File.ReadAllLines(AppDomain.CurrentDomain.BaseDirectory + @"\DataProvider\Resource\AndroidPhoneName.txt", Encoding.UTF8);
                // The key is the last four characters of the first segment; for a USB id
                // "ABC_1234&XYZ" the segment is "ABC_1234" and the key is "1234". A segment
                // shorter than four characters makes Substring throw, which lands in the catch.
                string searchKey = arrayUsbId[0].Substring(arrayUsbId[0].Length - 4);//从智能切换过来的一代和二代的区分。
                foreach (var allDevice in arrayAllDevices)
                {
                    // Case-insensitive substring test anywhere in the line, and the first matching
                    // line wins.
                    if (allDevice.ToUpper().Contains(searchKey.ToUpper()))
                    {
                        // For a matching line "Model X#...1234..." the '#' sits at index 7, so the
                        // name is "Model X"; a matching line without '#' gives -1, Substring
                        // throws, and the name stays empty.
                        int index = allDevice.IndexOf("#");

                        modelName = allDevice.Substring(0, index);

                        break;
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure, including a missing file, a null DeviceInfo or a malformed line, is
                // logged at Info level and the method still returns normally.
                Logger.Logger.GetLogger(this).Info("Get modelName cache fails, error is:" + e.ToString());
            }

            return modelName;
        }

        #endregion
    }
}
