// Stand-in for an iPhone (behind Apple's device library, stubs/iPhoneDevice): its state lives in a
// folder a test or a person can edit while the program runs:
//   device.txt  lockdown values, key=value lines ('#' starts a comment), of every domain by key
//               (DeviceName, DeviceClass, ProductType, ProductVersion, SerialNumber, UniqueDeviceID,
//               ModelNumber, RegionInfo, DeviceColor, ActivationState,
//               InternationalMobileEquipmentIdentity, InternationalMobileSubscriberIdentity,
//               TotalDiskCapacity, TotalDataCapacity, TotalDataAvailable, TotalSystemCapacity,
//               TotalSystemAvailable, BatteryCurrentCapacity, BatteryIsCharging, FullyCharged, ...),
//               and present=true|false, trusted=true|false, jailbroken=true|false;
//   apps.txt    installed apps, one a line: bundle id|display name|version|System or User|
//               static disk usage|dynamic disk usage;
//   fs/         the phone's media folder as AFC shows it (app packages are staged in PublicStaging);
//   icons/      optional: <bundle id>.png, an app's home screen icon (else a plain one).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace iPhoneDevice
{
    /// <summary>
    /// One installed app as apps.txt lists it.
    /// </summary>
    internal class AppLine
    {
        public string Id;
        public string Name;
        public string Version;
        public string Type;
        public long StaticSize;
        public long DynamicSize;

        public static AppLine Parse(string line)
        {
            string[] parts = line.Split('|');
            if (parts.Length < 4)
            {
                return null;
            }
            AppLine app = new AppLine { Id = parts[0].Trim(), Name = parts[1].Trim(), Version = parts[2].Trim(), Type = parts[3].Trim() };
            if (parts.Length > 4)
            {
                long.TryParse(parts[4].Trim(), out app.StaticSize);
            }
            if (parts.Length > 5)
            {
                long.TryParse(parts[5].Trim(), out app.DynamicSize);
            }
            return app;
        }

        public override string ToString()
        {
            return string.Join("|", new string[] { Id, Name, Version, Type, StaticSize.ToString(), DynamicSize.ToString() });
        }
    }

    /// <summary>
    /// The files of the iPhone's folder.
    /// </summary>
    internal class IphoneFolder
    {
        /// <summary>
        /// A 1x1 PNG, the icon of an app without one in icons/.
        /// </summary>
        private static readonly byte[] PLAIN_ICON = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");

        private static readonly object sAppsLock = new object();

        public IphoneFolder(string dir)
        {
            Dir = dir;
        }

        public string Dir { get; private set; }

        public bool IsPresent()
        {
            return Directory.Exists(Dir) && Value("present") == "true";
        }

        public bool IsTrusted()
        {
            return Value("trusted") == "true";
        }

        public bool IsJailbroken()
        {
            return Value("jailbroken") == "true";
        }

        /// <summary>
        /// A value of device.txt, null when it has none.
        /// </summary>
        public string Value(string key)
        {
            string value;
            return ReadValues().TryGetValue(key, out value) ? value : null;
        }

        /// <summary>
        /// The local path of a path of the phone's media folder, null when it leads outside it.
        /// </summary>
        public string FsPath(string devicePath)
        {
            string root = Path.GetFullPath(Path.Combine(Dir, "fs"));
            string relative = (devicePath ?? "").TrimStart('/');
            string path = Path.GetFullPath(Path.Combine(root, relative.Replace('/', Path.DirectorySeparatorChar)));
            return path == root || path.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.Ordinal) ? path : null;
        }

        public List<AppLine> ReadApps()
        {
            List<AppLine> apps = new List<AppLine>();
            lock (sAppsLock)
            {
                foreach (string line in ReadLines(Path.Combine(Dir, "apps.txt")))
                {
                    AppLine app = AppLine.Parse(line);
                    if (app != null)
                    {
                        apps.Add(app);
                    }
                }
            }
            return apps;
        }

        /// <summary>
        /// Writes the app list back, keeping the comment lines of apps.txt.
        /// </summary>
        public void WriteApps(List<AppLine> apps)
        {
            lock (sAppsLock)
            {
                string file = Path.Combine(Dir, "apps.txt");
                List<string> lines = new List<string>();
                if (File.Exists(file))
                {
                    lines.AddRange(Array.FindAll(File.ReadAllLines(file), l => l.TrimStart().StartsWith("#")));
                }
                lines.AddRange(apps.ConvertAll(a => a.ToString()));
                File.WriteAllLines(file, lines.ToArray());
            }
        }

        public byte[] IconPng(string bundleId)
        {
            string file = Path.Combine(Path.Combine(Dir, "icons"), bundleId + ".png");
            return File.Exists(file) ? File.ReadAllBytes(file) : PLAIN_ICON;
        }

        private Dictionary<string, string> ReadValues()
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (string line in ReadLines(Path.Combine(Dir, "device.txt")))
            {
                int index = line.IndexOf('=');
                if (index > 0)
                {
                    values[line.Substring(0, index).Trim()] = line.Substring(index + 1).Trim();
                }
            }
            return values;
        }

        /// <summary>
        /// The lines of a file without comments and blank lines; a file being written (in use or
        /// still empty) is read again a moment later.
        /// </summary>
        private static List<string> ReadLines(string file)
        {
            List<string> lines = new List<string>();
            for (int i = 0; i < 20; i++)
            {
                try
                {
                    if (!File.Exists(file))
                    {
                        return lines;
                    }
                    string[] all = File.ReadAllLines(file);
                    if (all.Length > 0)
                    {
                        foreach (string line in all)
                        {
                            string text = line.Trim();
                            if (text != "" && !text.StartsWith("#"))
                            {
                                lines.Add(text);
                            }
                        }
                        return lines;
                    }
                }
                catch (IOException)
                {
                }
                Thread.Sleep(10);
            }
            return lines;
        }
    }
}
