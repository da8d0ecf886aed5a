/*
 * Sorts each USB device reported by the shared USB client into Android, iPhone or unknown, and
 * passes the result on as UsbConnected and UsbDisconnected events to the sentries subscribed to
 * the singleton. When a device is plugged in, it is first checked against an in-memory list of
 * screened instance IDs, which is loaded from a local cache at construction; a screened device is
 * logged and dropped. A recognised device first causes the other attached devices to be recorded
 * into that list, and then the event fires. An unrecognised device is added to the list only while
 * the marker file is absent. Removals are passed on without classification. Start and Stop switch
 * the USB client on and off, and for the SEARCH client type they also switch the connection-count
 * manager.
 */
using Logger;
using System;
using System.Collections.Generic;
using System.Linq;
using USB;
using ClientUtils;
using InfOperater;
using System.IO;
using AssistantDataProvider;

namespace MobileSentry
{
    /// <summary>
    /// 连接设备类型类，提供了USB连接和USB断开的事件
    /// </summary>
    public class DetectDeviceType
    {
        /// <summary>
        /// Compared case-insensitively with a device's VID, and matched as "VID_" plus this value
        /// inside instance IDs.
        /// </summary>
        public const String APPLE_VID = "05AC";
        /// <summary>
        /// This file sits in the application base directory, and its existence records that the
        /// attached-device snapshot has already been taken.
        /// </summary>
        private const String USB_DEVICE_FILE = "local_usb_device_cache.velrinix";
        private String usbDeviceFile;
        /// <summary>
        /// Instance IDs of devices that raise no events; insertDeviceCache2File also checks it so
        /// it never adds the same ID twice.
        /// </summary>
        private List<String> usbInstanceList;
        private VersionInfo versionInfo;


        #region property
        /// <summary>
        /// 连接USB事件
        /// </summary>
        public event EventHandler<UsbConnectedEventArgs> UsbConnected;

        /// <summary>
        /// 断开USB事件
        /// </summary>
        public event EventHandler<UsbDisconnectedEventArgs> UsbDisconnected;

        /// <summary>
        /// Created once when the class initialises. Both sentries subscribe here, so the
        /// constructor's hooks onto the USB client are attached only once.
        /// </summary>
        public static DetectDeviceType Instance = new DetectDeviceType();
        #endregion

        /// <summary>
        /// 构造器
        /// </summary>
        private DetectDeviceType()
        {            
            usbDeviceFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, USB_DEVICE_FILE);
            versionInfo = VersionInfo.GetCurrentVersionInfo();
            // The list is filled before the USB client handlers are attached, so the very first
            // insertion is already checked against it.
            usbInstanceList = readLocalUsbDeviceCache();
            USBClient client = USBClient.GetInstance();
            client = USBClient.GetInstance();
           
            client.DeviceAddEvent += usbDeviceAdd;
            client.DeviceRemoveEvent += usbDeviceRemove;
        }

        /// <summary>
        /// usb插入回调方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void usbDeviceAdd(object sender, EventArgs e)
        {
            DeviceEventArgs usbEvent = e as DeviceEventArgs;
            USBDevice usbDevice = usbEvent.Device;
            // A screened device is neither classified nor reported.
            if (usbInstanceList.Contains(usbDevice.InstanceId))
            {
                Logger.Logger.GetLogger(this).DebugFormat("环境USB设备{0}已屏蔽，不对该设备进行处理", usbDevice.InstanceId);
                return;
            }
            UsbDeviceType usbDeviceType = GetDeviceType(usbDevice);
            // Only Android or iPhone results lead to a snapshot and an event.
            if (usbDeviceType.UsbTypeMode != UsbDeviceTypeEnum.Unknown)
            {
                // The snapshot is taken before the event, so the devices plugged in alongside the
                // first recognised phone are screened from then on.
                writeLocalUsbDeviceCache(usbDevice);
                OnUsbConnected(usbDeviceType.UsbTypeMode, usbDevice, usbDeviceType.IsUsbDebug);
            }
            else
            {
                // Unknown devices are screened only while the marker file is missing. Devices with
                // the Apple vendor ID are never screened here, so an Apple device that was not
                // identified can be classified again when it is next plugged in.
                if (!File.Exists(usbDeviceFile) && !usbDevice.InstanceId.Contains("VID_" + DetectDeviceType.APPLE_VID))
                {
                    insertDeviceCache2File(usbDevice.InstanceId);
                }
            }
        }

        /// <summary>
        /// usb移除回调方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void usbDeviceRemove(object sender, EventArgs e)
        {
            DeviceEventArgs usbEvent = e as DeviceEventArgs;
            USBDevice usbDevice = usbEvent.Device;
            // Every removal raises UsbDisconnected, whatever the device's type; each subscriber
            // decides whether the device is its own.
            OnUsbDisconnected(usbDevice);
        }

        /// <summary>
        /// 获得设备类型
        /// </summary>
        /// <param name="usbDevice"></param>
        /// <returns></returns>
        public UsbDeviceType GetDeviceType(USBDevice usbDevice)
        {
            // 因为当被WPD识别后，再去vlistlib无法获取传感器里的信息，所以当初始化连接时，能获取到传感器信息的先拿
            PhoneInfo phoneInfo = LocalDataProvider.getInstance().getPhoneInfo(usbDevice.HId, null);
            // A phone record that is neither null nor the NOT_SUPPORTED sentinel counts as Android
            // with USB debugging, and the remaining checks are skipped.
            if (phoneInfo != null && phoneInfo != PhoneInfo.NOT_SUPPORTED_PHONEINFO)
            {
                return new UsbDeviceType(usbDevice, UsbDeviceTypeEnum.Android) { IsUsbDebug = true };
            }
            else if (usbDevice.IsAdbDevice)
            {
                // Next, an ADB device, and after that a non-null driver lookup for the hardware
                // ID, also count as Android with debugging.
                return new UsbDeviceType(usbDevice, UsbDeviceTypeEnum.Android) { IsUsbDebug = true };
            }
            else
            {
                if (null != Operater.GetInstance().GetDriverPathAndInstall(AppDomain.CurrentDomain.BaseDirectory + "", usbDevice.HId))
                {
                    return new  UsbDeviceType(usbDevice, UsbDeviceTypeEnum.Android) { IsUsbDebug = true };
                }
            }
            // This check runs only after the three checks above have failed, and it yields Android
            // without USB debugging.
            if (UsbDeviceManager.GetInstance().CheckAndroidMobile(usbDevice))
            {
                return new UsbDeviceType(usbDevice, UsbDeviceTypeEnum.Android) { IsUsbDebug = false };
            }
            else
            {
                // For the Apple VID, the list of known PIDs is tried first. If the manager check
                // passes instead, the PID is saved, so the same model matches at the first check
                // next time.
                if (String.Compare(usbDevice.VID, DetectDeviceType.APPLE_VID, true) == 0)
                {
                    if (Tools.ApplePidManager.GetInstance().CheckContainCurrenPid(usbDevice.PID))
                    {
                        return new UsbDeviceType(usbDevice, UsbDeviceTypeEnum.iPhone);
                    }

                    if (UsbDeviceManager.GetInstance().CheckAppleMobile(usbDevice))
                    {
                        Tools.ApplePidManager.GetInstance().AddApplePidToFile(usbDevice.PID);
                        return new UsbDeviceType(usbDevice, UsbDeviceTypeEnum.iPhone);
                    }
                }
            }
            // Unknown tells usbDeviceAdd to raise no event.
            return new UsbDeviceType(usbDevice, UsbDeviceTypeEnum.Unknown);
        }


        /// <summary>
        /// 触发USB连接事件
        /// </summary>
        protected void OnUsbConnected(UsbDeviceTypeEnum usbType, USBDevice usbDevice, bool isUsbDebug)
        {
            if (UsbConnected != null)
            {
                // IsUsbDebug travels with the event, so a subscriber can see whether debugging was
                // detected.
                UsbConnected(this, new UsbConnectedEventArgs(usbType, usbDevice) { IsUsbDebug = isUsbDebug });
            }
        }

        /// <summary>
        /// 触发USB断开事件
        /// </summary>
        protected void OnUsbDisconnected(USBDevice usbDevice)
        {
            if (UsbDisconnected != null)
            {
                UsbDisconnected(this, new UsbDisconnectedEventArgs(usbDevice));
            }
        }

        /// <summary>
        /// 读取本地USB设备缓存
        /// </summary>
        private List<String> readLocalUsbDeviceCache()
        {
            List<String> instanceList = new List<String>();
            try
            {
                String myDocument = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                String fileName = Path.Combine(myDocument, "");
                // If the cache file is absent, the marker file is deleted too, so the snapshot is
                // taken again for the next recognised phone.
                if (!File.Exists(fileName))
                {
                    if (File.Exists(usbDeviceFile))
                    {
                        File.Delete(usbDeviceFile);
                    }
                    return instanceList;
                }
                using (StreamReader sr = new StreamReader(fileName))
                {
                    String instanceId = null;
                    while ((instanceId = sr.ReadLine()) != null)
                    {
                        // Repeated lines in the file are kept out of the list.
                        if (!instanceList.Contains(instanceId) && !instanceId.Contains(""))
                        {
                            instanceList.Add(instanceId);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // After an error, whatever was read so far is returned. An empty list screens
                // nothing and lets writeLocalUsbDeviceCache take the snapshot.
                Logger.Logger.GetLogger(this).Error("", ex);
            }
            return instanceList;
        }

        /// <summary>
        /// 将非快加设备插入到usb设备缓存文件
        /// </summary>
        /// <param name="instanceId"></param>
        private void insertDeviceCache2File(String instanceId)
        {
            try
            {
                // Only new IDs are appended. The list is updated before the file, so the device
                // stays screened for this run even if the write fails.
                if (!usbInstanceList.Contains(instanceId))
                {
                    usbInstanceList.Add(instanceId);
                    String path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "");
                    using (StreamWriter sw = new StreamWriter(path, true))
                    {
                        sw.WriteLine(instanceId);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Logger.GetLogger(this).Error("", ex);
            }
        }

        /// <summary>
        /// 往USB设备缓存文件中插入开机时就存在的USB设备
        /// </summary>        
        private void writeLocalUsbDeviceCache(USBDevice currentDevice)
        {
            try
            {
                // The snapshot runs when the marker is missing or nothing is screened yet.
                if (!File.Exists(usbDeviceFile) || usbInstanceList.Count == 0)
                {
                    List<USBDevice> usbDeviceList = USBClient.getDeviceList();
                    foreach (USBDevice usbDevice in usbDeviceList)
                    {
                        // Devices with the same VID as the current one are left out, so the phone
                        // and others from its vendor are not screened.
                        if (currentDevice.VID != usbDevice.VID)
                        {
                            insertDeviceCache2File(usbDevice.InstanceId);
                        }
                    }
                    // The marker is written after the snapshot. Once it exists, further snapshots
                    // stop (while the list is non-empty), and so does the screening of unknown
                    // devices in usbDeviceAdd.
                    using (StreamWriter sw = new StreamWriter(usbDeviceFile, true))
                    {
                        sw.WriteLine("");
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Logger.GetLogger(this).Error("" + usbDeviceFile, ex);
            }
        }

        /// <summary>
        /// 启动USB的监听器
        /// </summary>
        public void Start()
        {
            // Errors from starting are swallowed, so a failed start is not reported to the caller.
            try
            {
                USBClient client = USBClient.GetInstance();
               client.start();

                // The count manager runs only for the SEARCH client type; Stop makes the same
                // check.
                if (versionInfo.ClientTypeMode == Tools.ClientTypeMode.SEARCH)
                {
                    ConnectedCountManager.Instance.Start();
                }
            }
            catch
            {

            }
        }


        /// <summary>
        /// 关闭USB的监听器
        /// </summary>          
        public void Stop()
        {
            try
            {
                USBClient client = USBClient.GetInstance();
                client.stop();

                if (versionInfo.ClientTypeMode == Tools.ClientTypeMode.SEARCH)
                {
                    ConnectedCountManager.Instance.Stop();
                }
            }
            catch
            {
               
            }
        }


    }
}
