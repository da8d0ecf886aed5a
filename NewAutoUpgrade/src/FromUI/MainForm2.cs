using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace NewAutoUpgrade.FromUI
{
    /// <summary>
    /// 升级进度窗口：下载进度、下载完成或失败。关闭只是隐藏，托盘图标可再次打开
    /// </summary>
    public class MainForm2 : Form
    {
        /// <summary>
        /// 升级管理，由 MainForm 设置
        /// </summary>
        public UpgradeManager mUpgradeManager;

        private Label labelStatus;
        private ProgressBar progressBarDownload;

        public MainForm2()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 显示一个升级包的下载进度（可在任意线程调用）
        /// </summary>
        public void ShowUpgradeProgress(object sender, long already, long total, string name)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() => ShowUpgradeProgress(sender, already, total, name)));
                return;
            }
            int percent = total > 0 ? (int)Math.Min(100, already * 100 / total) : 0;
            labelStatus.Text = string.Format("正在下载更新 {0}: {1}%", name, percent);
            progressBarDownload.Value = percent;
        }

        /// <summary>
        /// 显示下载完成（可在任意线程调用）
        /// </summary>
        public void ShowDownloadUpgradeFinished()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(ShowDownloadUpgradeFinished));
                return;
            }
            labelStatus.Text = "已下载完成";
            progressBarDownload.Value = 100;
        }

        /// <summary>
        /// 显示下载失败（可在任意线程调用）
        /// </summary>
        public void ShowDownloadUpgradeFailed()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(ShowDownloadUpgradeFailed));
                return;
            }
            labelStatus.Text = "下载更新失败";
        }

        private void MainForm2_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }

        private void InitializeComponent()
        {
            this.labelStatus = new System.Windows.Forms.Label();
            this.progressBarDownload = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // labelStatus
            // 
            this.labelStatus.Location = new System.Drawing.Point(12, 15);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new System.Drawing.Size(336, 18);
            this.labelStatus.Text = "正在检查更新";
            // 
            // progressBarDownload
            // 
            this.progressBarDownload.Location = new System.Drawing.Point(12, 40);
            this.progressBarDownload.Name = "progressBarDownload";
            this.progressBarDownload.Size = new System.Drawing.Size(336, 20);
            // 
            // MainForm2
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(360, 72);
            this.Controls.Add(this.labelStatus);
            this.Controls.Add(this.progressBarDownload);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MainForm2";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "升级";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm2_FormClosing);
            this.ResumeLayout(false);
        }
    }
}
