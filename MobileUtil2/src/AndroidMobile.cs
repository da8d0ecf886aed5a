using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Adb;
using MobileBaseLib;
using MobileConnector;
using Newtonsoft.Json;
using TcpTunnelLibrary;
using Tools;

namespace MobileUtil2
{
    /// <summary>
    /// An Android phone. connect() starts its connector (the wizard's AndroidMobileConnector or the
    /// legacy AdbConnector); on ConnectSucceeded it takes the phone's description, its
    /// AndroidFunction and its PhoneInfo, and from then on every operation runs as adb commands
    /// through the AndroidFunction's AdbClient. Before that, or when the phone does not answer,
    /// the operations fail (false, null, or AdbErrno.DEVICE_NOT_FOUND for install).
    /// </summary>
    public class AndroidMobile : Mobile
    {
        /// <summary>
        /// Where FetchImage has the phone write the screenshot before it is pulled.
        /// </summary>
        private const string SCREENSHOT_PATH = AdbClient.TempFolder + "screenshot.png";

        private AndroidFunction mFunction;

        /// <summary>
        /// The last answer of GetInstalledAppPackageNoCache; dropped on install and uninstall.
        /// </summary>
        private string mInstalledAppPackage;

        /// <summary>
        /// Raised when the phone's USB device goes away (wizard flow).
        /// </summary>
        public event EventHandler PhoneUSBDisconnected;

        /// <summary>
        /// Raised after the connection, once PhoneDes holds the storage sizes and the SD card.
        /// </summary>
        public event EventHandler OnFullPhoneDesGot;

        /// <summary>
        /// The TCP tunnel to the phone helper app, over the phone's AdbClient; set when the phone connects.
        /// </summary>
        public TcpTunnel TcpTunnel { get; private set; }

        public AndroidMobile(MobileConnector.MobileConnector connector)
        {
            mConnector = connector;
        }

        protected override string getType()
        {
            return "android";
        }

        public AndroidFunction getFunction()
        {
            return mFunction;
        }

        public override void connect()
        {
            // Subscribed here rather than in the constructor: AndroidMobileSentry hands one shared
            // connector to every phone it announces.
            mConnector.ConnectSucceeded += OnConnectSucceeded;
            mConnector.ConnectFailed += OnConnectFailed;
            AndroidMobileConnector androidConnector = mConnector as AndroidMobileConnector;
            if (androidConnector != null)
            {
                androidConnector.UsbDeviceRemove += OnUsbDeviceRemove;
            }
            mConnector.Start();
            mIsStarted = true;
        }

        public override void disconnect()
        {
            try
            {
                mConnector.ConnectSucceeded -= OnConnectSucceeded;
                mConnector.ConnectFailed -= OnConnectFailed;
                AndroidMobileConnector androidConnector = mConnector as AndroidMobileConnector;
                if (androidConnector != null)
                {
                    androidConnector.UsbDeviceRemove -= OnUsbDeviceRemove;
                }
                mConnector.Stop();
            }
            catch (Exception ex)
            {
                Logger.Logger.GetLogger(this).Error("android disconnect error", ex);
            }
            mIsPhoneConnected = false;
            IsPhoneConnected = false;
        }

        private void OnConnectSucceeded(object sender, ConnectSucceededArgs args)
        {
            mFunction = args.AndroidFunction;
            TcpTunnel = new TcpTunnel(mFunction.AdbClient);
            TcpTunnel.Start(1);
            mInstalledAppPackage = null;
            PhoneDes = args.PhoneDescription;
            IsPhoneConnected = true;
            LoadPhoneDescription(args.PhoneInfo);
            mIsPhoneConnected = true;
            OnPhoneConnected();
            EventHandler handler = OnFullPhoneDesGot;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void OnConnectFailed(object sender, ConnectFailedArgs args)
        {
            Logger.Logger.GetLogger(this).Info("Android connect failed: " + args.Message);
            mIsPhoneConnected = false;
            OnPhoneDisconnected(args);
        }

        private void OnUsbDeviceRemove(object sender, MobileConnectionArgs args)
        {
            mIsPhoneConnected = false;
            IsPhoneConnected = false;
            EventHandler handler = PhoneUSBDisconnected;
            if (handler != null)
            {
                handler(this, args);
            }
            OnPhoneDisconnected(args);
        }

        /// <summary>
        /// pm install of the package (pushed to the phone first): -r when alwaysReinstall, -f for
        /// INTERNAL, -s for SDCARD.
        /// </summary>
        public override object install(string apkPath, ApkInstallLocationMode apkInstallLocation, bool alwaysReinstall)
        {
            if (mFunction == null)
            {
                return AdbErrno.DEVICE_NOT_FOUND;
            }
            string options = alwaysReinstall ? "-r" : "";
            if (apkInstallLocation == ApkInstallLocationMode.INTERNAL)
            {
                options += " -f";
            }
            else if (apkInstallLocation == ApkInstallLocationMode.SDCARD)
            {
                options += " -s";
            }
            object result = mFunction.AdbClient.Install(apkPath, options.Trim());
            mInstalledAppPackage = null;
            Logger.Logger.GetLogger(this).Info("install " + apkPath + ": " + result);
            return result;
        }

        public override bool uninstall(string packageName)
        {
            if (mFunction == null)
            {
                return false;
            }
            mInstalledAppPackage = null;
            return mFunction.AdbClient.Uninstall(packageName) == AdbErrno.OK;
        }

        public override bool isInstallToSdcardPossible()
        {
            return PhoneDes != null && !string.IsNullOrEmpty(PhoneDes.SdCard) && PhoneDes.SdAvailableSize > 0;
        }

        /// <summary>
        /// The installed packages as JSON, [{"PakcageName":"com.example"},...] (the key spelled as
        /// the installers look for it), from the last reading if there is one.
        /// </summary>
        public override string GetInstalledAppPackage()
        {
            return mInstalledAppPackage ?? GetInstalledAppPackageNoCache();
        }

        /// <summary>
        /// Like GetInstalledAppPackage, read from the phone now; null when it does not answer.
        /// </summary>
        public string GetInstalledAppPackageNoCache()
        {
            List<KeyValuePair<string, string>> packages = ListPackages(null);
            if (packages == null)
            {
                return null;
            }
            mInstalledAppPackage = JsonConvert.SerializeObject(packages.Select(p => new { PakcageName = p.Key }));
            return mInstalledAppPackage;
        }

        /// <summary>
        /// The user apps' package names as {"list":[{"packageName":"com.example"},...]}, the shape
        /// IphoneMobile.GetPackagesName gives; "" when the phone does not answer.
        /// </summary>
        public string GetInstalledAppPackageJson()
        {
            List<KeyValuePair<string, string>> packages = ListPackages("-3");
            if (packages == null)
            {
                return "";
            }
            return JsonConvert.SerializeObject(new { list = packages.Select(p => new { packageName = p.Key }) });
        }

        /// <summary>
        /// Lists the apps with pm (user apps -3, system apps -s) and their versions from dumpsys
        /// package. The app label and icon need the phone helper app, so name is the package name
        /// and iconPath is null. False, without calling onDone, when no phone is connected.
        /// </summary>
        public override bool ListApps(string type, Action<bool, object> onDone)
        {
            if (mFunction == null)
            {
                return false;
            }
            Dictionary<string, string> versions = ReadVersionNames();
            List<VelrinixAppInfo> apps = new List<VelrinixAppInfo>();
            bool isRead = (type == SpecialPackageName.SYSTEM_APP || AddApps(apps, "-3", false, versions))
                && (type == SpecialPackageName.USER_APP || AddApps(apps, "-s", true, versions));
            if (isRead)
            {
                onDone(true, apps);
            }
            else
            {
                onDone(false, StringConstants.AppsGetListFailed);
            }
            return true;
        }

        /// <summary>
        /// The running processes from ps as JSON, [{"pid":"902","name":"com.android.phone",
        /// "user":"u0_a12","rss":61244},...] (rss in KB); null when the phone does not answer.
        /// </summary>
        public string GetRunningProcessJson()
        {
            List<PhoneProcess> processes = ReadProcesses();
            return processes == null ? null : JsonConvert.SerializeObject(processes);
        }

        /// <summary>
        /// Stops the app running as the process (am force-stop of its name); true once the process
        /// is gone.
        /// </summary>
        public bool killProcess(string pid)
        {
            List<PhoneProcess> processes = ReadProcesses();
            PhoneProcess process = processes == null ? null : processes.Find(p => p.pid == pid);
            if (process == null)
            {
                return false;
            }
            string output;
            Shell("am force-stop " + process.name, out output);
            processes = ReadProcesses();
            return processes != null && processes.Find(p => p.pid == pid) == null;
        }

        /// <summary>
        /// Moves an app between the SD card and the phone's memory by installing its own package
        /// again with -s or -f.
        /// </summary>
        public bool moveApp(string packageName, bool toSdcard)
        {
            string path = GetApkPath(packageName);
            string output;
            return path != null && Shell("pm install -r " + (toSdcard ? "-s" : "-f") + " \"" + path + "\"", out output)
                && Regex.IsMatch(output, @"^Success\s*$", RegexOptions.Multiline);
        }

        /// <summary>
        /// su -c id answers uid=0.
        /// </summary>
        public bool IsRoot()
        {
            string output;
            return Shell("su -c id", out output) && output.Contains("uid=0");
        }

        /// <summary>
        /// Removes a system app's package from /system as root; true once the file is gone.
        /// </summary>
        public bool UninstallSystemApp(string packageName)
        {
            string path = GetApkPath(packageName);
            if (path == null || !IsRoot())
            {
                return false;
            }
            string output;
            Shell("su -c \"mount -o remount,rw /system && rm " + path + "\"", out output);
            mInstalledAppPackage = null;
            return Shell("ls " + path, out output) && output.Contains("No such file");
        }

        /// <summary>
        /// The FTP server runs in the phone helper app, whose commands are not in the project.
        /// </summary>
        public bool startFtp()
        {
            Logger.Logger.GetLogger(this).Info("startFtp: the FTP server needs the phone helper app");
            return false;
        }

        /// <summary>
        /// Reads the SD card's sizes again (df) into PhoneDes.
        /// </summary>
        public void RefreshSdInfoWithCmd()
        {
            PhoneDescription description = RefreshDescription();
            if (description != null)
            {
                PhoneDes.SdCard = description.SdCard;
                PhoneDes.SdTotalSize = description.SdTotalSize;
                PhoneDes.SdAvailableSize = description.SdAvailableSize;
            }
        }

        /// <summary>
        /// Reads the phone memory's sizes again (df) into PhoneDes.
        /// </summary>
        public void RefreshMemoryInfoWithCmd()
        {
            PhoneDescription description = RefreshDescription();
            if (description != null)
            {
                PhoneDes.InternalTotalSize = description.InternalTotalSize;
                PhoneDes.InternalAvailableSize = description.InternalAvailableSize;
            }
        }

        /// <summary>
        /// Saves a screenshot of the phone (screencap -p) to the local path.
        /// </summary>
        public bool FetchImage(string path)
        {
            string output;
            if (!Shell("screencap -p " + SCREENSHOT_PATH, out output))
            {
                return false;
            }
            AdbErrno errno = mFunction.AdbClient.Pull(SCREENSHOT_PATH, path);
            Shell("rm " + SCREENSHOT_PATH, out output);
            return errno == AdbErrno.OK;
        }

        /// <summary>
        /// Copies a local file to the path on the phone; errorMsg is null on success.
        /// </summary>
        public bool pushMedia(string sourcePath, string targetPath, out string errorMsg)
        {
            AdbErrno errno = mFunction == null ? AdbErrno.DEVICE_NOT_FOUND : mFunction.AdbClient.Push(sourcePath, targetPath);
            errorMsg = errno == AdbErrno.OK ? null : "传输文件到手机失败：" + errno;
            return errno == AdbErrno.OK;
        }

        /// <summary>
        /// Reads the battery (dumpsys battery); null when the phone does not answer.
        /// </summary>
        public BatteryInformation GetBatteryInfo()
        {
            string output;
            if (!Shell("dumpsys battery", out output))
            {
                return null;
            }
            Match level = Regex.Match(output, @"^\s*level:\s*(\d+)", RegexOptions.Multiline);
            return new BatteryInformation
            {
                Level = level.Success ? int.Parse(level.Groups[1].Value) : -1,
                Status = Regex.Match(output, @"^\s*status:\s*(\S+)", RegexOptions.Multiline).Groups[1].Value,
                Health = Regex.Match(output, @"^\s*health:\s*(\S+)", RegexOptions.Multiline).Groups[1].Value,
            };
        }

        private PhoneDescription RefreshDescription()
        {
            if (mFunction == null || PhoneDes == null)
            {
                return null;
            }
            return mFunction.RefreshPhoneDescription(PhoneDes.MobileInstId);
        }

        /// <summary>
        /// Runs the command on the phone; false when no phone is connected or it does not answer.
        /// </summary>
        private bool Shell(string command, out string output)
        {
            output = null;
            if (mFunction == null)
            {
                Logger.Logger.GetLogger(this).Info("No phone connected for: " + command);
                return false;
            }
            AdbErrno errno = mFunction.AdbClient.ExecuteShell(command, out output);
            if (errno != AdbErrno.OK)
            {
                Logger.Logger.GetLogger(this).Info(command + ": " + errno);
                return false;
            }
            return true;
        }

        /// <summary>
        /// pm list packages -f [option]: package name and package file, in the phone's order; null
        /// when the phone does not answer.
        /// </summary>
        private List<KeyValuePair<string, string>> ListPackages(string option)
        {
            string output;
            if (!Shell("pm list packages -f" + (option == null ? "" : " " + option), out output))
            {
                return null;
            }
            List<KeyValuePair<string, string>> packages = new List<KeyValuePair<string, string>>();
            foreach (Match match in Regex.Matches(output, @"^package:(.+)=(\S+?)\r?$", RegexOptions.Multiline))
            {
                packages.Add(new KeyValuePair<string, string>(match.Groups[2].Value, match.Groups[1].Value));
            }
            return packages;
        }

        private bool AddApps(List<VelrinixAppInfo> apps, string option, bool isSysApp, Dictionary<string, string> versions)
        {
            List<KeyValuePair<string, string>> packages = ListPackages(option);
            if (packages == null)
            {
                return false;
            }
            foreach (KeyValuePair<string, string> package in packages)
            {
                string version;
                versions.TryGetValue(package.Key, out version);
                apps.Add(new VelrinixAppInfo { name = package.Key, packageName = package.Key, versionName = version, isSysApp = isSysApp });
            }
            return true;
        }

        /// <summary>
        /// versionName of each package in dumpsys package packages (lines "Package [name] (...):",
        /// then "versionName=..."); empty when the phone gives none.
        /// </summary>
        private Dictionary<string, string> ReadVersionNames()
        {
            Dictionary<string, string> versions = new Dictionary<string, string>();
            string output;
            if (!Shell("dumpsys package packages", out output))
            {
                return versions;
            }
            string package = null;
            foreach (string line in output.Split('\n'))
            {
                Match name = Regex.Match(line, @"^\s*Package \[([^\]]+)\]");
                Match version = Regex.Match(line, @"^\s*versionName=(\S*)");
                if (name.Success)
                {
                    package = name.Groups[1].Value;
                }
                else if (version.Success && package != null && !versions.ContainsKey(package))
                {
                    versions[package] = version.Groups[1].Value;
                }
            }
            return versions;
        }

        /// <summary>
        /// pm path: the package file on the phone, or null.
        /// </summary>
        private string GetApkPath(string packageName)
        {
            string output;
            if (!Shell("pm path " + packageName, out output) || !output.StartsWith("package:"))
            {
                return null;
            }
            return output.Substring("package:".Length).Trim();
        }

        /// <summary>
        /// The processes ps lists: the USER, PID and RSS columns by the header, NAME the last column
        /// (rows may have a state column the header lacks).
        /// </summary>
        private List<PhoneProcess> ReadProcesses()
        {
            string output;
            if (!Shell("ps", out output))
            {
                return null;
            }
            string[] lines = output.Replace("\r", "").Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            List<PhoneProcess> processes = new List<PhoneProcess>();
            if (lines.Length == 0)
            {
                return processes;
            }
            List<string> header = lines[0].Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            int user = header.IndexOf("USER");
            int pid = header.IndexOf("PID");
            int rss = header.IndexOf("RSS");
            for (int i = 1; i < lines.Length; i++)
            {
                string[] columns = lines[i].Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (pid < 0 || columns.Length < header.Count)
                {
                    continue;
                }
                long size;
                long.TryParse(rss < 0 ? "" : columns[rss], out size);
                processes.Add(new PhoneProcess { pid = columns[pid], name = columns[columns.Length - 1], user = user < 0 ? null : columns[user], rss = size });
            }
            return processes;
        }

        /// <summary>
        /// One process as RunningProcessJsonStr gives it.
        /// </summary>
        private class PhoneProcess
        {
            public string pid;
            public string name;
            public string user;
            public long rss;
        }
    }
}
