// Stand-in for the Windows CfgMgr device functions (cfgmgr32.dll / setupapi.dll) and the driver
// install of newdev.dll: the same static members as the P/Invoke declarations the code calls,
// answered from the devices of the plugged phone folders (see PluggedPhones.cs).
using System;
using System.Collections.Generic;
using System.IO;
using WindowsDevices;

namespace USB
{
    /// <summary>
    /// CfgMgr devnodes: locate, status, re-enumerate; driver install for a hardware id.
    /// </summary>
    public static class Win32
    {
        public const int CR_SUCCESS = 0x0;
        public const int CR_INVALID_DEVNODE = 0x5;
        public const int CR_NO_SUCH_DEVNODE = 0xD;

        public const int DN_DRIVER_LOADED = 0x2;
        public const int DN_STARTED = 0x8;
        public const int DN_HAS_PROBLEM = 0x400;

        /// <summary>
        /// The devnode of a present device instance; the root for a null or empty id.
        /// </summary>
        public static int CM_Locate_DevNodeA(ref int pdnDevInst, string pDeviceID, int ulFlags)
        {
            if (string.IsNullOrEmpty(pDeviceID))
            {
                pdnDevInst = DevNodes.ROOT;
                return CR_SUCCESS;
            }
            if (DevNodes.Present().Find(d => string.Equals(d.InstanceId, pDeviceID, StringComparison.OrdinalIgnoreCase)) == null)
            {
                return CR_NO_SUCH_DEVNODE;
            }
            pdnDevInst = DevNodes.Of(pDeviceID);
            return CR_SUCCESS;
        }

        public static int CM_Locate_DevNode(out IntPtr pdnDevInst, string pDeviceID, int ulFlags)
        {
            int node = 0;
            int result = CM_Locate_DevNodeA(ref node, pDeviceID, ulFlags);
            pdnDevInst = new IntPtr(node);
            return result;
        }

        /// <summary>
        /// DN_HAS_PROBLEM with the problem code of driver.txt, else driver loaded and started.
        /// </summary>
        public static int CM_Get_DevNode_Status(out int pulStatus, out int pulProblemNumber, int dnDevInst, int ulFlags)
        {
            pulStatus = 0;
            pulProblemNumber = 0;
            int problem = 0;
            if (dnDevInst != DevNodes.ROOT)
            {
                Device device = DevNodes.Find(dnDevInst);
                if (device == null)
                {
                    return CR_NO_SUCH_DEVNODE;
                }
                problem = device.Problem;
            }
            pulStatus = problem == 0 ? DN_DRIVER_LOADED | DN_STARTED : DN_HAS_PROBLEM;
            pulProblemNumber = problem;
            return CR_SUCCESS;
        }

        /// <summary>
        /// A rescan: devices taken out with SetupDiRemoveDevice come back while plugged.
        /// </summary>
        public static int CM_Reenumerate_DevNode(int dnDevInst, int ulFlags)
        {
            if (dnDevInst != DevNodes.ROOT && DevNodes.Find(dnDevInst) == null)
            {
                return CR_INVALID_DEVNODE;
            }
            DevNodes.Rescan();
            return CR_SUCCESS;
        }

        /// <summary>
        /// Installs the INF for the present devices with the hardware id: their driver problem is
        /// cleared in driver.txt. Fails when the INF or such a device is missing.
        /// </summary>
        public static bool UpdateDriverForPlugAndPlayDevices(IntPtr hwndParent, string HardwareId, string FullInfPath, uint InstallFlags, out bool bRebootRequired)
        {
            bRebootRequired = false;
            if (!File.Exists(FullInfPath))
            {
                return false;
            }
            List<Device> devices = DevNodes.Present().FindAll(d => Array.Exists(d.HardwareIds, id => string.Equals(id, HardwareId, StringComparison.OrdinalIgnoreCase)));
            if (devices.Count == 0)
            {
                return false;
            }
            foreach (Device device in devices)
            {
                PluggedPhones.SetProblem(device, 0);
            }
            return true;
        }
    }
}
