using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using USB;

namespace USBUtil
{
    /// <summary>
    /// 驱动工具：重新扫描设备，查某硬件 id 的驱动是否装好，用 inf 给设备装驱动
    /// </summary>
    public static class DriverUtil
    {
        private const int DIGCF_PRESENT = 0x2;
        private const int DIGCF_ALLCLASSES = 0x4;
        private const int DN_HAS_PROBLEM = 0x400;
        private const uint SPDRP_HARDWAREID = 0x1;
        private const uint INSTALLFLAG_FORCE = 0x1;
        private const int BUFFER_LENGTH = 1024;

        /// <summary>
        /// 让 Windows 重新扫描设备树
        /// </summary>
        public static void refrush()
        {
            int root = 0;
            if (Win32.CM_Locate_DevNodeA(ref root, null, 0) == 0)
            {
                Win32.CM_Reenumerate_DevNode(root, 0);
            }
        }

        /// <summary>
        /// 硬件 id 含 hid 且驱动正常的 USB 设备的实例 id；没有这样的设备时为 null
        /// </summary>
        public static object isDriverInstalled(string hid)
        {
            IntPtr devInfoSet = SetupApi.SetupDiGetClassDevs(IntPtr.Zero, "USB", IntPtr.Zero, DIGCF_PRESENT | DIGCF_ALLCLASSES);
            if (devInfoSet.ToInt64() == -1)
            {
                return null;
            }
            try
            {
                SetupApi.SP_DEVINFO_DATA data = new SetupApi.SP_DEVINFO_DATA();
                data.cbSize = Marshal.SizeOf(data);
                for (uint i = 0; SetupApi.SetupDiEnumDeviceInfo(devInfoSet, i, ref data); i++)
                {
                    int status, problem;
                    if (!hasHardwareId(devInfoSet, data, hid)
                        || Win32.CM_Get_DevNode_Status(out status, out problem, data.DevInst, 0) != 0
                        || (status & DN_HAS_PROBLEM) != 0)
                    {
                        continue;
                    }
                    StringBuilder instanceId = new StringBuilder(BUFFER_LENGTH);
                    int size;
                    if (SetupApi.SetupDiGetDeviceInstanceId(devInfoSet, ref data, instanceId, BUFFER_LENGTH, out size))
                    {
                        return instanceId.ToString();
                    }
                }
                return null;
            }
            finally
            {
                SetupApi.SetupDiDestroyDeviceInfoList(devInfoSet);
            }
        }

        /// <summary>
        /// 用 inf 给硬件 id 为 hid 的在位设备装驱动；成功时返回 true
        /// </summary>
        public static bool installDriverFromInf(string path, string hid)
        {
            bool reboot;
            bool installed = Win32.UpdateDriverForPlugAndPlayDevices(IntPtr.Zero, hid, Path.GetFullPath(path), INSTALLFLAG_FORCE, out reboot);
            Logger.Logger.GetLogger(typeof(DriverUtil)).Info("Driver install " + (installed ? "succeeded: " : "failed: ") + hid + " " + path);
            return installed;
        }

        /// <summary>
        /// 设备的硬件 id（多字符串）中是否有 hid，不分大小写
        /// </summary>
        private static bool hasHardwareId(IntPtr devInfoSet, SetupApi.SP_DEVINFO_DATA data, string hid)
        {
            IntPtr buffer = Marshal.AllocHGlobal(BUFFER_LENGTH);
            try
            {
                uint type, size;
                if (!SetupApi.SetupDiGetDeviceRegistryProperty(devInfoSet, ref data, SPDRP_HARDWAREID, out type, buffer, BUFFER_LENGTH, out size))
                {
                    return false;
                }
                byte[] bytes = new byte[size];
                Marshal.Copy(buffer, bytes, 0, (int)size);
                foreach (string id in Encoding.Default.GetString(bytes).Split('\0'))
                {
                    if (id != "" && string.Equals(id, hid, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
                return false;
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }
    }
}
