// Stand-in for the Windows SetupApi device functions (setupapi.dll): the same static members as the
// P/Invoke declarations the code calls, answered from the devices of the plugged phone folders
// (see PluggedPhones.cs). Strings in property buffers are ANSI, as with the A functions.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using WindowsDevices;

namespace USB
{
    /// <summary>
    /// SetupApi device enumeration: device info sets, instance ids, hardware and compatible ids.
    /// </summary>
    public static class SetupApi
    {
        public const int DIGCF_DEFAULT = 0x1;
        public const int DIGCF_PRESENT = 0x2;
        public const int DIGCF_ALLCLASSES = 0x4;
        public const int DIGCF_PROFILE = 0x8;
        public const int DIGCF_DEVICEINTERFACE = 0x10;

        private const uint REG_MULTI_SZ = 7;
        private static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

        private static readonly Dictionary<long, List<Device>> mSets = new Dictionary<long, List<Device>>();
        private static long mNextSet = 0x1000;

        [StructLayout(LayoutKind.Sequential)]
        public struct SP_DEVINFO_DATA
        {
            public int cbSize;
            public Guid ClassGuid;
            public int DevInst;
            public IntPtr Reserved;
        }

        /// <summary>
        /// SPDRP_* device registry properties.
        /// </summary>
        public enum RegistryProperty : uint
        {
            SPDRP_DEVICEDESC = 0x00000000,
            SPDRP_HARDWAREID = 0x00000001,
            SPDRP_COMPATIBLEIDS = 0x00000002,
            SPDRP_SERVICE = 0x00000004,
            SPDRP_CLASS = 0x00000007,
            SPDRP_CLASSGUID = 0x00000008,
            SPDRP_DRIVER = 0x00000009,
            SPDRP_MFG = 0x0000000B,
            SPDRP_FRIENDLYNAME = 0x0000000C,
            SPDRP_LOCATION_INFORMATION = 0x0000000D,
            SPDRP_PHYSICAL_DEVICE_OBJECT_NAME = 0x0000000E,
            SPDRP_ENUMERATOR_NAME = 0x00000016,
        }

        /// <summary>
        /// A device info set of the present devices whose instance id starts with the enumerator
        /// (all when null); INVALID_HANDLE_VALUE for a class guid, which no caller gives.
        /// </summary>
        public static IntPtr SetupDiGetClassDevs(IntPtr ClassGuid, string Enumerator, IntPtr hwndParent, int Flags)
        {
            if (ClassGuid != IntPtr.Zero)
            {
                return INVALID_HANDLE_VALUE;
            }
            List<Device> devices = DevNodes.Present();
            if (!string.IsNullOrEmpty(Enumerator))
            {
                devices.RemoveAll(d => !d.InstanceId.StartsWith(Enumerator + "\\", StringComparison.OrdinalIgnoreCase));
            }
            lock (mSets)
            {
                long handle = mNextSet++;
                mSets[handle] = devices;
                return new IntPtr(handle);
            }
        }

        public static bool SetupDiDestroyDeviceInfoList(IntPtr DeviceInfoSet)
        {
            lock (mSets)
            {
                return mSets.Remove(DeviceInfoSet.ToInt64());
            }
        }

        /// <summary>
        /// Fills DevInst of the device at the index; false past the last one.
        /// </summary>
        public static bool SetupDiEnumDeviceInfo(IntPtr DeviceInfoSet, uint MemberIndex, ref SP_DEVINFO_DATA DeviceInfoData)
        {
            List<Device> devices = Set(DeviceInfoSet);
            if (devices == null || MemberIndex >= devices.Count)
            {
                return false;
            }
            DeviceInfoData.DevInst = DevNodes.Of(devices[(int)MemberIndex].InstanceId);
            DeviceInfoData.Reserved = IntPtr.Zero;
            return true;
        }

        public static bool SetupDiGetDeviceInstanceId(IntPtr DeviceInfoSet, ref SP_DEVINFO_DATA DeviceInfoData, StringBuilder DeviceInstanceId, uint DeviceInstanceIdSize, out int RequiredSize)
        {
            RequiredSize = 0;
            Device device = Member(DeviceInfoSet, DeviceInfoData);
            if (device == null)
            {
                return false;
            }
            RequiredSize = device.InstanceId.Length + 1;
            if (RequiredSize > DeviceInstanceIdSize)
            {
                return false;
            }
            DeviceInstanceId.Length = 0;
            DeviceInstanceId.Append(device.InstanceId);
            return true;
        }

        /// <summary>
        /// SPDRP_HARDWAREID and SPDRP_COMPATIBLEIDS as an ANSI multi-string; false for a property
        /// the device does not have or a buffer too small.
        /// </summary>
        public static bool SetupDiGetDeviceRegistryProperty(IntPtr DeviceInfoSet, ref SP_DEVINFO_DATA DeviceInfoData, uint Property, out uint PropertyRegDataType, IntPtr PropertyBuffer, uint PropertyBufferSize, out uint RequiredSize)
        {
            PropertyRegDataType = 0;
            RequiredSize = 0;
            Device device = Member(DeviceInfoSet, DeviceInfoData);
            string[] ids = device == null ? null
                : Property == (uint)RegistryProperty.SPDRP_HARDWAREID ? device.HardwareIds
                : Property == (uint)RegistryProperty.SPDRP_COMPATIBLEIDS ? device.CompatibleIds : null;
            if (ids == null || ids.Length == 0)
            {
                return false;
            }
            byte[] bytes = Encoding.Default.GetBytes(string.Join("\0", ids) + "\0\0");
            PropertyRegDataType = REG_MULTI_SZ;
            RequiredSize = (uint)bytes.Length;
            if (PropertyBuffer == IntPtr.Zero || bytes.Length > PropertyBufferSize)
            {
                return false;
            }
            Marshal.Copy(bytes, 0, PropertyBuffer, bytes.Length);
            return true;
        }

        /// <summary>
        /// Takes the device out of the device tree until the next rescan.
        /// </summary>
        public static bool SetupDiRemoveDevice(IntPtr DeviceInfoSet, ref SP_DEVINFO_DATA DeviceInfoData)
        {
            Device device = Member(DeviceInfoSet, DeviceInfoData);
            if (device == null)
            {
                return false;
            }
            DevNodes.Remove(device.InstanceId);
            return true;
        }

        /// <summary>
        /// No device installs are ever pending: returns WAIT_OBJECT_0 at once.
        /// </summary>
        public static uint CMP_WaitNoPendingInstallEvents(uint dwTimeout)
        {
            return 0;
        }

        private static List<Device> Set(IntPtr handle)
        {
            lock (mSets)
            {
                List<Device> devices;
                return mSets.TryGetValue(handle.ToInt64(), out devices) ? devices : null;
            }
        }

        private static Device Member(IntPtr handle, SP_DEVINFO_DATA data)
        {
            List<Device> devices = Set(handle);
            return devices == null ? null : devices.Find(d => DevNodes.Of(d.InstanceId) == data.DevInst);
        }
    }
}
