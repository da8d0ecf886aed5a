/*
 * Static Windows desktop helpers: they check network reachability by fetching a page over HTTP,
 * show and hide an on-screen keyboard, stop autoplay by stopping and disabling the
 * ShellHWDetection service, create .lnk shortcuts, pin or unpin a program on the taskbar, look up
 * the all-users desktop and start menu folders, and add or read HKLM Run entries. The only shared
 * state is mKeyBoardType: ShowKeyBoard records which keyboard it launched, and CloseKeyBoard uses
 * it to choose how to close it, so ShowKeyBoard must run first. The hvk keyboard is driven by
 * messages posted to the window that FindWindow finds by class "TFirstForm" and title
 * "hvkFirstForm".
 */
namespace ClientUtils
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Net;
    using System.Runtime.InteropServices;
    using System.ServiceProcess;
    using System.Management;
    using System.Threading;
    using System.Windows.Forms;
    using System.Collections;
    /// <summary>
    /// 常用API
    /// </summary>
    public class CommonApi
    {
        /// <summary>
        /// 设定键盘类型
        /// </summary>
        internal static KeyBoardType mKeyBoardType;
        /// <summary>
        /// 定义Windows消息常数
        /// </summary>
        private const int WM_USER = 0x400;
        /// <summary>
        /// 自定义键盘窗体消息
        /// </summary>
        private const int WM_CSKEYBOARD = 0x4C0;
        /// <summary>
        /// 自定义键盘移动窗体消息
        /// </summary>
        private const int WM_CSKEYBOARDMOVE = 0x4C1;
        /// <summary>
        /// 自定义键盘更改窗体大小消息
        /// </summary>
        private const int WM_CSKEYBOARDRESIZE = 0x4C5;

        /// <summary>
        /// 外部方法声明
        /// </summary>
        /// <param name="_ClassName">窗口Class</param>
        /// <param name="_WindowName">窗口Title</param>
        /// <returns></returns>
        [DllImport("user32")]
        private static extern int FindWindow(string _ClassName, string _WindowName);
        /// <summary>
        /// 外部方法声明
        /// </summary>
        /// <param name="hWnd"></param>
        /// <param name="Msg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <returns></returns>
        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        private static extern bool PostMessage(int hWnd, int Msg, int wParam, int lParam);  

        #region 监测网络连接相关
        /// <summary>
        /// 检测网络用的网页，设置 NetCheckUrl
        /// </summary>
        public static string NetCheckUrl = System.Configuration.ConfigurationManager.AppSettings["NetCheckUrl"] ?? "http://www.netcheck.example:8082/websamp/test/netConnectTest/netConnect.html";

        /// <summary>
        /// 根据网络连接状态返回true or false
        /// </summary>
        /// <returns></returns>
        public static bool IsConnectedNetwork()
        {
            // Stays false unless a legal IPv4 address exists and the page returns a non-empty
            // body, so a machine with no address is reported offline without any request.
            bool connectFlag = false;
            if (Tools.IPTool.IsHasLegalIPv4Address())
            {
                try
                {
                    string strURL = NetCheckUrl;
                    HttpWebRequest request;
                    request = (HttpWebRequest)WebRequest.Create(strURL);
                    // Timeout is in milliseconds, so an unreachable host can block the caller for
                    // up to 30 seconds.
                    request.Timeout = 30000;
                    // Asks caches and proxies not to answer from a stored copy, so a cached page
                    // cannot make an offline machine look connected.
                    request.Headers.Set("Pragma", "no-cache");
                    HttpWebResponse response;
                    response = (HttpWebResponse)request.GetResponse();
                    Stream streamReceive = response.GetResponseStream();
                    StreamReader streamReader = new StreamReader(streamReceive, System.Text.Encoding.UTF8);
                    string strResult = streamReader.ReadToEnd();
                    // An empty body counts as offline even when the HTTP request succeeded.
                    if (!string.IsNullOrEmpty(strResult))
                    {
                        connectFlag = true;
                    }
                }
                catch (System.Exception ex) 
                {
                    // Timeouts, DNS failures and non-success status codes all throw here and are
                    // logged, then reported as not connected.
                    Logger.Logger.GetLogger(typeof(CommonApi)).Error("IsConnectedNetwork",ex);
                    connectFlag = false;
                }
            }

            return connectFlag;
        }
        #endregion

        #region 键盘操作

        /// <summary>
        /// 显示键盘
        /// </summary>
        public static void ShowKeyBoard()
        {
            try
            {
                // The keyboard folder sits beside the application folder: with base directory
                // C:\App\bin\ the parent is C:\App, so hvk.exe is looked for at
                // C:\App\Keyboard\hvk.exe.
                DirectoryInfo basePath = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                string hvkPath = System.IO.Path.Combine(basePath.Parent.FullName, @"Keyboard\hvk.exe");
                // hvk wins over tabtip whenever its executable exists; the return skips the tabtip
                // branch, so mKeyBoardType is HotVirtualKeyboard after this path.
                if (File.Exists(hvkPath))
                {
                    ShowHvk();
                    mKeyBoardType = KeyBoardType.HotVirtualKeyboard;
                    return;
                }

                // Builds the path from the SystemDrive variable, e.g. "C:" + "\Program
                // Files\...\tabtip.exe", so it looks only on the system drive's Program Files
                // folder.
                string filePath = System.Environment.GetEnvironmentVariable("SystemDrive")
                                  + @"\Program Files\Common Files\Microsoft Shared\ink\tabtip.exe";
                // If neither keyboard is found, nothing starts and mKeyBoardType keeps its earlier
                // value.
                if (File.Exists(filePath))
                {
                    Process.Start(filePath);
                    mKeyBoardType = KeyBoardType.TabTip;
                }
            }
            catch (Exception e)
            {
                // Failures (for example a base directory with no parent) are only logged; the
                // caller gets no signal that no keyboard appeared.
                Logger.Logger.GetLogger(typeof(CommonApi)).Error("ShowKeyBoard", e);
            }
        }

        /// <summary>
        /// 关闭键盘
        /// </summary>
        public static void CloseKeyBoard()
        {
            // Stays null for the hvk case, so the kill loop below runs only for tabtip.
            Process[] p = null;
            if (mKeyBoardType == KeyBoardType.TabTip)
            {
                // Closes tabtip by killing every process with that name, including ones the user
                // started.
                p = Process.GetProcessesByName("tabtip");
            }
            else if (mKeyBoardType == KeyBoardType.HotVirtualKeyboard)
            {
                // hvk is hidden through a window message rather than killed, so a later ShowHvk
                // finds one running process and only has to post the show message.
                HideHvk();
            }

            if (p != null)
            {  
                // The try wraps the whole loop, so a Win32Exception from one Kill ends the loop
                // and is swallowed, and later processes in the array are not killed.
                try
                {
                    for (int i = 0; i < p.Length; i++)
                    {
                        p[i].Kill();
                    }
                }
                catch (System.ComponentModel.Win32Exception)
                {                    
                }
   
            }
        }

        #endregion

        #region 操作注册表

        /// <summary>
        /// 禁止系统自动播放
        /// </summary>
        public static void DisableAutoRun()
        {
            try
            {
                // The wait below can last about 50 seconds, so it runs on its own thread and
                // DisableAutoRun returns at once.
                System.Threading.Thread thread = new Thread(new ThreadStart(() => 
                { 
                    try
                    {
                        // Counts attempts; the loop ends when the service is no longer Running or
                        // after 10 passes.
                        int nTime2Exe = 0;
                        ServiceController shellHW = new ServiceController("ShellHWDetection");
                        // Status is a cached snapshot that changes only after Refresh; it is
                        // refreshed only right after a Stop call.
                        while (shellHW.Status == ServiceControllerStatus.Running && nTime2Exe < 10)
                        {
                            if (shellHW.Status == ServiceControllerStatus.Running)
                            {
                                if (shellHW.CanStop)
                                {
                                    // Stop only requests the stop; the 5-second sleep gives the
                                    // service time to stop before Status is checked again.
                                    shellHW.Stop();
                                    shellHW.Refresh();
                                }
                            }
                            nTime2Exe++;
                            Thread.Sleep(5 * 1000);
                        }
                        // Runs whether or not the service stopped within the 10 attempts, so the
                        // start mode is set to Disabled either way.
                        SetStartupType("ShellHWDetection", StartupType.Disabled);
                    }
                    catch (Exception ex)
                    {
                        // The "1" suffix marks errors from the worker thread; "2" below marks
                        // errors from creating or starting it.
                        Logger.Logger.GetLogger(typeof(CommonApi)).Error(ex.Message+"1");
                    }
                
                }));
                thread.Start();
            }
            catch (Exception ex) 
            {
                Logger.Logger.GetLogger(typeof(CommonApi)).Error(ex.Message+"2");
            }
             
        }

        /// <summary>
        /// 设置服务启动类型
        /// </summary>
        /// <param name="serviceName"></param>
        private static void SetStartupType(string serviceName, StartupType startupType)
        {
            // The enum name, not its number, is sent to WMI: StartupType.Disabled becomes the
            // string "Disabled".
            string value = startupType.ToString();
            try
            {
                // Builds a WMI object path such as Win32_Service.Name='ShellHWDetection'; the name
                // is placed inside the quotes as given.
                ManagementPath path = new ManagementPath(string.Format("Win32_Service.Name='{0}'", serviceName));
                if (path != null)
                {
                    using (ManagementObject service = new ManagementObject(path))
                    {
                        object[] args = { value };
                        // The ChangeStartMode result code is not read, so a refused change is not
                        // logged; only ManagementException is caught.
                        service.InvokeMethod("ChangeStartMode", args);
                    }
                }
            }
            catch (ManagementException munxex)
            {
                Logger.Logger.GetLogger(typeof(CommonApi)).Error("禁用" + serviceName + "出错 " + munxex.Message);
            }
        }

        /// <summary>
        /// 开启自动播放
        /// </summary>
        public static void EnableAutoRun()
        {
        }
        #endregion

        #region 显示与隐藏虚拟键盘

        /// <summary>
        /// 显示虚拟键盘
        /// </summary>
        private static void ShowHvk()
        {
            Process[] p = null;
            // Counts running hvk processes to pick one of three cases: several, exactly one, or
            // none.
            p = Process.GetProcessesByName("hvk");
            // With more than one instance all are killed; p.Length stays above 1, so the next
            // check is skipped and a fresh copy is launched below.
            if (p != null && p.Length > 1)
            {
                for (int i = 0; i < p.Length; i++)
                {
                    try
                    {
                        p[i].Kill();
                    }
                    catch (System.Exception ex) 
                    {
                        Logger.Logger.GetLogger(typeof(CommonApi)).Error(ex);
                    }
                }
            }

            // Exactly one instance: wParam 1 on WM_CSKEYBOARD asks the existing window to show;
            // HideHvk sends 2 to hide it.
            if (p != null && p.Length == 1)
            {
                int iHandle = 0;
                iHandle = FindWindow("TFirstForm", "hvkFirstForm");

                // 向键盘窗体发送显示消息
                PostMessage(iHandle, WM_CSKEYBOARD, 1, 0);
                return;
            }

            // Reached when no hvk process is running or after the duplicates were killed; the path
            // is rebuilt exactly as ShowKeyBoard builds it.
            DirectoryInfo basePath = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            string hvkPath = Path.Combine(basePath.Parent.FullName, @"Keyboard\hvk.exe");
            if (File.Exists(hvkPath))
            {
                // Init.exe is started only when no process named Init is running, so it is not
                // started twice.
                if (Process.GetProcessesByName("Init").Length == 0)
                {
                    string initExe = Path.Combine(basePath.Parent.FullName, @"Keyboard\Init.exe");
                    if (File.Exists(initExe))
                    {
                        ProcessStartInfo startInfo = new ProcessStartInfo();
                        startInfo.FileName = initExe;
                        DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);

                        // Init.exe runs with the Keyboard folder as its working directory and no
                        // visible window.
                        startInfo.WorkingDirectory = Path.Combine(dir.Parent.FullName, @"Keyboard");
                        startInfo.CreateNoWindow = true;
                        startInfo.WindowStyle = ProcessWindowStyle.Hidden;

                        Process process = new Process();
                        process.StartInfo = startInfo;
                        process.Start();
                        // Blocks the calling thread until Init.exe exits, so a hanging Init also
                        // hangs ShowKeyBoard.
                        process.WaitForExit();
                    }
                }
                // Gives the keyboard window a second to appear before FindWindow looks it up; if
                // it is not there yet, the handle is 0 and the move message below is lost.
                System.Threading.Thread.Sleep(1000);

                #region 设置每次启动时都居中并居于任务栏上方

                int iHandle = FindWindow("TFirstForm", "hvkFirstForm");
                // 移动窗体，向窗体Handle传送一个消息WM_CSKEYBOARDMOVE，参数是Left和Top的位置。
                int left = 0;
                int top = 0;
                // Centers a 964-pixel-wide window: for a 1920x1040 working area, left = (1920 -
                // 964) / 2 = 478.
                left = (Screen.PrimaryScreen.WorkingArea.Width - 964) / 2;
                // Places a 341-pixel-tall window on the bottom edge of the working area, above the
                // taskbar: 1040 - 341 = 699.
                top = Screen.PrimaryScreen.WorkingArea.Height - 341;
                // On this launch path only the move message is posted; the show message with
                // wParam 1 is sent only when exactly one instance was already running.
                PostMessage(iHandle, WM_CSKEYBOARDMOVE, left, top);

                #endregion

            }
        }

        /// <summary>  
        /// 关闭虚拟键盘
        /// </summary>  
        private static void HideHvk()
        {
            // PostMessage returns at once and its result is ignored, so hiding works only if the
            // window exists with this exact class and title.
            int iHandle = FindWindow("TFirstForm", "hvkFirstForm");
            PostMessage(iHandle, WM_CSKEYBOARD, 2, 0);
        }

        #endregion

        #region 创建快捷方式
        /// <summary>
        /// 创建快捷方式
        /// </summary>
        /// <param name="createPath">创建路径，如：c:\\</param>
        /// <param name="name">快捷方式名称（包含.Lnk后缀）</param>
        /// <param name="icoPath">快捷图标路径</param>
        /// <param name="exePath">原始路径（应用程序或者文件夹路径）</param>
        /// <returns></returns>
        public static string CreateShortcuts(string createPath, string name, string icoPath, string exePath)
        {
            string desPath = string.Empty;
            try
            {

                // Creates the target folder, including missing parent folders, before the shortcut
                // is written.
                if (!Directory.Exists(createPath))
                {
                    Directory.CreateDirectory(createPath);
                }

                IWshRuntimeLibrary.WshShell shell = new IWshRuntimeLibrary.WshShellClass();

                // The check is case-sensitive: "App" becomes "App.lnk", but "App.LNK" becomes
                // "App.LNK.lnk".
                if (!name.EndsWith(".lnk"))//如果没后缀，则添加
                {
                    name += ".lnk";
                }

                // The file path is createPath + "//" + name, e.g. "C:\Links" + "//" + "App.lnk".
                IWshRuntimeLibrary.IWshShortcut shortcut = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(createPath + "//" + name);

                shortcut.TargetPath = exePath; //指向的目标地址

                // Removes ".vshost" from the target, so "App.vshost.exe" becomes "App.exe".
                if (shortcut.TargetPath.Contains(".vshost"))
                {
                    shortcut.TargetPath = shortcut.TargetPath.Replace(".vshost", "");
                }

                // The start-in folder is the process's current directory at call time, not the
                // folder of exePath.
                shortcut.WorkingDirectory = Environment.CurrentDirectory; //设置快捷方式的起始位置

                // 1 is the normal-window style for WSH shortcuts.
                shortcut.WindowStyle = 1; //设置窗体模式

                shortcut.Description = name; //描述

                shortcut.IconLocation = icoPath; //快捷图标

                shortcut.Save();

                // Returns the saved shortcut's full path; an empty string means the shortcut was
                // not created.
                desPath = shortcut.FullName;
            }
            catch (Exception ex)
            {
                desPath = string.Empty;
                Logger.Logger.GetLogger(typeof(CommonApi)).Error(ex.Message);
            }
            return desPath;
        }

        #endregion

        #region 锁定程序至任务栏

        /// <summary>
        /// 锁定程序至任务栏（参数2：应用程序的路径）
        /// </summary>
        /// <param name="isLock">true是指将程序锁定至任务栏，false则指释放</param>
        /// <param name="appPath">应用程序路径</param>
        /// <returns></returns>
        public static bool LockApp(bool isLock, string appPath)
        {
            // A missing file returns false without touching the shell.
            if (File.Exists(appPath))
            {
                Shell32.Shell shell = new Shell32.ShellClass();
                Shell32.Folder folder = shell.NameSpace(System.IO.Path.GetDirectoryName(appPath));
                Shell32.FolderItem folderItem = folder.ParseName(System.IO.Path.GetFileName(appPath));
                //根据isLock决定要执行的动词名
                string verb = isLock ? "锁定到任务栏(&K)" : "从任务栏脱离(&K)";
                if (folderItem != null)
                {
                    IEnumerator itemVerbs = folderItem.Verbs().GetEnumerator();
                    while (itemVerbs.MoveNext())
                    {
                        Shell32.FolderItemVerb itemVerb = itemVerbs.Current as Shell32.FolderItemVerb;
                        // Runs the first verb whose name matches and returns true once DoIt is
                        // called; the result of the pin itself is not checked.
                        if (itemVerb.Name == verb)
                        {
                            itemVerb.DoIt();
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        #endregion

        #region 系统目录

        /// <summary>
        /// 刷新目录
        /// </summary>
        public static void DeskRefresh()
        {
            // Sends SHCNE_ASSOCCHANGED so the shell refreshes icons and file associations; both
            // item pointers are zero because this event names no item.
            CommonApi.SHChangeNotify(HChangeNotifyEventID.SHCNE_ASSOCCHANGED, HChangeNotifyFlags.SHCNF_IDLIST, IntPtr.Zero, IntPtr.Zero);
        }
        /// <summary>
        /// 刷新目录外部方法
        /// </summary>
        /// <param name="wEventId"></param>
        /// <param name="uFlags"></param>
        /// <param name="dwItem1"></param>
        /// <param name="dwItem2"></param>
        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        public static extern void SHChangeNotify(HChangeNotifyEventID wEventId, HChangeNotifyFlags uFlags, IntPtr dwItem1, IntPtr dwItem2);

        /// <summary>
        /// 获取目录
        /// </summary>
        /// <param name="hwndOwner"></param>
        /// <param name="nFolder"></param>
        /// <param name="hToken"></param>
        /// <param name="dwFlags"></param>
        /// <param name="lpszPath"></param>
        /// <returns></returns>
        [DllImport("shfolder.dll", CharSet = CharSet.Auto)]
        private static extern int SHGetFolderPath(IntPtr hwndOwner, int nFolder, IntPtr hToken, int dwFlags, System.Text.StringBuilder lpszPath);

        const int CSIDL_COMMON_DESKTOPDIRECTORY = 0x0019;//公共桌面文件夹

        /// <summary>
        /// 获取桌面公共目录
        /// </summary>
        /// <returns></returns>
        public static string GetDesktopPath()
        {
            string desPath = string.Empty;
            // A 260-character buffer, the classic Windows path limit, for SHGetFolderPath to fill.
            System.Text.StringBuilder path = new System.Text.StringBuilder(260);
            // The HRESULT is not checked; the method returns whatever text the buffer holds
            // afterward.
            SHGetFolderPath(IntPtr.Zero, CSIDL_COMMON_DESKTOPDIRECTORY, IntPtr.Zero, 0, path);
            desPath = path.ToString();
            return desPath;
        }

        /// <summary>
        /// 获取全部用户开始菜单目录外部方法
        /// </summary>
        [DllImport("shell32.dll")]
        static extern bool SHGetSpecialFolderPath(IntPtr hwndOwner, [Out] System.Text.StringBuilder lpszPath, int nFolder, bool fCreate);

        const int CSIDL_COMMON_PROGRAMS = 0x0017;//公共开始菜单C:\Documents and Settings\All Users\「开始」菜单

        /// <summary>
        /// 获取全部用户的开始目录
        /// </summary>
        /// <returns></returns>
        public static string GetStartMenuPath()
        {
            string desPath = string.Empty;

            // Picks how to find the folder from substrings of the OS name; a name matching none of
            // the branches yields an empty string.
            string currentVersion = Tools.CheckWinVersion.getOSInfo();
            if (currentVersion.Contains("WINDOWS_7") || currentVersion.Contains("WINDOWS_8") || currentVersion.Contains("WINDOWS_VISTA"))
            {
                //D:\Documents and Settings\All Users\「开始」菜单\程序
                System.Text.StringBuilder path = new System.Text.StringBuilder(260);
                // fCreate is false, so the folder is only looked up, never created.
                SHGetSpecialFolderPath(IntPtr.Zero, path, CSIDL_COMMON_PROGRAMS, false);
                desPath = path.ToString();
            }
            else if (currentVersion.Contains("WINDOWS_XP"))
            {
                //组合全部用户目录：D:\Documents and Settings\ + All Users + \「开始」菜单\程序
                desPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData).Replace(@"Application Data", @"「开始」菜单\程序");
            }

            return desPath;
        }


        #region 设置开机启动，包括32和64

        public static bool SetBootProgram(bool isBoot, string exeName, string path, out string error)
        {
            bool returnValue = false;
            error = string.Empty;
            try
            {
                // HKLM Run key, chosen from the Detect3264 result; on a 64-bit system the 32-bit
                // registry view under Wow6432Node is used.
                string strRegPath = string.Empty;//xp                
                string check3264 = Tools.CheckWinVersion.Detect3264();//判断是32位还是64位系统

                // Any Detect3264 result other than "x86" or "x64" leaves the registry path empty.
                if (check3264 == "x86")
                {
                    strRegPath = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run";
                }
                else if (check3264 == "x64")
                {
                    strRegPath = "SOFTWARE\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Run";
                }

                // Opens the key for writing and creates it if it is missing; writing under
                // LocalMachine needs administrator rights, and a denial is caught below and
                // returned through error.
                Microsoft.Win32.RegistryKey subKey_Cur = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(strRegPath, true);
                if (subKey_Cur == null)
                {
                    subKey_Cur = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(strRegPath);
                }
                #region 判断是否设置为开机自动启动
                // isBoot true writes the value exeName = path, replacing any existing value of
                // that name.
                if (isBoot)//开机启动
                {
                    subKey_Cur.SetValue(exeName, path);
                    subKey_Cur.Close();
                }
                else//停止开机启动
                {
                    // Removing a name that is not present changes nothing and still returns true.
                    if (subKey_Cur.GetValue(exeName) != null)
                    {
                        subKey_Cur.DeleteValue(exeName);
                        subKey_Cur.Close();
                    }
                }
                returnValue = true;
                #endregion                
            }
            catch (Exception tio)
            {
                returnValue = false;
                error = tio.Message;
                Logger.Logger.GetLogger(typeof(CommonApi)).Error(tio);
            }
            return returnValue;
        }

        /// <summary>
        /// 是否已经开启开机启动
        /// </summary>
        /// <param name="exeName"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool GetBootProgram(string exeName, string path)
        {
            bool boot = false;
            string strRegPath = string.Empty;//xp   
            // Chooses the same Run key path as SetBootProgram, so the two stay consistent.
            string check3264 = Tools.CheckWinVersion.Detect3264();//判断是32位还是64位系统

            if (check3264 == "x86")
            {
                strRegPath = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run";
            }
            else if (check3264 == "x64")
            {
                strRegPath = "SOFTWARE\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Run";
            }
            // Opens the key read-only; a missing key means startup is not set.
            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(strRegPath, false);
            if (key == null)
            {
                boot = false;
            }
            else
            {
                string value = key.GetValue(exeName) as string;
                // Only a string value counts, compared case-insensitively after trimming the
                // stored value (not path): " C:\App\A.exe " matches "c:\app\a.exe".
                if (value != null && value.Trim().ToLower() == path.ToLower())
                {
                    boot = true;
                }
                else
                {
                    boot = false;
                }

            }
            return boot;
        }
        #endregion

        #endregion

        /// <summary>
        /// 服务启动类型
        /// </summary>
        private enum StartupType
        {
            /// <summary>
            /// Only the member names are used: SetStartupType sends startupType.ToString() to
            /// ChangeStartMode, so each name must be a start-mode string WMI accepts.
            /// </summary>
            Automatic = 0,
            Disabled = 1,
            Manual = 2,
        }
    }
}
