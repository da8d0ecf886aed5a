/*
 * Lists devices from a SetupAPI device information set, reading each entry's hardware, compatible
 * and instance IDs. It also offers helpers that read raw registry properties, pull a VID/PID-style
 * segment out of an ID string, and search a set for one hardware ID. In the main path, enumDevices
 * opens the set through getDeviceInfoSet, walks it in handleDeviceInfoSet and then destroys it.
 * All members are static and share only BUFFER_LENGTH.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace USB
{
    /// <summary>
    /// 设备处理类
    /// </summary>
    public partial class DeviceFunction
    {
        /// <summary>
        /// Used as a character count for instance IDs and as a byte count for property buffers, so
        /// a longer value makes those SetupAPI calls fail and the entry reads as null or
        /// IntPtr.Zero.
        /// </summary>
        private static uint BUFFER_LENGTH = 513;

        /// <summary>
        /// handle以VID&PID开头的DeviceId
        /// </summary>
        /// <param name="flag"></param>
        /// <returns>返回这些Device的两个id</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<USBDevice> enumDevices(string enumerator, int flag)
        {
            // A failed open yields an empty list, not null. The set is destroyed only after
            // handleDeviceInfoSet is done with it, and the reversal puts the last enumerated
            // device first.
            IntPtr m = getDeviceInfoSet(enumerator, flag);
            if (IntPtr.Zero == m)
            {
                return new List<USBDevice>();
            }

            List<USBDevice> o = handleDeviceInfoSet(m);

            SetupApi.SetupDiDestroyDeviceInfoList(m);

            o.Reverse();

            return o;
        }

        /// <summary>
        /// SetupDiGetClassDevs reports failure as INVALID_HANDLE_VALUE (-1), which is mapped here
        /// to IntPtr.Zero so callers test against zero only. A non-zero handle must be released
        /// with SetupDiDestroyDeviceInfoList.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static IntPtr getDeviceInfoSet(string enumerator, int flag)
        {
            IntPtr m = SetupApi.SetupDiGetClassDevs(IntPtr.Zero, enumerator, IntPtr.Zero, flag);
            if (m.ToInt64() == -1)
            {
                return IntPtr.Zero;
            }
            return m;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static List<USBDevice> handleDeviceInfoSet(IntPtr devInfoSet)
        {
            List<USBDevice> devices = new List<USBDevice>();

            SetupApi.SP_DEVINFO_DATA data = new SetupApi.SP_DEVINFO_DATA();
            // SetupDiEnumDeviceInfo rejects the structure unless cbSize holds its size, so this
            // must be set before the loop.
            data.cbSize = Marshal.SizeOf(data);
            // The index runs from 0 until the call returns false at the end of the set, and the
            // same structure is reused for each entry.
            for (uint i = 0; SetupApi.SetupDiEnumDeviceInfo(devInfoSet, i, ref data); i++)
            {
                // An entry whose hardware ID or instance ID reads as null is skipped, so the list
                // can be shorter than the set.
                String hardwareID = getHardwareID(devInfoSet, data);
                if (hardwareID == null)
                {
                    continue;
                }

                String instanceID = getInstanceID(devInfoSet, data);
                if (instanceID == null)
                {
                    continue;
                }

                USBDevice device = new USBDevice();
                device.HId = hardwareID;
                device.CompatibleId = get_compatible_id(devInfoSet, data);
                device.InstanceId = instanceID;
                devices.Add(device);
            }

            return devices;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static String getInstanceID(IntPtr devInfoId, SetupApi.SP_DEVINFO_DATA data)
        {
            StringBuilder idBuff = new StringBuilder((int)BUFFER_LENGTH);
            int size;
            // A false return, such as for an ID longer than BUFFER_LENGTH characters, becomes
            // null, which the caller treats as a skip.
            if (!SetupApi.SetupDiGetDeviceInstanceId(devInfoId, ref data, idBuff, BUFFER_LENGTH, out size))
            {
                return null;
            }

            return idBuff.ToString();
        }


        /// <summary>
        /// On success the caller owns a BUFFER_LENGTH-byte unmanaged buffer and must free it with
        /// Marshal.FreeHGlobal. On failure, including a property too large for the buffer, it is
        /// freed here and IntPtr.Zero is returned.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static IntPtr getProperty(IntPtr devInfoSet, SetupApi.SP_DEVINFO_DATA devInfoData, SetupApi.RegistryProperty flag)
        {
            uint propRegDataType;
            IntPtr propertyBuffer = Marshal.AllocHGlobal((int)BUFFER_LENGTH);
            uint requiredSize = 0;
            if (SetupApi.SetupDiGetDeviceRegistryProperty(devInfoSet, ref devInfoData, (uint)flag, out propRegDataType, propertyBuffer, BUFFER_LENGTH, out requiredSize))
            {
                return propertyBuffer;
            }
            Marshal.FreeHGlobal(propertyBuffer);
            return IntPtr.Zero;
        }

        /// <summary>
        /// Decodes with the system ANSI code page and cuts after the first NUL. It then returns the
        /// first backslash-ended segment, upper-cased, whose every '&amp;' part passes
        /// isUSBDeviceDesp. For "USB\VID_1234&amp;PID_5678\..." the segment "USB" fails and
        /// "VID_1234&amp;PID_5678" is returned. A copy error is printed and gives "".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static String getListDeviceInfo(IntPtr propertyBuffer)
        {
            byte[] devId = new byte[1024 * 2];
            int size = Marshal.SizeOf(devId[0]) * devId.Length;
            try
            {
                Marshal.Copy(propertyBuffer, devId, 0, size);
            }
            catch (Exception Error)
            {
                Console.WriteLine(Error.ToString());
                return "";
            }

            String str = System.Text.Encoding.Default.GetString(devId);
            // With no NUL, IndexOf gives -1 and the string becomes empty. Because only segments
            // followed by a backslash are examined, the text after the last backslash is never
            // checked.
            str = str.Substring(0, (str.IndexOf("\0") + 1));

            int idx = -1;
            // The test is > 0, so a backslash at index 0 also ends the scan.
            while ((idx = str.IndexOf("\\")) > 0)
            {
                String tmp = str.Substring(0, idx);
                tmp = tmp.ToUpper();

                bool isUSBDevice = true;

                String[] sTmp = tmp.Split('&');
                foreach (String s in sTmp)
                {
                    if (!isUSBDeviceDesp(s))
                    {
                        isUSBDevice = false;
                        break;
                    }
                }

                if (isUSBDevice)
                {
                    return tmp;
                }

                str = str.Substring(idx + 1, str.Length - idx - 1);
            }

            return "";
        }

        /// <summary>
        /// The part is already upper-cased, so "VID_1234", "PID_5678" and "MI_00" pass while "USB"
        /// fails.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool isUSBDeviceDesp(String s)
        {
            if (s.IndexOf("VID") != -1)
            {
                return true;
            }
            else if (s.IndexOf("PID") != -1)
            {
                return true;
            }
            else if (s.IndexOf("MI_") != -1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Stops at the first entry whose hardware ID equals hardwareID (ordinal, case-sensitive),
        /// skipping null or empty IDs. Because devInfoData is filled by reference, on true it
        /// describes the matching device.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool isContainMatchingDeviceEntity( IntPtr devInfoSet, String hardwareID, ref SetupApi.SP_DEVINFO_DATA devInfoData)
        {
            for (uint i = 0; SetupApi.SetupDiEnumDeviceInfo(devInfoSet, i, ref devInfoData); i++)
            {
                String tmpHardwareID = getHardwareID(devInfoSet, devInfoData);
                if (String.IsNullOrEmpty(tmpHardwareID))
                    continue;

                if (tmpHardwareID.Equals(hardwareID))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
