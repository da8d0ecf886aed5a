using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Tools
{
    /// <summary>
    /// 本机 IP 地址
    /// </summary>
    public static class IPTool
    {
        /// <summary>
        /// 是否有已连接的网卡带有可用的 IPv4 地址（不算回环地址和 169.254.x.x 的自动地址）
        /// </summary>
        public static bool IsHasLegalIPv4Address()
        {
            try
            {
                foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (adapter.OperationalStatus != OperationalStatus.Up || adapter.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                    {
                        continue;
                    }
                    foreach (UnicastIPAddressInformation address in adapter.GetIPProperties().UnicastAddresses)
                    {
                        IPAddress ip = address.Address;
                        if (ip.AddressFamily != AddressFamily.InterNetwork || IPAddress.IsLoopback(ip))
                        {
                            continue;
                        }
                        byte[] bytes = ip.GetAddressBytes();
                        if (!(bytes[0] == 169 && bytes[1] == 254) && !ip.Equals(IPAddress.Any))
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Logger.GetLogger(typeof(IPTool)).Error("IsHasLegalIPv4Address", e);
            }
            return false;
        }
    }
}
