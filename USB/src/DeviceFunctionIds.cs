using System;
using System.Runtime.InteropServices;

namespace USB
{
    /// <summary>
    /// 设备处理类：读设备的硬件 id、兼容 id，移除设备
    /// </summary>
    public partial class DeviceFunction
    {
        private const int DIGCF_PRESENT = 0x2;
        private const int DIGCF_ALLCLASSES = 0x4;

        /// <summary>
        /// 设备的第一个硬件 id；读不到时为 null
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string getHardwareID(IntPtr devInfoSet, SetupApi.SP_DEVINFO_DATA data)
        {
            return getFirstString(devInfoSet, data, SetupApi.RegistryProperty.SPDRP_HARDWAREID);
        }

        /// <summary>
        /// 设备的第一个兼容 id；没有时为 null
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string get_compatible_id(IntPtr devInfoSet, SetupApi.SP_DEVINFO_DATA data)
        {
            return getFirstString(devInfoSet, data, SetupApi.RegistryProperty.SPDRP_COMPATIBLEIDS);
        }

        /// <summary>
        /// 多字符串属性的第一个字符串
        /// </summary>
        private static string getFirstString(IntPtr devInfoSet, SetupApi.SP_DEVINFO_DATA data, SetupApi.RegistryProperty property)
        {
            IntPtr buffer = getProperty(devInfoSet, data, property);
            if (buffer == IntPtr.Zero)
            {
                return null;
            }
            string value = Marshal.PtrToStringAnsi(buffer);
            Marshal.FreeHGlobal(buffer);
            return value;
        }

        /// <summary>
        /// 从设备树中移除硬件 id 含 usbId 的 USB 设备（手机及其接口），重新扫描后再出现；移除了任一个时返回 true
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool RemoveDevice(string usbId)
        {
            IntPtr devInfoSet = getDeviceInfoSet("USB", DIGCF_PRESENT | DIGCF_ALLCLASSES);
            if (devInfoSet == IntPtr.Zero)
            {
                return false;
            }
            bool removed = false;
            SetupApi.SP_DEVINFO_DATA data = new SetupApi.SP_DEVINFO_DATA();
            data.cbSize = Marshal.SizeOf(data);
            for (uint i = 0; SetupApi.SetupDiEnumDeviceInfo(devInfoSet, i, ref data); i++)
            {
                string hardwareID = getHardwareID(devInfoSet, data);
                if (hardwareID != null && hardwareID.ToUpper().Contains(usbId.ToUpper()) && SetupApi.SetupDiRemoveDevice(devInfoSet, ref data))
                {
                    removed = true;
                }
            }
            SetupApi.SetupDiDestroyDeviceInfoList(devInfoSet);
            return removed;
        }
    }
}
