// Stand-in for Apple's device library (iTunesMobileDevice.dll) and an iPhone: the installation_proxy
// service, over apps.txt of the iPhone's folder (IphoneFolder.cs). An app package (.ipa) is a zip
// holding Payload/<name>.app/Info.plist, an XML property list with CFBundleIdentifier,
// CFBundleDisplayName (or CFBundleName) and CFBundleShortVersionString (or CFBundleVersion); its
// static disk usage is the unpacked size of Payload/. The package is first copied by AFC into the
// media folder (PublicStaging/) and taken from there.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace iPhoneDevice
{
    /// <summary>
    /// A connection to the installation_proxy service.
    /// </summary>
    public class InstallationProxy
    {
        private readonly AMService mService;

        public InstallationProxy(AMService service)
        {
            if (service == null || service.Name != AMDevice.INSTALLATION_PROXY_SERVICE)
            {
                throw new ArgumentException("not the installation_proxy service");
            }
            mService = service;
        }

        /// <summary>
        /// Browse: the apps of an ApplicationType ("User", "System" or "Any"), each a dictionary of
        /// CFBundleIdentifier, CFBundleDisplayName, CFBundleShortVersionString, ApplicationType
        /// (strings), StaticDiskUsage and DynamicDiskUsage (long).
        /// </summary>
        public int Browse(string applicationType, out List<Dictionary<string, object>> apps)
        {
            apps = new List<Dictionary<string, object>>();
            int error = mService.Device.Check();
            if (error != AMDError.kAMDSuccess)
            {
                return error;
            }
            foreach (AppLine app in mService.Device.Folder.ReadApps())
            {
                if (applicationType == "Any" || string.Equals(app.Type, applicationType, StringComparison.OrdinalIgnoreCase))
                {
                    apps.Add(new Dictionary<string, object>
                    {
                        { "CFBundleIdentifier", app.Id },
                        { "CFBundleDisplayName", app.Name },
                        { "CFBundleShortVersionString", app.Version },
                        { "ApplicationType", app.Type },
                        { "StaticDiskUsage", app.StaticSize },
                        { "DynamicDiskUsage", app.DynamicSize },
                    });
                }
            }
            return AMDError.kAMDSuccess;
        }

        /// <summary>
        /// Install: installs (or replaces) the app of a package in the media folder, then removes the
        /// package.
        /// </summary>
        public int Install(string packagePath)
        {
            int error = mService.Device.Check();
            if (error != AMDError.kAMDSuccess)
            {
                return error;
            }
            IphoneFolder folder = mService.Device.Folder;
            string local = folder.FsPath(packagePath);
            if (local == null || !File.Exists(local))
            {
                return AMDError.kAMDNotFoundError;
            }
            AppLine app = ReadPackage(local);
            if (app == null)
            {
                return AMDError.kAMDInvalidArgumentError;
            }
            List<AppLine> apps = folder.ReadApps();
            apps.RemoveAll(a => a.Id == app.Id);
            apps.Add(app);
            folder.WriteApps(apps);
            File.Delete(local);
            return AMDError.kAMDSuccess;
        }

        /// <summary>
        /// Uninstall: removes a user app; a system app cannot be removed.
        /// </summary>
        public int Uninstall(string bundleId)
        {
            int error = mService.Device.Check();
            if (error != AMDError.kAMDSuccess)
            {
                return error;
            }
            IphoneFolder folder = mService.Device.Folder;
            List<AppLine> apps = folder.ReadApps();
            AppLine app = apps.Find(a => a.Id == bundleId);
            if (app == null)
            {
                return AMDError.kAMDNotFoundError;
            }
            if (!string.Equals(app.Type, "User", StringComparison.OrdinalIgnoreCase))
            {
                return AMDError.kAMDPermissionError;
            }
            apps.Remove(app);
            folder.WriteApps(apps);
            return AMDError.kAMDSuccess;
        }

        /// <summary>
        /// The app of a package, null when it is not one.
        /// </summary>
        private static AppLine ReadPackage(string file)
        {
            try
            {
                using (ZipArchive zip = ZipFile.OpenRead(file))
                {
                    ZipArchiveEntry plist = zip.Entries.FirstOrDefault(e =>
                    {
                        string[] parts = e.FullName.Split('/');
                        return parts.Length == 3 && parts[0] == "Payload" && parts[1].EndsWith(".app", StringComparison.OrdinalIgnoreCase) && parts[2] == "Info.plist";
                    });
                    if (plist == null)
                    {
                        return null;
                    }
                    Dictionary<string, string> keys = new Dictionary<string, string>();
                    XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
                    using (Stream stream = plist.Open())
                    using (XmlReader reader = XmlReader.Create(stream, settings))
                    {
                        XElement dict = XDocument.Load(reader).Root.Element("dict");
                        XElement key = null;
                        foreach (XElement element in dict.Elements())
                        {
                            if (element.Name == "key")
                            {
                                key = element;
                            }
                            else if (key != null)
                            {
                                keys[key.Value] = element.Value;
                                key = null;
                            }
                        }
                    }
                    string id;
                    if (!keys.TryGetValue("CFBundleIdentifier", out id) || id == "")
                    {
                        return null;
                    }
                    return new AppLine
                    {
                        Id = id,
                        Name = First(keys, "CFBundleDisplayName", "CFBundleName") ?? id,
                        Version = First(keys, "CFBundleShortVersionString", "CFBundleVersion") ?? "",
                        Type = "User",
                        StaticSize = zip.Entries.Where(e => e.FullName.StartsWith("Payload/")).Sum(e => e.Length),
                        DynamicSize = 0,
                    };
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static string First(Dictionary<string, string> keys, params string[] names)
        {
            foreach (string name in names)
            {
                string value;
                if (keys.TryGetValue(name, out value) && value != "")
                {
                    return value;
                }
            }
            return null;
        }
    }
}
