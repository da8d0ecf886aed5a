using System;
using System.IO;
using IphoneMobileCore;
using iPhoneDevice;

namespace Flashbacktorepair
{
    /// <summary>
    /// 闪退修复：把程序带的应用授权数据（程序目录下 Flashbacktorepair\IC-Info.sisv）写到 iPhone 的
    /// iTunes_Control/iTunes/IC-Info.sisv，应用启动时据此验证授权
    /// </summary>
    public class IphoneMoble
    {
        private const string AUTHORIZATION_FILE = "IC-Info.sisv";

        private const string DEVICE_DIR = "iTunes_Control/iTunes";

        private readonly string mDeviceId;

        /// <summary>
        /// deviceId：要修复的 iPhone 的 UDID；为空时为第一台连接的 iPhone
        /// </summary>
        public IphoneMoble(string deviceId)
        {
            mDeviceId = deviceId;
        }

        /// <summary>
        /// 写入授权数据；没有 iPhone、没有授权数据或写入失败时抛出异常
        /// </summary>
        public void Rdata()
        {
            string data = Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Flashbacktorepair"), AUTHORIZATION_FILE);
            byte[] content = File.ReadAllBytes(data);
            AMDevice device = MobileDevice.AMDCopyArrayOfDevices().Find(d => string.IsNullOrEmpty(mDeviceId)
                || string.Equals(d.Identifier, mDeviceId, StringComparison.OrdinalIgnoreCase));
            if (device == null)
            {
                throw new LockdownFailedException("No iPhone " + mDeviceId);
            }
            iPhone phone = new iPhone(device);
            int error = phone.Connect();
            if (error != 0)
            {
                throw new LockdownFailedException("iPhone " + device.Identifier + " connect: " + (kAMDError)error);
            }
            try
            {
                AfcConnection afc = new AfcConnection(phone.StartService(AMDevice.AFC_SERVICE));
                error = afc.AFCDirectoryCreate(DEVICE_DIR);
                if (error == 0)
                {
                    error = afc.AFCFileWrite(DEVICE_DIR + "/" + AUTHORIZATION_FILE, content);
                }
                if (error != 0)
                {
                    throw new IOException("Writing " + AUTHORIZATION_FILE + " to iPhone " + device.Identifier + ": " + (kAMDError)error);
                }
                Logger.Logger.GetLogger(this).Info("Flashback repair data written to iPhone " + device.Identifier);
            }
            finally
            {
                phone.Disconnect();
            }
        }
    }
}
