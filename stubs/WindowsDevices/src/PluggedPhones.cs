// Stand-in for the Windows SetupApi/CfgMgr device functions (the USB device tree): the phones that
// the phone stand-ins have plugged in. Each phone is a folder, the one the adb stand-in serves:
//   state.txt   device, unauthorized or offline: plugged with USB debugging on (the phone device and
//               its adb interface are present); missing or "none": unplugged (nothing present); any
//               other text: plugged with USB debugging off (the phone device only);
//   usb.txt     the phone's USB identity, key=value lines ('#' starts a comment):
//                 hardwareId, compatibleId, instanceId              the phone device,
//                 adbHardwareId, adbCompatibleId, adbInstanceId     its adb interface (none without
//                                                                   adbHardwareId);
//               an id value may list several ids separated by ';' (the multi-string, first id first);
//               an instance id defaults to the first hardware id + "\usb" or "\adb"; a folder
//               without usb.txt or its hardwareId has no USB device;
//   driver.txt  optional: the device manager problem code of the driver, "usb=28" (the phone device),
//               "adb=28" (the adb interface) or a bare "28" (both); missing means 0, driver installed.
// The folders are those of setting UsbPhoneDirs (';'-separated, relative to the program folder;
// default none) plus PluggedPhones.Dirs.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;

namespace WindowsDevices
{
    /// <summary>
    /// The USB devices of the plugged phone folders.
    /// </summary>
    public static class PluggedPhones
    {
        /// <summary>
        /// Phone folders plugged besides those of setting UsbPhoneDirs (set by tests).
        /// </summary>
        public static List<string> Dirs = new List<string>();

        private static readonly Dictionary<string, string> mLastStates = new Dictionary<string, string>();

        /// <summary>
        /// Every present device, phone devices before their adb interfaces.
        /// </summary>
        internal static List<Device> Enumerate()
        {
            List<Device> devices = new List<Device>();
            foreach (string dir in Folders())
            {
                try
                {
                    AddDevices(dir, devices);
                }
                catch (IOException)
                {
                    // A folder being written is read again on the next enumeration.
                }
            }
            return devices;
        }

        private static List<string> Folders()
        {
            List<string> folders = new List<string>();
            string setting = ConfigurationManager.AppSettings["UsbPhoneDirs"];
            if (!string.IsNullOrEmpty(setting))
            {
                foreach (string dir in setting.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    folders.Add(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, dir.Trim()));
                }
            }
            folders.AddRange(Dirs.ToArray());
            return folders;
        }

        private static void AddDevices(string dir, List<Device> devices)
        {
            string state = ReadState(dir);
            Dictionary<string, string> usb = ReadKeys(Path.Combine(dir, "usb.txt"));
            if (state == "none" || usb == null || string.IsNullOrEmpty(Value(usb, "hardwareId")))
            {
                return;
            }
            Dictionary<string, string> driver = ReadKeys(Path.Combine(dir, "driver.txt")) ?? new Dictionary<string, string>();
            devices.Add(new Device(dir, "usb", usb["hardwareId"], Value(usb, "compatibleId"), Value(usb, "instanceId"), driver));
            bool isUsbDebug = state == "device" || state == "unauthorized" || state == "offline";
            if (isUsbDebug && !string.IsNullOrEmpty(Value(usb, "adbHardwareId")))
            {
                devices.Add(new Device(dir, "adb", usb["adbHardwareId"], Value(usb, "adbCompatibleId"), Value(usb, "adbInstanceId"), driver));
            }
        }

        /// <summary>
        /// state.txt of the folder; while it is empty (being written) the state read before.
        /// </summary>
        private static string ReadState(string dir)
        {
            string file = Path.Combine(dir, "state.txt");
            string state = File.Exists(file) ? File.ReadAllText(file).Trim() : "none";
            lock (mLastStates)
            {
                if (state == "")
                {
                    return mLastStates.TryGetValue(dir, out state) ? state : "none";
                }
                mLastStates[dir] = state;
                return state;
            }
        }

        private static string Value(Dictionary<string, string> keys, string key)
        {
            string value;
            return keys.TryGetValue(key, out value) ? value : null;
        }

        /// <summary>
        /// The key=value lines of a file, null when it is missing; a line without '=' has the key "".
        /// </summary>
        private static Dictionary<string, string> ReadKeys(string file)
        {
            if (!File.Exists(file))
            {
                return null;
            }
            Dictionary<string, string> keys = new Dictionary<string, string>();
            foreach (string line in File.ReadAllLines(file))
            {
                string text = line.Trim();
                if (text == "" || text.StartsWith("#"))
                {
                    continue;
                }
                int index = text.IndexOf('=');
                keys[index < 0 ? "" : text.Substring(0, index).Trim()] = text.Substring(index + 1).Trim();
            }
            return keys;
        }

        /// <summary>
        /// Sets the driver problem code of a device in its folder's driver.txt (a driver install).
        /// </summary>
        internal static void SetProblem(Device device, int problem)
        {
            string file = Path.Combine(device.Dir, "driver.txt");
            Dictionary<string, string> driver = ReadKeys(file) ?? new Dictionary<string, string>();
            string both;
            if (driver.TryGetValue("", out both))
            {
                driver.Remove("");
                driver["usb"] = driver.ContainsKey("usb") ? driver["usb"] : both;
                driver["adb"] = driver.ContainsKey("adb") ? driver["adb"] : both;
            }
            driver[device.Kind] = problem.ToString();
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> pair in driver)
            {
                lines.Add(pair.Key + "=" + pair.Value);
            }
            File.WriteAllLines(file, lines.ToArray());
        }
    }

    /// <summary>
    /// One present device: the phone device ("usb") or its adb interface ("adb").
    /// </summary>
    internal class Device
    {
        public Device(string dir, string kind, string hardwareIds, string compatibleIds, string instanceId, Dictionary<string, string> driver)
        {
            Dir = dir;
            Kind = kind;
            HardwareIds = Ids(hardwareIds);
            CompatibleIds = Ids(compatibleIds);
            InstanceId = instanceId ?? HardwareIds[0] + "\\" + kind;
            string problem;
            if (driver.TryGetValue(kind, out problem) || driver.TryGetValue("", out problem))
            {
                int.TryParse(problem, out Problem);
            }
        }

        public string Dir;
        public string Kind;
        public string[] HardwareIds;
        public string[] CompatibleIds;
        public string InstanceId;

        /// <summary>
        /// Device manager problem code, 0 when the driver is installed.
        /// </summary>
        public int Problem;

        private static string[] Ids(string value)
        {
            return (value ?? "").Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
