using System;
using System.Collections.Generic;
using System.IO;
using iPhoneDevice;

namespace IphoneMobileCore
{
    /// <summary>
    /// 一台连接的 iPhone：通过苹果设备库的 lockdown 连接、配对与会话读取设备信息，
    /// 通过 AFC、installation_proxy、springboardservices 服务传输、安装、卸载应用和取应用列表、图标。
    /// 出错的调用返回 kAMDError 的错误号（0 为成功）。
    /// </summary>
    public class iPhone
    {
        /// <summary>
        /// 应用类型：用户应用、系统应用、全部
        /// </summary>
        public enum AppType
        {
            User,
            System,
            None
        }

        /// <summary>
        /// 手机上的一个应用
        /// </summary>
        public class BundleLite
        {
            public string DisplayName { get; set; }

            /// <summary>
            /// bundle id
            /// </summary>
            public string Id { get; set; }

            public string Version { get; set; }

            public bool IsSystemApp { get; set; }

            public long? StaticDiskUsage { get; set; }

            public long? DynamicDiskUsage { get; set; }
        }

        /// <summary>
        /// 安装包先传到手机媒体目录下的这个文件夹，再从这里安装
        /// </summary>
        private const string STAGING_DIR = "PublicStaging";

        private const string DISK_USAGE_DOMAIN = "com.apple.disk_usage";

        private const string BATTERY_DOMAIN = "com.apple.mobile.battery";

        private readonly AMDevice mDevice;

        public iPhone(AMDevice device)
        {
            mDevice = device;
            DeviceId = device.Identifier;
        }

        /// <summary>
        /// 设备的 UDID
        /// </summary>
        public string DeviceId { get; private set; }

        /// <summary>
        /// 设备类别，如 "iPhone"
        /// </summary>
        public string DeviceType { get; private set; }

        /// <summary>
        /// 产品型号，如 "iPhone8,1"
        /// </summary>
        public string ProductType { get; private set; }

        /// <summary>
        /// 总容量（字节）
        /// </summary>
        public string DiskCapacity { get; private set; }

        public string ActivationState { get; private set; }

        public string SerialNumber { get; private set; }

        /// <summary>
        /// 系统版本，如 "12.4"
        /// </summary>
        public string DeviceVersion { get; private set; }

        /// <summary>
        /// 数据分区可用空间（字节）
        /// </summary>
        public string DataAvailable { get; private set; }

        /// <summary>
        /// 数据分区容量（字节）
        /// </summary>
        public string DataCapacity { get; private set; }

        public string Imei { get; private set; }

        public string Imsi { get; private set; }

        /// <summary>
        /// 型号编号加地区，如 "MKQN2CH/A"
        /// </summary>
        public string ModelNumber { get; private set; }

        public string DeviceColor { get; private set; }

        /// <summary>
        /// 电量百分比，每次读取时向手机查询；手机不应答时为 null
        /// </summary>
        public string BatteryCurrentCapacity
        {
            get { return mDevice.AMDeviceCopyValue(BATTERY_DOMAIN, "BatteryCurrentCapacity"); }
        }

        /// <summary>
        /// 是否在充电（"true"/"false"），每次读取时向手机查询
        /// </summary>
        public string BatteryIsCharging
        {
            get { return mDevice.AMDeviceCopyValue(BATTERY_DOMAIN, "BatteryIsCharging"); }
        }

        /// <summary>
        /// 是否已充满（"true"/"false"），每次读取时向手机查询
        /// </summary>
        public string FullyCharged
        {
            get { return mDevice.AMDeviceCopyValue(BATTERY_DOMAIN, "FullyCharged"); }
        }

        /// <summary>
        /// 已越狱：afc2 服务（整个文件系统）可以启动
        /// </summary>
        public bool IsJailbreak { get; private set; }

        /// <summary>
        /// 连接设备、配对（用户需在手机上点“信任”）并开启会话；手机还在等用户信任时返回
        /// kAMDPasswordProtectedError
        /// </summary>
        public int Connect()
        {
            int error = mDevice.AMDeviceConnect();
            if (error != 0)
            {
                return error;
            }
            if (mDevice.AMDeviceIsPaired() == 0)
            {
                error = mDevice.AMDevicePair();
            }
            if (error == 0)
            {
                error = mDevice.AMDeviceValidatePairing();
            }
            if (error == 0)
            {
                error = mDevice.AMDeviceStartSession();
            }
            if (error != 0)
            {
                mDevice.AMDeviceDisconnect();
            }
            Logger.Logger.GetLogger(this).Info("iPhone " + DeviceId + " connect: " + (kAMDError)error);
            return error;
        }

        /// <summary>
        /// 结束会话并断开
        /// </summary>
        public void Disconnect()
        {
            mDevice.AMDeviceStopSession();
            mDevice.AMDeviceDisconnect();
        }

        /// <summary>
        /// 读取设备信息与容量；设备不应答时抛出 LockdownFailedException
        /// </summary>
        public void FillDeviceInfo()
        {
            if (mDevice.AMDeviceCopyValue(null, "UniqueDeviceID") == null)
            {
                throw new LockdownFailedException("iPhone " + DeviceId + " does not answer lockdown");
            }
            DeviceType = mDevice.AMDeviceCopyValue(null, "DeviceClass");
            ProductType = mDevice.AMDeviceCopyValue(null, "ProductType");
            ActivationState = mDevice.AMDeviceCopyValue(null, "ActivationState");
            SerialNumber = mDevice.AMDeviceCopyValue(null, "SerialNumber");
            DeviceVersion = mDevice.AMDeviceCopyValue(null, "ProductVersion");
            Imei = mDevice.AMDeviceCopyValue(null, "InternationalMobileEquipmentIdentity");
            Imsi = mDevice.AMDeviceCopyValue(null, "InternationalMobileSubscriberIdentity");
            ModelNumber = mDevice.AMDeviceCopyValue(null, "ModelNumber") + mDevice.AMDeviceCopyValue(null, "RegionInfo");
            DeviceColor = mDevice.AMDeviceCopyValue(null, "DeviceColor");
            DiskCapacity = mDevice.AMDeviceCopyValue(DISK_USAGE_DOMAIN, "TotalDiskCapacity");
            DataCapacity = mDevice.AMDeviceCopyValue(DISK_USAGE_DOMAIN, "TotalDataCapacity");
            DataAvailable = mDevice.AMDeviceCopyValue(DISK_USAGE_DOMAIN, "TotalDataAvailable");
            AMService afc2;
            IsJailbreak = mDevice.AMDeviceStartService(AMDevice.AFC2_SERVICE, out afc2) == 0;
        }

        /// <summary>
        /// 把本地安装包传到手机的 PublicStaging 文件夹（文件名不变）
        /// </summary>
        public int TransferApplication(string path)
        {
            if (!File.Exists(path))
            {
                return (int)kAMDError.kAMDNotFoundError;
            }
            AMService service;
            int error = mDevice.AMDeviceStartService(AMDevice.AFC_SERVICE, out service);
            if (error != 0)
            {
                return error;
            }
            AfcConnection afc = new AfcConnection(service);
            error = afc.AFCDirectoryCreate(STAGING_DIR);
            if (error != 0)
            {
                return error;
            }
            return afc.AFCFileWrite(STAGING_DIR + "/" + Path.GetFileName(path), File.ReadAllBytes(path));
        }

        /// <summary>
        /// 安装已传到 PublicStaging 的安装包（name 为其文件名）
        /// </summary>
        public int InstallApplication(string name, ProgressCallBack callBack)
        {
            AMService service;
            int error = mDevice.AMDeviceStartService(AMDevice.INSTALLATION_PROXY_SERVICE, out service);
            if (error != 0)
            {
                return error;
            }
            return new InstallationProxy(service).Install(STAGING_DIR + "/" + name);
        }

        /// <summary>
        /// 卸载应用（bundle id）
        /// </summary>
        public int UninstallApplication(string bundleId)
        {
            AMService service;
            int error = mDevice.AMDeviceStartService(AMDevice.INSTALLATION_PROXY_SERVICE, out service);
            if (error != 0)
            {
                return error;
            }
            return new InstallationProxy(service).Uninstall(bundleId);
        }

        /// <summary>
        /// 某一类型的应用；读取失败时抛出 LockdownFailedException
        /// </summary>
        public List<BundleLite> GetAppList(AppType type)
        {
            string applicationType = type == AppType.User ? "User" : type == AppType.System ? "System" : "Any";
            List<Dictionary<string, object>> apps;
            Check(new InstallationProxy(StartService(AMDevice.INSTALLATION_PROXY_SERVICE)).Browse(applicationType, out apps));
            return apps.ConvertAll(app => new BundleLite
            {
                DisplayName = (string)app["CFBundleDisplayName"],
                Id = (string)app["CFBundleIdentifier"],
                Version = (string)app["CFBundleShortVersionString"],
                IsSystemApp = (string)app["ApplicationType"] == "System",
                StaticDiskUsage = (long)app["StaticDiskUsage"],
                DynamicDiskUsage = (long)app["DynamicDiskUsage"],
            });
        }

        /// <summary>
        /// 主屏幕上的应用图标；读取失败时抛出 LockdownFailedException
        /// </summary>
        public List<IconState> GetIconStates()
        {
            List<Dictionary<string, string>> icons;
            Check(new SpringBoardServices(StartService(AMDevice.SPRINGBOARD_SERVICE)).GetIconState(out icons));
            return icons.ConvertAll(icon => new IconState { DisplayId = icon["displayIdentifier"], DisplayName = icon["displayName"] });
        }

        /// <summary>
        /// 把应用图标存为 dir 下的 "bundle id.png"；读取失败时抛出 LockdownFailedException
        /// </summary>
        public void DownloadIcon(BundleLite bundle, string dir)
        {
            byte[] png;
            Check(new SpringBoardServices(StartService(AMDevice.SPRINGBOARD_SERVICE)).GetIconPNGData(bundle.Id, out png));
            File.WriteAllBytes(Path.Combine(dir, bundle.Id + ".png"), png);
        }

        /// <summary>
        /// 启动服务；失败时抛出 LockdownFailedException
        /// </summary>
        internal AMService StartService(string name)
        {
            AMService service;
            Check(mDevice.AMDeviceStartService(name, out service));
            return service;
        }

        private void Check(int error)
        {
            if (error != 0)
            {
                throw new LockdownFailedException("iPhone " + DeviceId + ": " + (kAMDError)error);
            }
        }
    }
}
