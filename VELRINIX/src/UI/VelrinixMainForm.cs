using System;
using System.Windows.Forms;
using CefSharp.WinForms;
using VELRINIX.View;

namespace VELRINIX.UI
{
    /// <summary>
    /// 主窗口：承载HTML页面的浏览器、托盘图标，以及页面调用的VelrinixMainView
    /// </summary>
    public class VelrinixMainForm : Form
    {
        /// <summary>
        /// 页面绑定VelrinixMainView时使用的名字
        /// </summary>
        public const string JsObjectName = "velrinixMainView";

        /// <summary>
        /// 显示页面的浏览器
        /// </summary>
        public ChromiumWebBrowser webBrowser;

        /// <summary>
        /// 托盘图标
        /// </summary>
        public NotifyIcon notifyIcon;

        /// <summary>
        /// 页面初始化完成之前为true
        /// </summary>
        public bool syncWhoseApply = true;

        private VelrinixMainView mView;

        public VelrinixMainForm(string pageAddress, ClientUtils.BeginHttpGetHandler beginHttpGet)
        {
            Text = "VELRINIX";
            webBrowser = new ChromiumWebBrowser(pageAddress);
            webBrowser.Dock = DockStyle.Fill;
            Controls.Add(webBrowser);
            webBrowser.AllowDrop = true;
            webBrowser.DragEnter += (sender, e) => e.Effect = DragDropEffects.Copy;
            webBrowser.DragDrop += (sender, e) => CefDependency.CefWrapper.GetInstance().Drop((string[])e.Data.GetData(DataFormats.FileDrop));

            notifyIcon = new NotifyIcon();
            notifyIcon.Text = Text;
            notifyIcon.Click += (sender, e) => Show();

            mView = new VelrinixMainView(this, beginHttpGet);
            webBrowser.RegisterJsObject(JsObjectName, mView);
            Load += (sender, e) => mView.Init();
            FormClosed += (sender, e) => mView.VelrinixMainFormClosed();
        }
    }
}
