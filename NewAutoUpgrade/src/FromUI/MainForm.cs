/*
 * Hosts a single running copy of the upgrader behind an invisible form, a tray icon and a second
 * form, MainForm2. On load it checks for another running copy. If one exists, it forwards its own
 * arguments to that copy as a dictionary over the process message channel and exits. Otherwise it
 * listens for such messages, builds an UpgradeManager, subscribes to its events and starts it. The
 * event handlers pass tray and MainForm2 changes through BeginInvoke, and IsSilent decides whether
 * any of that UI appears. Incoming messages rewrite the manager's check parameters, reset it, and
 * then act on the last status it reported.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AutoUpgradeUtils;
using Logger;
using Tools;

namespace NewAutoUpgrade.FromUI
{
    public class MainForm : Form
    {
        /// <summary>
        /// 进程间消息侦听器
        /// </summary>
        private ProcessMessageListener mProcessMessageListener;

        /// <summary>
        /// 进程间消息发送器
        /// </summary>
        private ProcessMessageSender mProcessMessageSender;

        /// <summary>
        /// 升级管理
        /// </summary>
        private UpgradeManager mUpgradeManager;

        private IContainer components;
        private NotifyIcon notifyIconMain;
        private ContextMenuStrip contextMenu;
        private ToolStripMenuItem menuInstallUpgrade;

        /// <summary>
        /// Starts silent; MainForm_Load overwrites it from the command-line arguments and
        /// ProcessMessage overwrites it from each message.
        /// </summary>
        private bool isSlient = true;
        public bool IsSilent
        {
            get { return isSlient; }
            // Only a switch to non-silent touches the manager, setting ILikeIt to 1; switching
            // back to silent leaves ILikeIt as it was. Before the manager exists, only the flag
            // changes.
            set
            {
                isSlient = value;
                if (mUpgradeManager!=null && ! isSlient)
                {
                    mUpgradeManager.ILikeIt = 1;
                }
            }
        }

        /// <summary>
        /// Created with the form and shared by every handler; it gets the same UpgradeManager once
        /// MainForm_Load builds it.
        /// </summary>
        private MainForm2 mMainForm2=new MainForm2();

        

        public MainForm()
        {
            InitializeComponent();
        }

        

        private void MainForm_Load(object sender, EventArgs e)
        {
            // This runs before mUpgradeManager is created, so the setter's ILikeIt branch is
            // skipped at startup.
            IsSilent = Arg.IsSilent;
            if (CheckHasAutoUpgrade())
            {
                SendUpgradeMessageForIpc();
                // Environment.Exit ends the process at once, so the second copy never reaches the
                // manager setup below.
                Application.Exit();
                Environment.Exit(0);
            }
            else
            {
                ListeningUpgradeMessageForIpc();
            }
            Application.ApplicationExit += this.Application_ApplicationExit;
            // A missing setting counts as "1"; any other text, such as "true" or " 1", gives
            // false.
            string ispub = ConfigurationManager.AppSettings["ispub"] ?? "1";
            bool b_ispub = ispub.Equals("1");
            mUpgradeManager = new UpgradeManager(b_ispub);
            mMainForm2.mUpgradeManager = mUpgradeManager;
            // All handlers are attached before Start, so events raised once Start runs reach them.
            mUpgradeManager.ShowUpgradeStatus += mUpgradeManager_ShowUpgradeStatus;
            mUpgradeManager.ShowUpgradeProgress += mUpgradeManager_ShowUpgradeProgress;
            mUpgradeManager.ShowUpgradeTotalProgress += mUpgradeManager_ShowUpgradeTotalProgress;
            mUpgradeManager.ShowUpgradeSpeed += mUpgradeManager_ShowUpgradeSpeed;
            mUpgradeManager.ShowDownloadUpgradeFinished += mUpgradeManager_ShowDownloadUpgradeFinished;
            mUpgradeManager.ShowUpgradeFail += mUpgradeManager_ShowUpgradeFail;
            mUpgradeManager.ShowUnZipUpgradeSucceeded += mUpgradeManager_ShowUnZipUpgradeSucceeded;
            mUpgradeManager.ShowStartDownloadUpgrade += mUpgradeManager_ShowStartDownloadUpgrade;
            mUpgradeManager.ShowDiscoveryUpgrade += mUpgradeManager_ShowDiscoveryUpgrade;

            mUpgradeManager.Start();
            

        }

        private void contextMenu_MouseClick(object sender, MouseEventArgs e)
        {
            // Only a left click on the menu installs; other buttons do nothing.
            if (e.Button== System.Windows.Forms.MouseButtons.Left)
            {
                installUpgrade();
            }
        }

        private void mUpgradeManager_ShowDiscoveryUpgrade(object arg1, VersionInfo arg2)
        {
            this.BeginInvoke(new MethodInvoker(() =>
            {
                // The tray icon stays hidden until an upgrade is found, and then appears only in
                // non-silent mode.
                notifyIconMain.Visible = !IsSilent;
                if (IsSilent)
                {
                    this.mMainForm2.Hide();
                }
                else
                {
                    this.mMainForm2.Show();
                }
            }));
            
        }


        private void mUpgradeManager_ShowStartDownloadUpgrade(object obj)
        {
            if (!IsSilent)
            {
                this.BeginInvoke(new MethodInvoker(() =>
                {
                    notifyIconMain.ShowBalloonTip(1000, "", "正在下载更新", ToolTipIcon.Info);
                    // Removing the menu while downloading keeps "点击安装" out of reach until
                    // ShowUnZipUpgradeSucceeded puts it back.
                    notifyIconMain.ContextMenuStrip = null;
                }));
            }
            
        }

        private void mUpgradeManager_ShowUnZipUpgradeSucceeded(object obj)
        {
            this.BeginInvoke(new MethodInvoker(() =>
            {
                // The menu comes back through the UI queue, but installUpgrade below runs straight
                // away on the raising thread.
                notifyIconMain.ContextMenuStrip = contextMenu;
            }));
            
            installUpgrade();
        }

        private void mUpgradeManager_ShowDownloadUpgradeFinished(object obj)
        {
            if (!IsSilent)
            {
                this.mMainForm2.ShowDownloadUpgradeFinished();
                this.BeginInvoke(new MethodInvoker(() =>
                {
                    notifyIconMain.Text = string.Format("已下载完成");
                }));
                
            }
        }

        private void mUpgradeManager_ShowUpgradeFail(object arg1, string arg2)
        {
            if (!IsSilent)
            {
                this.mMainForm2.ShowDownloadUpgradeFailed();
            }
        }

        /// <summary>
        /// Speed is only logged, never shown.
        /// </summary>
        private void mUpgradeManager_ShowUpgradeSpeed(object arg1, double arg2)
        {
            Logger.Logger.GetLogger(this).DebugFormat("speed {0}", arg2);
        }
        private void mUpgradeManager_ShowUpgradeTotalProgress(object arg1, long arg2, long arg3)//已经升级了的文件大小、 总共的要升级的文件大小
        {
            Logger.Logger.GetLogger(this).DebugFormat("total progress: {0} / {1}", arg2, arg3);
            if (!IsSilent)
            {
                // A zero or negative total would divide by zero, so no text is shown for it.
                if (arg3 <= 0)
                {
                    return;
                }

                // Long arithmetic: 512 done of 2048 gives 51200 / 2048 = 25, shown as "25%"; if
                // done ever exceeds the total, the clamp below caps it at 100.
                long percent = (long)(arg2 * 100 / arg3);
            
                if (percent > 100)
                {
                    percent = 100;
                }

                this.BeginInvoke(new MethodInvoker(() =>
                {
                    notifyIconMain.Text = string.Format("正在下载更新: {0}%", percent);
                }));
            }
        }

        private void mUpgradeManager_ShowUpgradeProgress(object arg1, long arg2, long arg3, string arg4)
        {
            if (!IsSilent)
            {
                this.mMainForm2.ShowUpgradeProgress(arg1,arg2,arg3,arg4);
            }
            Logger.Logger.GetLogger(this).DebugFormat("progress: {0} / {1} {2}", arg2, arg3, arg4);
        }

        /// <summary>
        /// Last status from ShowUpgradeStatus; ProcessMessage reads it to decide whether to show
        /// progress or install.
        /// </summary>
        private UpgradeStatus mCurUpgradeStatus;
        private void mUpgradeManager_ShowUpgradeStatus(object arg1, UpgradeStatus arg2)
        {
            this.mCurUpgradeStatus =arg2;
        }

        private void Application_ApplicationExit(object sender, EventArgs e)
        {
            // Stops the manager and removes the tray icon when the application ends, so the icon
            // does not stay in the tray.
            mUpgradeManager.Stop();
            notifyIconMain.Visible = false;
            notifyIconMain.Dispose();
        }

        /// <summary>
        /// 判断是否已有自升级进程在运行
        /// </summary>
        /// <returns></returns>
        private bool CheckHasAutoUpgrade()
        {
            var existed = false;
            var ProcessName = Process.GetCurrentProcess().ProcessName;
            var procList = Process.GetProcessesByName(ProcessName);
            // && binds tighter than ||: true when more than one process has this name, or when
            // /proc exists and some other process is a mono copy of this program.
            if (procList.Length > 1 || Directory.Exists("/proc") && Process.GetProcesses().Any(IsOtherMonoCopy))
            {
                existed = true;
            }
            return existed;
        }

        /// <summary>
        /// Mono 下其他副本的进程名是 mono（mono-sgen），按 /proc/&lt;pid&gt;/cmdline 中 mono 运行的程序集文件名识别
        /// </summary>
        private static bool IsOtherMonoCopy(Process process)
        {
            try
            {
                // /proc cmdline holds NUL-separated arguments; args[0] is the runtime, and the
                // first later argument not starting with "-" is taken as the assembly, e.g.
                // "mono-sgen --debug app.exe" gives "app.exe".
                string[] args = File.ReadAllText("/proc/" + process.Id + "/cmdline").Split('\0');
                string assembly = args.Skip(1).FirstOrDefault(a => !a.StartsWith("-"));
                // The assembly's file name is compared with this program's file name, ignoring
                // case, and the current process is excluded.
                return process.Id != Process.GetCurrentProcess().Id && Path.GetFileName(args[0]).StartsWith("mono") && assembly != null
                    && Path.GetFileName(assembly).Equals(Path.GetFileName(Application.ExecutablePath), StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                // Any failure, such as a process that has exited or an unreadable cmdline, counts
                // as not a copy.
                return false;
            }
        }

        /// <summary>
        /// 乱七八糟的一些东西
        /// </summary>
        private void SendUpgradeMessageForIpc()
        {
            // The keys here match those ProcessMessage looks for; values are sent as they are, and
            // the silent flag is sent as a bool.
            mProcessMessageSender = new ProcessMessageSender();
            var dict = new Dictionary<string, object>();
            dict.Add("UpgradeShowState", Arg.IsSilent);

            dict.Add("UserId", Arg.UserId);
            dict.Add("ChannelId", Arg.ChannelId);
            dict.Add("RegionId", Arg.RegionId);
            dict.Add("ClientVersionId", Arg.ClientVersionId);

            mProcessMessageSender.SendMessage(dict);
        }

        /// <summary>
        /// 监听其他的升级进程发送过来的升级指令
        /// </summary>
        private void ListeningUpgradeMessageForIpc()
        {
            // The listener gets ProcessMessage as its callback for each received dictionary.
            mProcessMessageListener = new ProcessMessageListener(ProcessMessage);
        }
        /// <summary>
        /// 让自升级能够响应外部的消息。 比如，检查升级，下载，安装升级。
        /// </summary>
        /// <param name="msg"></param>
        private void ProcessMessage(Dictionary<string, object> msg)
        {
            if (msg == null)
            {
                return;
            }

            // Defaults to false, so a message without UpgradeShowState, or with a value that
            // bool.TryParse cannot read, ends in non-silent mode.
            bool isSlient = false;
            if (msg.ContainsKey("UpgradeShowState"))
            {
                Logger.Logger.GetLogger(this).Info("UpgradeShowState:"+msg["UpgradeShowState"].ToString());
                bool.TryParse(msg["UpgradeShowState"].ToString(), out isSlient);
                // Each known key is written into CheckUpdateParam under its own spelling,
                // "ilikeit", "userid", "channelId" and so on, replacing an old value or adding a
                // new one.
                if (mUpgradeManager.CheckUpdateParam.ContainsKey("ilikeit"))
                {
                    // "ilikeit" is "1" when silent and "0" otherwise.
                    mUpgradeManager.CheckUpdateParam["ilikeit"] = isSlient ? "1" : "0";
                }
                else
                {
                    mUpgradeManager.CheckUpdateParam.Add("ilikeit", isSlient?"1":"0");
                }
            }

            if (msg.ContainsKey("UserId"))
            {
                if (mUpgradeManager.CheckUpdateParam.ContainsKey("userid"))
                {
                    mUpgradeManager.CheckUpdateParam["userid"] = msg["UserId"];
                }
                else
                {
                    mUpgradeManager.CheckUpdateParam.Add("userid", msg["UserId"]);
                }
                // The string form is also kept in Arg, so it matches the arguments this copy would
                // send itself.
                Arg.UserId = msg["UserId"].ToString();
            }
            if (msg.ContainsKey("ChannelId"))
            {
                if (mUpgradeManager.CheckUpdateParam.ContainsKey("channelId"))
                {
                    mUpgradeManager.CheckUpdateParam["channelId"] = msg["ChannelId"];
                }
                else
                {
                    mUpgradeManager.CheckUpdateParam.Add("channelId", msg["ChannelId"]);
                }
                Arg.ChannelId = msg["ChannelId"].ToString();
            }
            if (msg.ContainsKey("RegionId"))
            {
                if (mUpgradeManager.CheckUpdateParam.ContainsKey("regionId"))
                {
                    mUpgradeManager.CheckUpdateParam["regionId"] = msg["RegionId"];
                }
                else
                {
                    mUpgradeManager.CheckUpdateParam.Add("regionId", msg["RegionId"]);
                }
                Arg.RegionId = msg["RegionId"].ToString();
            }
            if (msg.ContainsKey("ClientVersionId"))
            {
                if (mUpgradeManager.CheckUpdateParam.ContainsKey("clientVersionId"))
                {
                    mUpgradeManager.CheckUpdateParam["clientVersionId"] = msg["ClientVersionId"];
                }
                else
                {
                    mUpgradeManager.CheckUpdateParam.Add("clientVersionId", msg["ClientVersionId"]);
                }
                Arg.ClientVersionId = msg["ClientVersionId"].ToString();
            }
            // Set after the parameters so that, when non-silent, the setter also sets ILikeIt to 1
            // before Reset.
            IsSilent = isSlient;
            mUpgradeManager.Reset();

            // 又分为下载中， 和下载完成
            if (this.mCurUpgradeStatus == UpgradeStatus.Upgrading)
            {
                if (!IsSilent)
                {
                    this.BeginInvoke(new MethodInvoker(() =>
                    {
                        notifyIconMain.ShowBalloonTip(1000, "", "正在下载更新", ToolTipIcon.Info);
                        this.mMainForm2.Show();
                    }));
                    
                }
            }
            else if (this.mCurUpgradeStatus == UpgradeStatus.AllDownloadFinished)
            {
                // A finished download installs at once, whatever the silent setting.
                installUpgrade();
            }


        }

        private void installUpgrade()
        {
            Logger.Logger.GetLogger(this).Debug("install");
            // InstallUpgrade runs on the calling thread; only hiding MainForm2 is queued to the
            // form's thread.
            mUpgradeManager.InstallUpgrade();
            this.BeginInvoke(new MethodInvoker(() =>
            {
                this.mMainForm2.Hide();
            }));
        }

        private void notifyIconMain_Click(object sender, EventArgs e)
        {
            // Clicking the tray icon toggles MainForm2's visibility.
            if (mMainForm2.Visible)
            {
                this.mMainForm2.Hide();
            }
            else
            {
                this.mMainForm2.Show();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // components owns the tray icon and context menu, so both are disposed with it.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The form is borderless, 0×0, fully transparent and out of the taskbar, so only the tray
        /// icon and MainForm2 are ever seen.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.notifyIconMain = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuInstallUpgrade = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // notifyIconMain
            // 
            this.notifyIconMain.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIconMain.Icon")));
            this.notifyIconMain.Click += new System.EventHandler(this.notifyIconMain_Click);
            // 
            // contextMenu
            // 
            this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuInstallUpgrade});
            this.contextMenu.Name = "contextMenu";
            this.contextMenu.Size = new System.Drawing.Size(125, 26);
            this.contextMenu.MouseClick += new System.Windows.Forms.MouseEventHandler(this.contextMenu_MouseClick);
            // 
            // menuInstallUpgrade
            // 
            this.menuInstallUpgrade.Name = "menuInstallUpgrade";
            this.menuInstallUpgrade.Size = new System.Drawing.Size(124, 22);
            this.menuInstallUpgrade.Text = "点击安装";
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(0, 0);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "MainForm";
            this.Opacity = 0D;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "MainForm";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.contextMenu.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
