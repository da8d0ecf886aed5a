/*
 * Prepares the Apple device runtime on Windows and reports iOS device connections. Construction
 * runs Load, which finds the CoreFoundation and iTunesMobileDevice folders through the registry,
 * with Common Files fallbacks. Load then preloads their DLLs, stages SQLite3.dll and zlib1.dll,
 * prepends those folders and the iTunes folder to PATH, starts the Apple Mobile Device service and
 * sets m_evnInited from whether iTunes.exe is found. OpenService relies on that result, since it
 * subscribes native callbacks only when m_evnInited is true; NotifyCallback then keeps m_list of
 * serials in step with NewsIphoen and RemoveIphoen. The iTunes folder, iTunes version and OS
 * bitness are cached in static fields shared by all instances.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Linq;
using System.Collections.Generic;
using System.ServiceProcess;
using System.Security.Principal;
using System.Runtime.ConstrainedExecution;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Win32.SafeHandles;
using System.ComponentModel;
using System.Security;
using Microsoft.Win32;
using Nt.Tool;
using System.Management;


namespace iPhoneMedia
{
    public class MobleService
    {
        /// <summary>
        /// Serial numbers of devices reported connected: appended on Connected and removed, first
        /// match only, on Disconnected. A device reported twice without a disconnect appears twice.
        /// </summary>
        public List<string> m_list;

        private static MobleService _IphoneService;
        /// <summary>
        /// Read from the Apple Application Support InstallDir registry value, defaulting to the
        /// current directory when that value is absent.
        /// </summary>
        public string AppleApplicationSupportDir;
        /// <summary>
        /// Holds the raw Apple Mobile Device Support InstallDir registry value before
        /// GetDllRealPath resolves it, so it may be empty or differ from the folder actually
        /// loaded.
        /// </summary>
        public static string iTunesMobileDeviceFile;
        /// <summary>
        /// True only when the last Load finished without an exception and found iTunes.exe;
        /// AMDeviceNotificationSubscribe does nothing while it is false.
        /// </summary>
        public bool m_evnInited;
        private static string itunesFolder;
        /// <summary>
        /// Cached WMI AddressWidth as text, such as "64" or "32"; it stays empty until a query
        /// succeeds.
        /// </summary>
        private static string os64Bit;
        private static Version itunesVersion;
        private static string iTunesInstallPath;

        private PhoneApi.NotificationMessage? message;
        /// <summary>
        /// Invoked from NotifyCallback after the serial is added to m_list; if unassigned, the
        /// invocation throws and the catch there swallows it after m_list has already changed.
        /// </summary>
        public delegateNewsIphoen NewsIphoen;
        public Action<IntPtr> RemoveIphoen;
        private static PhoneApi.DeviceNotificationCallback dnc;
        private PhoneApi.DeviceRestoreNotificationCallback  m_dfuConnectedCB;
        private PhoneApi.DeviceRestoreNotificationCallback m_recoveryConnectedCB;
        private PhoneApi.DeviceRestoreNotificationCallback m_recoveryDisconnectedCB;
        private PhoneApi.DeviceRestoreNotificationCallback m_dfuDisconnectedCB;
        
        /// <summary>
        /// Every construction runs the full Load setup, including the PATH edits and the service
        /// start.
        /// </summary>
        public  MobleService()
        {
            Load();
        }
        [DllImport("Kernel32.dll", CharSet = CharSet.Ansi)]
        private static extern uint GetLastError();

        [DllImport("Advapi32.dll", CharSet= CharSet.Unicode)]
        private static extern int ChangeServiceConfigW(SafeHandle hService, uint dwServiceType, uint dwStartType, uint dwErrorControl, IntPtr lpBinaryPathName, IntPtr lpLoadOrderGroup, IntPtr lpdwTagId, IntPtr lpDependencies, IntPtr lpServiceStartName, IntPtr lpPassword, IntPtr lpDisplayName);

        [DllImport("Advapi32.dll", CharSet = CharSet.Unicode)]
        private static extern int QueryServiceConfigW(SafeHandle hService, IntPtr lpServiceConfig, int cbBufSize, ref int pcbBytesNeeded);
        [DllImport("iTunesMobileDevice.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int AMRestoreRegisterForDeviceNotifications(PhoneApi.DeviceRestoreNotificationCallback dfu_connect, PhoneApi.DeviceRestoreNotificationCallback recovery_connect, PhoneApi.DeviceRestoreNotificationCallback dfu_disconnect, PhoneApi.DeviceRestoreNotificationCallback recovery_disconnect, uint unknown0, IntPtr user_info);

        /// <summary>
        /// Creates one shared instance on the first call; later calls return it without running
        /// Load again.
        /// </summary>
        public static MobleService Instance()
        {
            if (_IphoneService == null)
            {
                _IphoneService = new MobleService();
            }
            return _IphoneService;
        }
        /// <summary>
        /// 加载过的dll
        /// </summary>
        Dictionary<string, IntPtr> m_dllLoaded = new Dictionary<string, IntPtr>();
        /// <summary>
        /// 初始化环境
        /// </summary>
        public void Load()
        {
            try
            {
                // Registry.GetValue returns null when the key itself is missing, so ToString then
                // throws and the catch sets m_evnInited false.
                AppleApplicationSupportDir = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Apple Inc.\Apple Application Support", "InstallDir", Environment.CurrentDirectory).ToString();

                if (this.m_list == null)
                {
                    this.m_list = new List<string>();
                }
                //1.加载 CoreFoundation.dll
                var cfDllPath = GetRegisterPath(@"SOFTWARE\Apple Inc.\Apple Application Support");
                // Resolves to the folder holding CoreFoundation.dll, falling back to the Common
                // Files locations; an empty result means nothing was found.
                cfDllPath = GetDllRealPath(cfDllPath, "CoreFoundation.dll", true);
                if (string.IsNullOrEmpty(cfDllPath))
                {
                    m_evnInited = false;
                }

                //2.加载iTunninggMobileDevice.dll
                var amdDllPath = GetRegisterPath(@"Software\Apple Inc.\Apple Mobile Device Support");
                iTunesMobileDeviceFile = amdDllPath;
                amdDllPath = GetDllRealPath(amdDllPath, "iTunesMobileDevice.dll", true);
                if (string.IsNullOrEmpty(amdDllPath))
                {
                    m_evnInited = false;
                }

                // If amdDllPath is empty, Directory.GetFiles below throws and the catch leaves
                // m_evnInited false.
                var systemPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.System);
                //load amdevice dll
                foreach (var dllPath in System.IO.Directory.GetFiles(amdDllPath, "*.dll"))
                {
                    // Only DLLs whose file name also exists in the system directory are loaded,
                    // and m_dllLoaded, keyed by the lowercase name, makes each name load at most
                    // once across both folders.
                    var filename = System.IO.Path.GetFileName(dllPath).ToLower();
                    if (!m_dllLoaded.ContainsKey(filename))
                    {
                        if (File.Exists(System.IO.Path.Combine(systemPath, filename)))
                        {
                            var hModule = API.LoadLibrary(dllPath);
                            m_dllLoaded.Add(filename, hModule);
                        }
                    }
                }
                // The CoreFoundation folder is scanned only when it differs, case-insensitively,
                // from the mobile device folder; names already loaded from the first folder are
                // skipped.
                if (string.Compare(cfDllPath, amdDllPath, true) != 0)
                {
                    //Load cfdll
                    foreach (var dllPath in System.IO.Directory.GetFiles(cfDllPath, "*.dll"))
                    {
                        var filename = System.IO.Path.GetFileName(dllPath).ToLower();
                        if (!m_dllLoaded.ContainsKey(filename))
                        {
                            if (File.Exists(System.IO.Path.Combine(systemPath, filename)))
                            {
                                var hModule = API.LoadLibrary(dllPath);
                                m_dllLoaded.Add(filename, hModule);
                            }
                        }
                    }
                }
                // Copies the SQLite and zlib DLLs from the CoreFoundation folder into the
                // application base directory, unless the base-directory copy is already loaded.
                LoadSQLiteAssembly(cfDllPath, "SQLite3.dll");
                LoadSQLiteAssembly(cfDllPath, "zlib1.dll");       
                // A folder is prepended only when PATH doesn't already contain it followed by ';',
                // so the order ends up iTunes folder, device folder, CoreFoundation folder, old
                // PATH: for old PATH X the result is itunes;amd;cf;X. The iTunes folder is added
                // unconditionally, so each Load adds it again.
                var path = Environment.GetEnvironmentVariable("Path");
                if (!path.Contains(cfDllPath + ";"))
                {
                    path = string.Format("{0};{1}", cfDllPath, path);
                }
                if (!path.Contains(amdDllPath + ";"))
                {
                    path = string.Format("{0};{1}", amdDllPath,path);
                }
                path = string.Format("{0};{1}", iTunesFolder, path);
                // Changes only this process's environment block.
                Environment.SetEnvironmentVariable("Path", path);

                // A service that can't be started sets false here, but the iTunes check just below
                // still decides the final value.
                if (!StartAppleService("Apple Mobile Device"))
                {
                    m_evnInited = false;
                }
                // 判断环境是否正常 检测itunes 是否已经安装
                if (iTunesVersion != null)
                {
                    m_evnInited = true;
                }
                else
                {
                    m_evnInited = false;
                }
            }
            catch
            {
                // Any exception, such as an empty DLL folder, a missing registry key, a null PATH
                // or a service start timeout, ends here with m_evnInited false.
                m_evnInited = false;
            }
        }
        public static string iTunesDllPath
        {
            get
            {
                // Reading this can trigger the full registry and shortcut search through
                // iTunesFolder.
                return Path.Combine(iTunesFolder, "iTunes.dll");
            }
        }
        public static string iTunesFolder
        {
            get
            {
                // An empty result isn't cached, so each read repeats GetiTunesInstallPath until a
                // non-empty path comes back.
                if (string.IsNullOrEmpty(itunesFolder))
                {
                    itunesFolder = GetiTunesInstallPath();
                }
                return itunesFolder;
            }
            set
            {
                itunesFolder = value;
            }
        }
        /// <summary>
        /// Queries WMI on the local machine for processor AddressWidth and caches it; with several
        /// processors the last one's value wins. Any WMI error returns false and caches nothing, so
        /// the next call queries again.
        /// </summary>
        public static bool IsOS_Of_64Bit()
        {
            try
            {
                if (string.IsNullOrEmpty(os64Bit))
                {
                    ConnectionOptions op = new ConnectionOptions();
                    ManagementScope scope = new ManagementScope("\\\\localhost", op);
                    ObjectQuery objQuery = new ObjectQuery("select AddressWidth from Win32_Processor");
                    var searcher = new ManagementObjectSearcher(scope, objQuery);

                    foreach (ManagementObject obj in searcher.Get())
                    {
                        os64Bit = obj["AddressWidth"].ToString();
                    }
                }
                return (os64Bit == "64");
            }
            catch
            {
                return false;
            }
        }
        public static Version iTunesVersion
        {
            get
            {
                if (itunesVersion == null)
                {
                    var exe = Path.Combine(iTunesFolder, "iTunes.exe");
                    // A missing iTunes.exe returns null without caching, so a later install is
                    // picked up on the next read; once found, the version stays fixed for the
                    // process.
                    if (!File.Exists(exe))
                    {
                        return null;
                    }
                    itunesVersion = new Version(FileVersionInfo.GetVersionInfo(exe).FileVersion);
                }
                return itunesVersion;
            }
        }
        /// <summary>
        /// Finds the iTunes folder in stages: the cached iTunesInstallPath, then the registry, then
        /// the Start-menu shortcut, then a Program Files guess. The registry stage reads the
        /// RegisteredApps path on 64-bit systems and the Uninstall entries otherwise. Exceptions
        /// are swallowed, and whatever path was found so far, possibly empty, is returned.
        /// </summary>
        public static string GetiTunesInstallPath()
        {
            if (Directory.Exists(iTunesInstallPath))
            {
                return iTunesInstallPath;
            }
            var strPath = string.Empty;
            try
            {

                RegistryKey softkey;
                if (IsOS_Of_64Bit())
                {
                    softkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\Apple Computer, Inc.\iPod\RegisteredApps\4");
                    if (softkey != null)
                    {
                        object value = softkey.GetValue("path");
                        if (value != null)
                        {
                            var freg = value.ToString();
                            // The registered value is a full path to iTunes.exe, so its directory
                            // is taken.
                            if (freg.Contains("iTunes.exe") && File.Exists(freg))
                            {
                                strPath = Path.GetDirectoryName(freg);
                            }
                        }
                    }
                }
                else
                {
                    var   regApts = @"SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall";    
                    using (RegistryKey regApt = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(regApts))
                    {
                        if (regApt != null)
                        {
                            // There is no break, so when several Uninstall entries have a
                            // DisplayName starting with "iTunes", the last one enumerated with an
                            // InstallLocation wins.
                            foreach (string strUninstallKeyName in regApt.GetSubKeyNames())
                            {
                                using (RegistryKey regAppItem = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(regApts.TrimEnd('\\') + "\\" + strUninstallKeyName))
                                {
                                    if (regAppItem != null && regAppItem.GetValue("DisplayName") != null)
                                    {
                                        if (regAppItem.GetValue("DisplayName").ToString().Trim().StartsWith("iTunes", System.StringComparison.OrdinalIgnoreCase))
                                        {
                                            object oAppPath = regAppItem.GetValue("InstallLocation");
                                            if (oAppPath != null) { strPath = oAppPath.ToString(); 
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                    
                var exe = Path.Combine(strPath, "iTunes.exe");
                // Falls back when neither registry search produced a folder containing iTunes.exe.
                if (strPath.Length == 0 || !File.Exists(exe))
                {
                    LinkInfo linkInfo = SystemFolder.GetShortcutLink(CSIDL_Folder.CSIDL_COMMON_PROGRAMS, @"iTunes\iTunes.lnk");
                    if (linkInfo != null && File.Exists(linkInfo.TargetPath))
                    {
                        strPath = Path.GetDirectoryName(linkInfo.TargetPath);
                    }
                    else
                    {
                        strPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                        if (IsOS_Of_64Bit())
                        {
                            // On 64-bit systems the ProgramFiles path is rewritten to the x86
                            // folder: C:\Program Files\iTunes becomes C:\Program Files
                            // (x86)\iTunes. No existence check follows.
                            strPath = Path.Combine(strPath, "iTunes").Replace(@"Program Files", @"Program Files (x86)"); ;
                        }
                        else
                        {
                            strPath = Path.Combine(strPath, "iTunes");
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return strPath;
        }
        /// <summary>
        /// 设置Apple Mobile Device 启动
        /// </summary>
        bool  StartAppleService(string name)
        {
            // Matches the service by exact, case-sensitive ServiceName; an unknown service returns
            // false.
            ServiceController service_ctl = null;
            foreach (ServiceController sc in ServiceController.GetServices())
            {
                if (sc.ServiceName == name)
                {
                    service_ctl = sc;
                    break;
                }
            }
            if (service_ctl == null) return false;

            switch (service_ctl.Status)
            {
                // A pending start or continue waits up to 15 seconds and returns true once Running
                // is reached; a timeout throws out of this method, since this branch has no try.
                case ServiceControllerStatus.StartPending:
                case ServiceControllerStatus.ContinuePending:
                    service_ctl.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 15));
                    return true;
                case ServiceControllerStatus.Running:
                    return true;
                default:

                    try
                    {
                        QUERY_SERVICE_CONFIG config = this.GetServiceConfig(service_ctl);
                        // Start type 4 is SERVICE_DISABLED, and the call sets it to 2,
                        // SERVICE_AUTO_START. uint.MaxValue (SERVICE_NO_CHANGE) keeps the service
                        // type, the existing error control is passed back, and null pointers leave
                        // the other fields as they are. A zero return means the change failed.
                        if ((config != null) && (config.dwStartType == 4))
                        {
                            if (ChangeServiceConfigW(service_ctl.ServiceHandle, uint.MaxValue, 2, config.dwErrorControl, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero) == 0)
                            {
                                GetLastError();
                                return false;
                            }
                        }
                        //先启动服务
                        service_ctl.Start(); 
                        
                        // A start failure or a wait past 15 seconds throws, and the catch below
                        // turns that into false.
                        service_ctl.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 15));
                        if (service_ctl.Status != ServiceControllerStatus.Running)
                        {
                            return false;
                        }
                        
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                    return true;

            }


        }
        /// <summary>
        /// Uses the two-call pattern: the first QueryServiceConfigW, with no buffer, only reports
        /// the needed size in cbBufSize, and then a buffer of that size is allocated and filled.
        /// Returns null when either step fails.
        /// </summary>
        private QUERY_SERVICE_CONFIG GetServiceConfig(ServiceController sc)
        {
            QUERY_SERVICE_CONFIG lpServiceConfig = null;
            IntPtr zero = IntPtr.Zero;
            int cbBufSize = 0;
            QueryServiceConfigW(sc.ServiceHandle, zero, 0, ref cbBufSize);
            if (cbBufSize > 0)
            {
                zero = Marshal.AllocHGlobal(cbBufSize);
            }
            if ((zero != IntPtr.Zero) && (QueryServiceConfigW(sc.ServiceHandle, zero, cbBufSize, ref cbBufSize) != 0))
            {
                lpServiceConfig = new QUERY_SERVICE_CONFIG();
                // The string pointers in the copied structure point into the buffer freed on the
                // next line, so only the numeric fields stay valid afterwards; StartAppleService
                // reads just dwStartType and dwErrorControl.
                Marshal.PtrToStructure(zero, lpServiceConfig);
                Marshal.FreeHGlobal(zero);
            }
            return lpServiceConfig;
        }

        
        
        /// <summary>
        /// Managed mirror of the Win32 QUERY_SERVICE_CONFIG layout, filled by
        /// Marshal.PtrToStructure from the QueryServiceConfigW buffer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 36)]
        private class QUERY_SERVICE_CONFIG
        {
            public uint dwServiceType;
            public uint dwStartType;
            public uint dwErrorControl;
            public IntPtr lpBinaryPathName;
            public IntPtr lpLoadOrderGroup;
            public uint dwTagId;
            public IntPtr lpDependencies;
            public IntPtr lpServiceStartName;
            public IntPtr lpDisplayName;
        }
        /// <summary>
        /// 获取加载iTunesMobileDevice的文件夹
        /// </summary>
        private string GetDllRealPath(string path, string dllname, bool enableLog)
        {
            // Returns the folder containing dllname. It checks the given path first, then
            // Apple\Apple Application Support and then Apple\Mobile Device Support under Common
            // Files, trying the x86 Common Files before the native one for each. Returns empty
            // when nothing matches.
            var dllPath = string.Empty;
            if (!string.IsNullOrEmpty(path) && Directory.Exists(path))
            {
                // Trailing slashes are trimmed and only the top directory is searched.
                var findfiles = Directory.GetFiles(path.TrimEnd("/\\".ToCharArray()), dllname, SearchOption.TopDirectoryOnly);
                if (findfiles.Length > 0)
                {
                    dllPath = Path.GetDirectoryName(findfiles[0]);
                }
            }
            if (string.IsNullOrEmpty(dllPath) || !Directory.Exists(dllPath))
            {
                var commonPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles);
                // For example, C:\Program Files\Common Files becomes C:\Program Files (x86)\Common
                // Files; when that text isn't present, the two paths stay equal.
                var commonPath_x86 = commonPath.Replace("Program Files\\Common Files", "Program Files (x86)\\Common Files");
                var findpaths = new string[] { @"Apple\Apple Application Support", @"Apple\Mobile Device Support" };
                foreach (var s in findpaths)
                {
                    string[] dlls = null;
                    var partpath = Path.Combine(commonPath_x86, s);
                    if (Directory.Exists(partpath))
                    {
                        dlls = Directory.GetFiles(partpath, dllname, SearchOption.TopDirectoryOnly);
                    }
                    if (dlls == null || dlls.Length <= 0)
                    {
                        partpath = partpath.Replace(commonPath_x86, commonPath);
                        if (Directory.Exists(partpath))
                        {
                            dlls = Directory.GetFiles(partpath, dllname, SearchOption.TopDirectoryOnly);
                        }
                    }
                    if (dlls != null && dlls.Length > 0)
                    {
                        dllPath = Path.GetDirectoryName(dlls[0]);
                        break;
                    }
                    
                }
            }
            return dllPath;
        }
        /// <summary>
        /// 从注册表获取修改加载路径
        /// </summary>
        private string GetRegisterPath(string regPath)
        {
            // Reads the InstallDir value under HKLM\regPath, returning empty when the key or the
            // value is missing.
            var registerPath = string.Empty;
            using (RegistryKey regkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(regPath))
            {
                if (regkey != null && regkey.GetValue("InstallDir") != null)
                {
                    registerPath = regkey.GetValue("InstallDir").ToString();
                }
            }
            return registerPath;
        }

        /// <summary>
        /// Makes file available in the application base directory: it returns early if that copy is
        /// already loaded as a module in this process, otherwise it overwrites it from dir. If
        /// copying fails, it overwrites the system-directory copy instead, but only when one
        /// already exists there, and deletes the base-directory copy. Every exception is swallowed.
        /// </summary>
        private void LoadSQLiteAssembly(string dir,string  file)
        {
            try
            {
                var resourceSQLitePath = string.Empty;
                try
                {
                    var currentPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file);
                    foreach (ProcessModule processModule in Process.GetCurrentProcess().Modules)
                    {
                        // A DLL mapped into the process can't be overwritten, so a loaded copy
                        // ends the method.
                        if (processModule.FileName == currentPath)
                        {
                            return;
                        }
                    }

                    //存在直接覆盖同名文件
                    resourceSQLitePath = Path.Combine(dir, file);
                    if (File.Exists(resourceSQLitePath))
                    {
                        File.Copy(resourceSQLitePath, currentPath, true);
                    }
                }
                catch (Exception)
                {
                    var destPath = Path.Combine(Environment.SystemDirectory, file);
                    if (File.Exists(destPath) && File.Exists(resourceSQLitePath))
                    {
                        File.Copy(resourceSQLitePath, destPath, true);
                    }
                    var targetPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file);
                    if (File.Exists(targetPath))
                    {
                        File.Delete(targetPath);
                    }
                }
            }
            catch (Exception)
            { 
            
            }
        
        }

        public PhoneApi.NotificationMessage? Message
        {
            get
            {
                return this.message;
            }
            set
            {
                this.message = value;
            }
        }

        public static string iTunesVersionString
        {
            get
            {
                return iTunesVersion.ToString(4);
            }
        }
        /// <summary>
        /// 启动
        /// </summary>
        public void OpenService()
        {
            // Delegates are created once and kept in fields, so repeated OpenService calls reuse
            // them and native code never holds a delegate the garbage collector has reclaimed.
            if (dnc == null)
            {
                dnc = new PhoneApi.DeviceNotificationCallback(NotifyCallback);
            }
            // The structure filled by the subscription is local and is dropped when OpenService
            // returns.
            PhoneApi.AMDeviceNotification notification = new PhoneApi.AMDeviceNotification();
            m_recoveryConnectedCB = m_recoveryConnectedCB ?? new PhoneApi.DeviceRestoreNotificationCallback(OnrecoveryConnected);
            m_recoveryDisconnectedCB = m_recoveryDisconnectedCB ?? new PhoneApi.DeviceRestoreNotificationCallback(OnrecoveryDisconnected);
            // The recovery callbacks are registered too, but only when m_evnInited is true and the
            // device subscription succeeds.
            AMDeviceNotificationSubscribe(dnc, 0, 1, 0, ref notification);
        }

        /// <summary>
        /// Recovery arrivals are turned into a Connected notification, so they get the same
        /// handling as normal connections.
        /// </summary>
        void OnrecoveryConnected(IntPtr dev_ptr)
        {
            PhoneApi.AMDeviceNotificationCallbackInfo callback = new PhoneApi.AMDeviceNotificationCallbackInfo();
            callback.dev = dev_ptr;
            callback.msg = PhoneApi.NotificationMessage.Connected;
            NotifyCallback(ref callback);
        }


        void OnrecoveryDisconnected(IntPtr dev_ptr)
        {
            PhoneApi.AMDeviceNotificationCallbackInfo callback = new PhoneApi.AMDeviceNotificationCallbackInfo();
            callback.dev = dev_ptr;
            callback.msg = PhoneApi.NotificationMessage.Disconnected;
            NotifyCallback(ref callback);
        }
        /// <summary>
        /// Devices whose interface type is DirectConnect are ignored on both connect and
        /// disconnect; for other devices, m_list is updated and then NewsIphoen or RemoveIphoen is
        /// invoked. Any SystemException, including one from a missing or failing handler, is
        /// swallowed so nothing propagates back into native code.
        /// </summary>
        private void NotifyCallback(ref PhoneApi.AMDeviceNotificationCallbackInfo callback)
        {
            try
            {
                if (callback.msg == PhoneApi.NotificationMessage.Connected)
                {
                    var xaDevice = (PhoneApi.AMDevice)Marshal.PtrToStructure(callback.dev, typeof(PhoneApi.AMDevice));
                     var strSN = GetSerialNumber(callback.dev);
                     if (PhoneApi.AMDeviceGetInterfaceType(callback.dev) != (int)PhoneApi.InterfaceType.DirectConnect)
                     {
                         this.m_list.Add(strSN);
                         this.NewsIphoen.Invoke(callback.dev, strSN);
                     }
                }
                else if (callback.msg == PhoneApi.NotificationMessage.Disconnected)
                {
                     if (PhoneApi.AMDeviceGetInterfaceType(callback.dev) != (int)PhoneApi.InterfaceType.DirectConnect)
                     {
                         var strSN = GetSerialNumber(callback.dev);
                         // List.Remove drops only the first matching serial.
                         this.m_list.Remove(strSN);
                         this.RemoveIphoen.Invoke(callback.dev);
                     }
                }
            }
            catch (SystemException)
            {
            }
        }
        public string GetSerialNumber(IntPtr device)
        {
            // The identifier reference comes from the native library and is converted by reading
            // its text straight from memory.
            IntPtr di=  PhoneApi.AMDeviceCopyDeviceIdentifier(device);
            var str =  CFStringRefToString(di);
            return str;
        }
        public string CFStringRefToString(IntPtr stringRef)
        {

            // Reads a NUL-terminated ANSI string starting 9 bytes past stringRef, rather than
            // calling a CoreFoundation conversion function.
            var str = Marshal.PtrToStringAnsi(new IntPtr(stringRef.ToInt64() + 9));

            return str;

        }

        /// <summary>
        /// Subscribes only when Load succeeded, and returns 0 when skipped, on success and when a
        /// SystemException is caught, so a 0 doesn't prove a subscription exists. On success with a
        /// non-null handle, it also registers the restore callbacks and copies the native
        /// notification structure into notification.
        /// </summary>
        public int AMDeviceNotificationSubscribe(PhoneApi.DeviceNotificationCallback callback, uint unused1, uint unused2, uint unused3, ref PhoneApi.AMDeviceNotification notification)
        {
            if (m_evnInited)
            {
                try
                {
                    IntPtr notificationptr = IntPtr.Zero;
                    int result = PhoneApi.AMDeviceNotificationSubscribe(callback, unused1, unused2, unused3, ref notificationptr);
                    if ((result == 0) && (notificationptr != IntPtr.Zero))
                    {
                        PhoneApi.AMRestoreRegisterForDeviceNotifications(m_dfuConnectedCB, m_recoveryConnectedCB, m_dfuDisconnectedCB, m_recoveryDisconnectedCB, 0, IntPtr.Zero);
                        notification =(PhoneApi.AMDeviceNotification) Marshal.PtrToStructure(notificationptr, notification.GetType());
                    }
                    return result;
                }
                catch (SystemException)
                {
                    return 0;
                }
            }
            return 0;
        }


        /// <summary>
        /// Handler for new devices: receives the native device pointer and the serial from
        /// GetSerialNumber.
        /// </summary>
        public delegate void delegateNewsIphoen(IntPtr prt, string uid);
    }
}
