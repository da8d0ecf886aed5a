using System;
using System.Configuration;
using System.Net;
using System.Text;
using System.Windows.Forms;
using VELRINIX.UI;

namespace VELRINIX
{
    /// <summary>
    /// 主程序：显示等待窗口和主窗口
    /// </summary>
    public class Program
    {
        private static readonly Program mInstance = new Program();

        public static Program GetInstance()
        {
            return mInstance;
        }

        /// <summary>
        /// 是否使用新的手机连接方式
        /// </summary>
        public bool IsUsingNewConn { get; set; }

        /// <summary>
        /// 程序入口（参数：-runfrom 来源 -bootstart）
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Logger.Logger.GetLogger(typeof(Program)).Info("启动：" + string.Join(" ", args));

            WaitingWindow.GetInstance().Show();
            string pageAddress = ConfigurationManager.AppSettings["pageAddress"] ?? "about:blank";
            Application.Run(new VelrinixMainForm(pageAddress, GetInstance().BeginHttpGet));
        }

        /// <summary>
        /// 页面的HTTP GET：结果或错误交给info
        /// </summary>
        private void BeginHttpGet(string url, Action<object, string> info)
        {
            WebClient client = new WebClient();
            client.Encoding = Encoding.UTF8;
            client.DownloadStringCompleted += (sender, e) =>
            {
                info(e.Error, e.Error == null ? e.Result : null);
                client.Dispose();
            };
            client.DownloadStringAsync(new Uri(url));
        }
    }
}
