/*
 * Wraps Configuration Manager calls that re-scan the device tree and read one device node's
 * status. It also launches external driver installers. Each install method picks a 64- or 32-bit
 * executable from CheckWinVersion.Detect3264, waits for it to exit, and returns checkDriver's code
 * for the given instance ID.
 */
using System;
using Tools;
using System.IO;
using System.Diagnostics;

namespace USB
{
    public class DriverFunction
    {
        // setupapi.dll is not here: the two CfgMgr calls go to the device layer (Win32).
        public static int CM_Get_DevNode_Status(out int pulStatus, out int pulProblemNumber, int dnDevInst,int ulFlags)
        {
            return Win32.CM_Get_DevNode_Status(out pulStatus, out pulProblemNumber, dnDevInst, ulFlags);
        }

        public static int CM_Locate_DevNode(out IntPtr pdnDevInst, string pDeviceID, int ulFlags)
        {
            return Win32.CM_Locate_DevNode(out pdnDevInst, pDeviceID, ulFlags);
        }

        /// <summary>
        /// A null device ID makes CM_Locate_DevNodeA return the root of the device tree, so the
        /// re-enumeration covers every device. Any non-zero CONFIGRET from either call raises a
        /// plain Exception with no message.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void refresh()
        {
            int devInst = 0;
            if (Win32.CM_Locate_DevNodeA(ref devInst, null, 0) != 0)
            {
                throw (new Exception());
            }

            if (Win32.CM_Reenumerate_DevNode(devInst, 0) != 0)
            {
                throw (new Exception());
            }
        }

        /// <summary>
        /// Returns -1 when the instance ID cannot be located or its status read, and 0 when status
        /// bit 0x0400 is clear. When the bit is set, it returns 1 for problem number 38 or 39 and 2
        /// for any other.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static int checkDriver(String hardware_id, string InstanceId)
        {
            IntPtr deviceInstanceId = IntPtr.Zero;
            string DeviceId = InstanceId;
            if (CM_Locate_DevNode(out deviceInstanceId, DeviceId, 0) == 0)
            {
                int Status = 0, ProblemNumber = 0;
                if (CM_Get_DevNode_Status(out Status, out ProblemNumber, deviceInstanceId.ToInt32(), 0) == 0)
                {
                    // Masking with 0x0400 leaves only 0 or 1024, so this equality is a plain
                    // is-set test.
                    if ((Status & 0x0400) == 1024)
                    {
                        if ((ProblemNumber == 38) || (ProblemNumber == 39))
                        {
                            return 1;
                        }
                        else
                        {
                            return 2;
                        }
                    }
                    else
                    {
                        return 0;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// The installer receives only the folder part of filePath, so "C:\drv\a.inf" gives
        /// "C:\drv", and a path with no backslash makes Substring throw. Both executables are taken
        /// from the current working directory.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static int installAdbDriverFromCommonInf(String filePath, String hardwareId, string instanceID)
        {
            string v = CheckWinVersion.Detect3264();
            if (v == "x64")
            {
                ProcessStartInfo info = new ProcessStartInfo(Path.Combine(Environment.CurrentDirectory, "AdbInstall_64Bit.exe"));
                info.WindowStyle = ProcessWindowStyle.Hidden;
                info.Arguments = string.Format("{0}", filePath.Substring(0, filePath.LastIndexOf("\\")));

                Process start = Process.Start(info);
                start.WaitForExit();
            }
            else
            {
                ProcessStartInfo info = new ProcessStartInfo(Path.Combine(Environment.CurrentDirectory, "AdbInstall_32Bit.exe"));
                info.WindowStyle = ProcessWindowStyle.Hidden;
                info.Arguments = string.Format("{0}", filePath.Substring(0, filePath.LastIndexOf("\\")));

                Process start = Process.Start(info);
                start.WaitForExit();
            }

            return DriverFunction.checkDriver(hardwareId, instanceID);
        }



        /// <summary>
        /// The arguments are /sw, the hardware ID, a double quote and filePath. The executable is
        /// named without a folder, so normal process lookup finds it, and the call blocks until it
        /// exits.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static int installDriverFromInf(String filePath, String hardwareId, string instanceID)
        {
            String v = CheckWinVersion.Detect3264();
            if (v == "x64")
            {
                ProcessStartInfo info = new ProcessStartInfo("DPinstX64.exe");
                info.WindowStyle = ProcessWindowStyle.Hidden;
                info.Arguments = string.Format("/sw {0}", hardwareId + " \"" + filePath);

                Process start = Process.Start(info);
                start.WaitForExit();
            }
            else
            {
                ProcessStartInfo info = new ProcessStartInfo("DPinstX86.exe");
                info.WindowStyle = ProcessWindowStyle.Hidden;
                info.Arguments = string.Format("/sw {0}", hardwareId + " \"" + filePath);

                Process start = Process.Start(info);
                start.WaitForExit();
            }

            return DriverFunction.checkDriver(hardwareId, instanceID);
        }
    }
}
