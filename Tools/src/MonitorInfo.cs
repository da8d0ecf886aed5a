using System;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;

namespace Tools
{
    /// <summary>
    /// 上报用的本机和当前用户信息：MAC 地址取自第一块已连接的网卡，机器码是它的 MD5；
    /// 用户、渠道、区域、店员在登录后设置，客户端类型编号由程序设置
    /// </summary>
    public class MonitorInfo
    {
        private static readonly MonitorInfo sInstance = new MonitorInfo();

        private MonitorInfo()
        {
            MacAddress = ReadMacAddress();
            DeviceId = MacAddress == "" ? "" : Md5(MacAddress);
        }

        public static MonitorInfo GetInstance()
        {
            return sInstance;
        }

        /// <summary>
        /// 机器码：MAC 地址的 MD5（32 位大写十六进制）；没有网卡时为空串
        /// </summary>
        public string DeviceId { get; private set; }

        /// <summary>
        /// MAC 地址，如 00-1A-2B-3C-4D-5E；没有网卡时为空串
        /// </summary>
        public string MacAddress { get; private set; }

        public string UserId { get; set; }

        public string ClientTypeId { get; set; }

        public string ChannelId { get; set; }

        public string UserName { get; set; }

        public string RegionId { get; set; }

        public string CpStaffId { get; set; }

        private static string ReadMacAddress()
        {
            try
            {
                foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (adapter.OperationalStatus != OperationalStatus.Up || adapter.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                    {
                        continue;
                    }
                    byte[] bytes = adapter.GetPhysicalAddress().GetAddressBytes();
                    if (bytes.Length == 6)
                    {
                        return BitConverter.ToString(bytes);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Logger.GetLogger(typeof(MonitorInfo)).Error("Reading the MAC address failed", e);
            }
            return "";
        }

        private static string Md5(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "");
            }
        }
    }
}
