// Stand-in for the Windows SetupApi/CfgMgr device functions: the device tree's nodes. Each device
// instance id keeps one devnode number; the root is 1. A device taken out with SetupDiRemoveDevice
// stays out until the tree is re-enumerated (CM_Reenumerate_DevNode).
using System;
using System.Collections.Generic;

namespace WindowsDevices
{
    /// <summary>
    /// Devnode numbers of the device instances, and the devices removed until the next rescan.
    /// </summary>
    internal static class DevNodes
    {
        public const int ROOT = 1;

        private static readonly Dictionary<string, int> mNodes = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        private static readonly HashSet<string> mRemoved = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public static int Of(string instanceId)
        {
            lock (mNodes)
            {
                int node;
                if (!mNodes.TryGetValue(instanceId, out node))
                {
                    node = mNodes.Count + ROOT + 1;
                    mNodes[instanceId] = node;
                }
                return node;
            }
        }

        /// <summary>
        /// The devices present now, less those removed since the last rescan.
        /// </summary>
        public static List<Device> Present()
        {
            List<Device> devices = PluggedPhones.Enumerate();
            lock (mNodes)
            {
                devices.RemoveAll(d => mRemoved.Contains(d.InstanceId));
            }
            return devices;
        }

        /// <summary>
        /// The present device of a devnode number, or null.
        /// </summary>
        public static Device Find(int node)
        {
            return Present().Find(d => Of(d.InstanceId) == node);
        }

        public static void Remove(string instanceId)
        {
            lock (mNodes)
            {
                mRemoved.Add(instanceId);
            }
        }

        public static void Rescan()
        {
            lock (mNodes)
            {
                mRemoved.Clear();
            }
        }
    }
}
