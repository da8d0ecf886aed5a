/*
 * Gives the hosted web page a COM-visible object whose public methods it can call to resize, move,
 * minimize, hide or close the main form, and to call back into the page. Most window work goes
 * through InvokeIfRequired, which queues the action on the form's UI thread when called from
 * elsewhere, so many of these methods return before their effect happens. The lock object
 * serializes size and location changes, and mouseOffset carries state from MouseDownWindow into
 * MouseMoveWindow. Calls back to the page are built as guarded JavaScript strings and run through
 * the form's webBrowser, while theme events update the window and tray icons.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Newtonsoft.Json;
using Logger;
using System.Runtime.InteropServices;

using UiResource;
using VELRINIX.UI;
using VELRINIX.BLL;

namespace VELRINIX.View
{

    /// <summary>
    /// 给JS调用的函数执行的地方
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(true)]
    public class VelrinixMainView : VelrinixMainBLL
    {
        /// <summary>
        /// The form every operation acts on; it also supplies the webBrowser used for script
        /// execution and the notifyIcon changed on theme switches.
        /// </summary>
        private VelrinixMainForm m_frmMain;

        /// <summary>
        /// Set once by the constructor; BeginHttpGet forwards requests to it, and when it is null a
        /// request is dropped and its callback never runs.
        /// </summary>
        private ClientUtils.BeginHttpGetHandler beginHttpGetHandler;
        /// <summary>
        /// Added to the vertical position in move_Form, together with subtracting addY.
        /// </summary>
        public int mOffsetY;

        /// <summary>
        /// Shared by SetWindowSize, SetZoom, MouseMoveWindow and move_Form so their reads and
        /// writes of size and location do not interleave.
        /// </summary>
        private Object syncObject = new Object();

        public int addX = 0;//修正窗体
        public int addY = 0;//修正窗体
        /// <summary>
        /// Pointer position inside the window at the moment of pressing, stored by MouseDownWindow
        /// and subtracted from the screen cursor in MouseMoveWindow.
        /// </summary>
        private Point mouseOffset;//鼠标偏移位置

        #region 初始化
        /// <summary>
        /// 创建页面调用的对象：版本信息、程序目录、HTTP GET，然后初始化业务层
        /// </summary>
        public VelrinixMainView(VelrinixMainForm frmMain, ClientUtils.BeginHttpGetHandler beginHttpGet)
        {
            m_frmMain = frmMain;
            beginHttpGetHandler = beginHttpGet;
            mVersionInfo = ClientUtils.VersionInfo.GetCurrentVersionInfo();
            mDirinfo = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // From here on, HTTP GET requests made through HttpAjaxAgent go to BeginHttpGet and
            // from there to the handler passed in.
            ClientUtils.HttpAjaxAgent.GetInstance().SetWebkitHttpGetMsg(BeginHttpGet);
            // The first handler updates the window icon and title, and the second updates the tray
            // icon and tooltip, in that order.
            UiResourceManager.GetInstance().ThemeChanged += themeChanged;
            UiResourceManager.GetInstance().ThemeChanged += themeChangedForSecondTheme;
            // Runs only after the form, handler, version and directory fields above have been
            // assigned.
            Init(beginHttpGet);
        }

        /// <summary>
        /// For a layout that is not fixed, this applies the start-up position offsets and closes
        /// the waiting window; in every case it clears the form's syncWhoseApply flag.
        /// </summary>
        public void Init()
        {
            extend_function_async();
            if (!WindowLayout.Options.IsFixed)
            {
                // When Init runs off the UI thread, move_Form is only queued, so the Close on the
                // next line can run before it.
                InvokeIfRequired(this.move_Form);
                WaitingWindow.GetInstance().Close();
            }

            m_frmMain.syncWhoseApply = false;
        }

        /// <summary>
        /// 主题改变
        /// </summary>
        private void themeChanged(object sender, ThemeArgs e)
        {
            // When the lambda is queued with BeginInvoke it runs later, outside this try, so only
            // failures in the synchronous case are logged here.
            try
            {
                Logger.Logger.GetLogger(this).Info("×-主题改变-√ " + e.DisplayName + " 图标路径 " + e.ThemeIconPath);
                InvokeIfRequired(() =>
                {
                    // BaseDirectory ends with a separator, so GetParent yields the base folder
                    // itself and .Parent goes one level up: for C:\App\bin\ the icon path becomes
                    // C:\App\Plugins\<ThemeIconPath>.
                    string dir = Directory.GetParent(AppDomain.CurrentDomain.BaseDirectory).Parent.FullName;

                    string path = Path.Combine(dir, "Plugins", e.ThemeIconPath);
                    // A missing icon file keeps the current icon, and an empty DisplayName keeps
                    // the current title.
                    if (File.Exists(path))
                    {
                        Icon icon = new Icon(path);
                        m_frmMain.Icon = icon;
                    }
                    if (!string.IsNullOrEmpty(e.DisplayName))
                    {
                        m_frmMain.Text = e.DisplayName;
                    }
                    Logger.Logger.GetLogger(this).Info("主窗口已经更改！");
                });
            }
            catch (Exception ex)
            {
                Logger.Logger.GetLogger(this).Error("主题[button]切换失败！", ex);
            }
        }

        [DllImport("user32.dll", EntryPoint = "DestroyIcon", CharSet = CharSet.Auto)]
        private static extern bool DestroyIcon(IntPtr handle);
        /// <summary>
        /// 主题改变
        /// </summary>
        private void themeChangedForSecondTheme(object sender, ThemeArgs e)
        {
            try
            {

                Logger.Logger.GetLogger(this).Info("×-主题改变second-√ " + e.DisplayName + " 图标路径 " + e.ThemeIconPath);
                // Same path resolution as themeChanged, but the icon and text go to the tray icon
                // instead of the window.
                InvokeIfRequired(() =>
                {
                    string dir = Directory.GetParent(AppDomain.CurrentDomain.BaseDirectory).Parent.FullName;
                    string path = Path.Combine(dir, "Plugins", e.ThemeIconPath);
                    if (File.Exists(path))
                    {
                        Icon icon = new Icon(path);
                        m_frmMain.notifyIcon.Icon = icon;
                    }
                    if (!string.IsNullOrEmpty(e.DisplayName))
                    {
                        m_frmMain.notifyIcon.Text = e.DisplayName;
                    }
                    Logger.Logger.GetLogger(this).Info("主窗口已经更改！");
                });
            }
            catch (Exception ex)
            {
                Logger.Logger.GetLogger(this).Error("主题[button]切换失败！", ex);
            }
        }

        /// <summary>
        /// 显示一个提示信息
        /// 旧版本实现功能
        /// </summary>
        /// <param name="msg"></param>
        public void alert(string msg)
        {
            // Modal, so the calling thread is blocked until the user dismisses the box.
            MessageBox.Show(msg);
        }
        /// <summary>
        /// 修改窗体大小
        /// </summary>
        public void SetWindowSize(string strWidth, string strHeight)
        {
            int width, height;
            // TryParse leaves 0 on failure, so a non-numeric size such as "abc" fails the
            // greater-than-zero check below and the window keeps its size.
            int.TryParse(strWidth, out width);
            int.TryParse(strHeight, out height);

            InvokeIfRequired(() =>
            {
                // A fixed layout ignores resize requests from the page.
                if (WindowLayout.Options.IsFixed)
                    return;

                if (width > 0 && height > 0)
                {
                    Size old;
                    lock (syncObject)
                    {
                        old = m_frmMain.Size;

                        m_frmMain.Height = height;
                        m_frmMain.Width = width;

                        int intX = (width - old.Width) / 2;
                        int intY = (height - old.Height) / 2;

                    }
                }
            });
        }

        /// <summary>
        /// 最大化结束
        /// </summary>
        public void MaxWindow()
        {
            InvokeIfRequired(() =>
            {
                m_frmMain.WindowState = FormWindowState.Maximized;
            });
        }
        /// <summary>
        /// 复原
        /// </summary>
        public void NormalWindow()
        {
            InvokeIfRequired(() =>
            {
                m_frmMain.WindowState = FormWindowState.Normal;
            });
        }

        /// <summary>
        /// 最小化
        /// </summary>
        public void MinWindow()
        {
            InvokeIfRequired(() =>
            {
                m_frmMain.WindowState = FormWindowState.Minimized;
            });
        }

        /// <summary>
        /// 鼠标按下在标题栏上的处理
        /// 改变窗体的位置
        /// </summary>
        public void MouseDownWindow(string strX, string strY)
        {
            int x, y = 0;
            // Unparsable coordinates become 0, which makes the press point the window's top-left
            // corner.
            int.TryParse(strX, out x);
            int.TryParse(strY, out y);
            mouseOffset = new Point(x, y);
        }
        /// <summary>
        /// 窗体移动
        /// </summary>
        public void MouseMoveWindow(string strX, string strY)
        {
            int x, y = 0;
            int.TryParse(strX, out x);
            int.TryParse(strY, out y);

            // The cursor is read from Control.MousePosition in screen coordinates, and the window
            // is placed so the pressed point stays under it: with offset (40,10) and cursor
            // (500,300) the location becomes (460,290).
            System.Threading.ThreadPool.QueueUserWorkItem((s) =>
            {
                Point cur = new Point(Control.MousePosition.X, Control.MousePosition.Y);
                //让按下的时候的坐标和现在的坐标之间的差值便宜
                //让 开始点向后退,一定的距离
                InvokeIfRequired(() =>
                {
                    lock (syncObject)
                    {
                        m_frmMain.Location = new Point(cur.X - mouseOffset.X, cur.Y - mouseOffset.Y);
                    }
                });
            });

        }
        /// <summary>
        /// 关闭窗口
        /// </summary>
        public void CloseWindow()
        {
            InvokeIfRequired(() =>
            {
                m_frmMain.Close();
            });
        }
        /// <summary>
        /// 将这个窗体放置到系统托盘中
        /// </summary>
        public void Tray()
        {
            InvokeIfRequired(() =>
            {
                // Only hides the form; the process and its message loop keep running.
                m_frmMain.Hide();
            });
        }
        /// <summary>
        /// 设置全屏
        /// </summary>
        public void SetFullScreen()
        {
            Logger.Logger.GetLogger(this).Info("全屏化了！");
            var boundWidth = Screen.PrimaryScreen.Bounds.Width;
            var boundHeight = Screen.PrimaryScreen.Bounds.Height;
            // Application.Exit does not return early from this method, so the maximize below is
            // still queued after the message.
            if (boundWidth < 1024 || boundHeight < 768)
            {
                MessageBox.Show("请把屏幕分辨率设置为 1024 * 768 或以上分辨率");
                Application.Exit();
            }
            InvokeIfRequired(() =>
            {
                m_frmMain.WindowState = FormWindowState.Maximized;
            });
        }
        /// <summary>
        /// 取消全屏
        /// </summary>
        public void CancelFullScreen()
        {
            InvokeIfRequired(() =>
            {
                m_frmMain.WindowState = FormWindowState.Normal;
            });
        }

        /// <summary>
        /// 修改窗体大小
        /// </summary>
        public void SetZoom(string strWidth, string strHeight)
        {
            int width, height;
            int.TryParse(strWidth, out width);
            int.TryParse(strHeight, out height);
            InvokeIfRequired(() =>
            {
                // Resizes around the window's centre: from 800x600 to 1000x700 at (200,100),
                // tX=100 and tY=50 give the new location (100,50).
                if (!WindowLayout.Options.IsFixed && width > 0 && height > 0)
                {
                    Size old;
                    lock (syncObject)
                    {
                        // The window is made fully transparent during the size and location change
                        // and restored after a 10 ms sleep on the UI thread.
                        m_frmMain.Opacity = 0;
                        old = m_frmMain.Size;

                        m_frmMain.Height = height;
                        m_frmMain.Width = width;

                        int tX = (width - old.Width) / 2;
                        int tY = (height - old.Height) / 2;

                        var p = m_frmMain.Location;
                        int x = p.X - tX;
                        int y = m_frmMain.Location.Y - tY;
                        var location = new Point(x,y);

                        m_frmMain.Location = location;
                        System.Threading.Thread.Sleep(10);
                        m_frmMain.Opacity = 1;

                    }
                }
            });
        }

        /// <summary>
        /// 输出
        /// </summary>
        public void Log(string text)
        {
            // Page log lines go to a logger with its own name, at Debug level.
            Logger.Logger.GetLogger("JS日志").Debug(text);
        }

        /// <summary>
        /// Shutdown order: reset the driver policy unless in AWMS mode, end the Countly session,
        /// Destroy, mark the app as CLOSING, kill other same-name processes, enable auto-run, then
        /// kill this process, which ends everything after it.
        /// </summary>
        public void VelrinixMainFormClosed()
        {
            if (ClientUtils.VersionInfo.GetCurrentVersionInfo().ClientTypeMode != Tools.ClientTypeMode.ClientTypeMode_AWMS)
            {
                Tools.DriverPolicy.SettingDriverPolicy(false);
            }

            CountlySDK.Countly.EndSession();
            Destroy();
            AppStateManager.GetInstance().State = AppStateManager.AppState.CLOSING;
            KillProcessesByNameExceptCurrentProcess();
            ClientUtils.CommonApi.EnableAutoRun();
            Process.GetCurrentProcess().Kill();
            Application.Exit();
        }

        /// <summary>
        /// 除了自己以外全部消灭
        /// </summary>
        private void KillProcessesByNameExceptCurrentProcess()
        {
            // An exception from any process stops the loop, leaving later processes running, and
            // is logged only at Info level.
            try
            {
                int currentId = Process.GetCurrentProcess().Id;
                // Matches every running process with this executable name, so the current one must
                // be skipped below.
                Process[] myProcesses = Process.GetProcessesByName("MobileAssistant");
                foreach (Process myProcess in myProcesses)
                {
                    // Skips this process, which terminates itself last in VelrinixMainFormClosed.
                    if (myProcess.Id == currentId)
                        continue;
                    myProcess.Kill();
                }
            }
            catch (System.Exception)
            {
                Logger.Logger.GetLogger(this).Info(@"结束主进程相关进程失败");
            }
        }

        #endregion

        #region 公用函数

        /// <summary>
        /// 回调到js
        /// </summary>
        /// <param name="method">js函数名</param>
        /// <param name="args">参数列表</param>
        public override void CallJs(string method, params object[] args)
        {

            string jsMethod = GetJavascriptString(method, args);
            // When the form has no window handle yet, the call is dropped silently.
            if(m_frmMain.IsHandleCreated)
            InvokeIfRequired(() =>
            {
                try
                {
                    //执行JS
                    m_frmMain.webBrowser.ExecuteScript(jsMethod);
                }
                catch (Exception ex)
                {
                    Logger.Logger.GetLogger(this).Error("给JS回调消息时发生异常" + ex);
                }
            });
        }
        /// <summary>
        /// 回调到js
        /// </summary>
        /// <param name="target"></param>
        /// <param name="function"></param>
        /// <param name="args"></param>
        public override void DoWhoseApply(string target, string function, params object[] args)
        {
            // The arguments become a JSON array literal placed unquoted in the script; unlike
            // CallJs, the script runs directly on the calling thread.
            string a = JsonConvert.SerializeObject(args);
            string js = string.Format("window.WelraLix.velrinixCore.doWhoseApply('{0}','{1}','{2}',{3});", target, function, target, a);
            m_frmMain.webBrowser.ExecuteScript(js);
        }
        /// <summary>
        /// 回调到js
        /// </summary>
        /// <param name="method">js函数名</param>
        /// <param name="args">参数列表</param>
        public override Object EvaluateJs(string method, params object[] args)
        {
            // Uses the same guarded script as CallJs but runs it synchronously on the calling
            // thread and returns whatever EvaluateScript yields.
            string jsMethod = GetJavascriptString(method, args);

            object result = null;
            //执行JS
            result = m_frmMain.webBrowser.EvaluateScript(jsMethod);
            return result;
        }

        #endregion

        #region 给JS 调用的公用函数

        /// <summary>
        /// 取得手机上的图片
        /// </summary>
        /// <returns></returns>
        protected override string getMobilePictureUrl()
        {
            return "http://127.0.0.1:20249/TempFiles" + "/" + getMobilePictureSavePath();
        }
        /// <summary>
        /// 取得本地的图片地址的根路径
        /// </summary>
        /// <returns></returns>
        protected override string getMobilePictureSavePath()
        {
            var path = System.IO.Path.Combine(this.mDirinfo.FullName, "help.jpg");
            return path;
        }
        private void BeginHttpGet(string text, ClientUtils.HttpAjaxAgent.EndHttpGetMsg target)
        {
            if (beginHttpGetHandler != null)
            {
                beginHttpGetHandler(text, (err, res) =>
                {
                    target(err, res);
                });
            }
        }
        #endregion

        #region 函数调用
        /// <summary>
        /// BeginInvoke is asynchronous, so when off the UI thread the caller returns at once and
        /// exceptions from the action do not reach it; on the UI thread the action runs inline.
        /// </summary>
        private void InvokeIfRequired(System.Action action)
        {
            if (m_frmMain.InvokeRequired)
            {
                m_frmMain.BeginInvoke(action);
            }
            else
            {
                action();
            }
        }


        /// <summary>
        /// Every argument goes through Convert.ToString and then JSON, so the page always receives
        /// string literals: method "onX" with args {5, null} becomes window.WelraLix.onX("5",""). The
        /// typeof guards make a call to a missing WelraLix or method a silent no-op.
        /// </summary>
        private static string GetJavascriptString(string method, object[] args)
        {
            string _strLog = string.Empty;
            if (args != null && args.Length > 0)
            {
                for (int i = 0; i < args.Length; i++)
                {
                    if (i != 0)
                    {
                        _strLog += @",";
                    }
                    _strLog += JsonConvert.SerializeObject(Convert.ToString(args[i]));
                }
            }
            var result = string.Format(@"if(typeof(window.WelraLix) !== 'undefined' && typeof(window.WelraLix.{0}) !== 'undefined') window.WelraLix.{0}({1});", method, _strLog);
            return result;
        }
        #endregion

        #region 窗体属性

        /// <summary>
        /// Shifts the window by the correction fields and clamps at the screen origin: from (10,20)
        /// with addX 30, mOffsetY 5 and addY 0, x=-20 becomes 0 and y=25.
        /// </summary>
        private void move_Form()
        {
            if (!WindowLayout.Options.IsFixed)
            {
                lock (syncObject)
                {
                    var p = m_frmMain.Location;
                    int x = p.X - addX;
                    int y = m_frmMain.Location.Y + mOffsetY - addY;
                    x = x >= 0 ? x : 0;
                    y = y >= 0 ? y : 0;
                    Point point = new Point(x, y);
                    m_frmMain.Location = point;
                }
                // Reports full progress to the waiting window once positioning is done, and is
                // skipped for a fixed layout.
                WaitingWindow.GetInstance().SetProgressValue(100);
            }
        }
        #endregion
    }
}
