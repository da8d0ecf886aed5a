using System;
using iPhoneDevice;
using MobileUtil2;
using MusicBeeIPod.IPodDevice;
using MusicBeeIPod.IPodDevice.FileSystems;

namespace WelraLix
{
    public partial class VelrinixClient
    {
        /// <summary>
        /// iPhone上iPod数据库所在的目录
        /// </summary>
        private const string IPOD_CONTROL_FOLDER = "/iTunes_Control";

        /// <summary>
        /// 刷新当前iPhone的iPod数据库：重新读出手机上的数据库，在同步过程中写回，让手机重新加载。
        /// 当前手机不是iPhone时不做任何事
        /// </summary>
        public void RefreshIPodDatabase()
        {
            IphoneMobile mobile = curMobile as IphoneMobile;
            if (mobile == null || mobile.mIphone == null)
            {
                Logger.Logger.GetLogger(this).Info("RefreshIPodDatabase: 当前手机不是iPhone");
                return;
            }
            AMDevice device = MobileDevice.AMDCopyArrayOfDevices().Find(d => string.Equals(d.Identifier, mobile.mIphone.DeviceId, StringComparison.OrdinalIgnoreCase));
            if (device == null || device.AMDeviceConnect() != AMDError.kAMDSuccess)
            {
                Logger.Logger.GetLogger(this).Error("RefreshIPodDatabase: 连接iPhone失败");
                return;
            }
            try
            {
                AMService service;
                if (device.AMDeviceStartSession() != AMDError.kAMDSuccess || device.AMDeviceStartService(AMDevice.AFC_SERVICE, out service) != AMDError.kAMDSuccess)
                {
                    Logger.Logger.GetLogger(this).Error("RefreshIPodDatabase: 打开iPhone的文件服务失败");
                    return;
                }
                AfcConnection afc = new AfcConnection(service);
                DeviceFileSystem fileSystem = new DeviceFileSystem(
                    path => afc.AFCRemovePath(path) == AMDError.kAMDSuccess,
                    (local, path) => afc.AFCFileWrite(path, System.IO.File.ReadAllBytes(local)) == AMDError.kAMDSuccess,
                    (path, local) =>
                    {
                        byte[] data;
                        if (afc.AFCFileRead(path, out data) != AMDError.kAMDSuccess)
                        {
                            return false;
                        }
                        System.IO.File.WriteAllBytes(local, data);
                        return true;
                    },
                    path => afc.AFCDirectoryCreate(path) == AMDError.kAMDSuccess);
                IPod ipod = new IPod(fileSystem, IPOD_CONTROL_FOLDER);
                fileSystem.StartSync();
                ipod.SaveChanges();
                fileSystem.EndSync();
                Logger.Logger.GetLogger(this).Info("RefreshIPodDatabase: " + ipod.Tracks.Count + " 首曲目");
            }
            finally
            {
                device.AMDeviceDisconnect();
            }
        }
    }
}
