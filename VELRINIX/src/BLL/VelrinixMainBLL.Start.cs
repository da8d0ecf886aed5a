using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ClientUtils.CustomAppUtils;
using Tools;
using Tools.AppInfoUtils;

namespace VELRINIX.BLL
{
    /// <summary>
    /// 启动时订阅的事件处理、TCP连接和页面对话框的保护
    /// </summary>
    public abstract partial class VelrinixMainBLL
    {
        private ProcessMessageListener mProcessMessageListener;

        /// <summary>
        /// 手机的完整信息读到后，重新把手机信息发给页面
        /// </summary>
        private void mVelrinixClient_OnFullPhoneDesGot(object sender, EventArgs e)
        {
            CheckMobileConnected();
        }

        /// <summary>
        /// 拖到窗口上的文件：作为自定义应用转成已下载完的任务，加入下载完成列表
        /// </summary>
        private void VELRINIXMainForm_DragDrop(object sender, CefDependency.CefWrapper.DragDropEventArgs e)
        {
            Logger.Logger.GetLogger(this).Info("拖入文件：" + string.Join(";", e.Files));
            CustomAppManager.Instance.AppToTask(new List<string>(e.Files), mAppSavePath, (tasks, error) =>
            {
                foreach (NewTask task in tasks)
                {
                    task.SetDownloadStatus(NewTask.DownloadTaskStatus.DownloadSucceed);
                    mTaskManager.AddDownloadedTask(task);
                }
            });
        }

        /// <summary>
        /// 本机TCP连接：外部程序发来应用包路径，助手安装到手机并反馈安装状态
        /// （端口：设置TcpLinkPort，没有时由系统分配）
        /// </summary>
        private void InitTcpLink()
        {
            string port = ConfigurationManager.AppSettings["TcpLinkPort"];
            if (!string.IsNullOrEmpty(port))
            {
                mTcpLinkPort = int.Parse(port);
            }
            myListener = new TcpListener(IPAddress.Loopback, mTcpLinkPort);
            myListener.Start();
            mTcpLinkPort = ((IPEndPoint)myListener.LocalEndpoint).Port;
            Logger.Logger.GetLogger(this).Info("TCP连接端口：" + mTcpLinkPort);
            myThread = new Thread(() =>
            {
                while (true)
                {
                    TcpClient tcpClient;
                    try
                    {
                        tcpClient = myListener.AcceptTcpClient();
                    }
                    catch (SocketException)
                    {
                        return;
                    }
                    lock (TcpClients)
                    {
                        TcpClients[TcpClients.Count] = tcpClient;
                    }
                    StartReadTcpClient(tcpClient);
                }
            });
            myThread.IsBackground = true;
            myThread.Start();
        }

        /// <summary>
        /// 接收静默服务转发来的消息（IPC通道：设置 ProcessMessageChannel，默认 VELRINIXProcChannel，
        /// 地址 ipc://通道名/ProcChannel）
        /// </summary>
        private void StartProcessMessageListener()
        {
            string channelName = ConfigurationManager.AppSettings["ProcessMessageChannel"] ?? "VELRINIXProcChannel";
            try
            {
                mProcessMessageListener = new ProcessMessageListener(ProcessMessage, channelName);
                Logger.Logger.GetLogger(this).Info("消息通道：" + channelName);
            }
            catch (Exception ex)
            {
                Logger.Logger.GetLogger(this).Error("消息通道打开失败：" + channelName, ex);
            }
        }

        /// <summary>
        /// 静默服务的消息 {"method": 方法名, "args": 参数数组}：按名调用本对象的方法（同页面的 __AsyncInvoke）
        /// </summary>
        private void ProcessMessage(Dictionary<string, object> message)
        {
            object method;
            object args;
            if (message == null || !message.TryGetValue("method", out method))
            {
                return;
            }
            message.TryGetValue("args", out args);
            Dictionary<string, object> result = CallThisFunction(Convert.ToString(method), args as object[] ?? new object[0]);
            Logger.Logger.GetLogger(this).Info("消息 " + method + "：" + result["result"]);
        }

        /// <summary>
        /// TCP客户端的消息是一个应用包的路径
        /// </summary>
        private void HandleTcpClientMessage(string message, TcpClient tcpClient)
        {
            string appPath = message.Trim();
            ApkOrIpaInfo appInfo = CustomAppManager.Instance.GetAppInfo(appPath);
            if (appInfo == null)
            {
                Logger.Logger.GetLogger(this).Info("TCP客户端发来的不是可读的应用包：" + appPath);
                return;
            }
            CustomAppManager.Instance.AppToTask(appInfo, mAppSavePath, CreateTcpClientInstallHandler(tcpClient));
        }

        private void SendTcpClientMessage(string message, TcpClient tcpClient)
        {
            byte[] buffer = Encoding.UTF8.GetBytes(message + "\n");
            try
            {
                tcpClient.GetStream().Write(buffer, 0, buffer.Length);
            }
            catch (Exception ex)
            {
                Logger.Logger.GetLogger(this).Error("TCP客户端消息发送失败", ex);
            }
        }

        /// <summary>
        /// 外部应用的状态交给页面
        /// </summary>
        private void DoExternalApplyKeepValue(string name, string value)
        {
            DoWhoseApply("External", "KeepValue", new object[] { name, value });
        }

        private void DoCallJsExternalSuccess()
        {
            DoWhoseApply("External", "Success", new object[] { true });
        }

        /// <summary>
        /// 对话框只能在界面（STA）线程上打开
        /// </summary>
        private bool ProtectForm()
        {
            return Thread.CurrentThread.GetApartmentState() == ApartmentState.STA;
        }

        /// <summary>
        /// 上报登录：登录的用户和当前手机
        /// </summary>
        private void ReportLoginInfo(UserLogin.LoginInfo loginInfo)
        {
            Tools.ReportObject report = new Tools.ReportObject(GetType().Namespace, Tools.EventSiteTool.VELRINIX_START_LOGIN_INFORMATION, mVelrinixClient.CurMobileInfo);
            report.ResultTime = DateTime.Now;
            report.ResultId = loginInfo.UserInfo.operuserid;
            report.ResultInfo = loginInfo.UserInfo.username;
            Tools.ReportTool.getInstance().WriteReportObject(report);
        }

        /// <summary>
        /// 关闭安装包解析程序
        /// </summary>
        private void CloseApkIpaInstaller_send()
        {
            foreach (Process process in Process.GetProcessesByName("ApkIpaInstaller"))
            {
                process.Kill();
            }
        }
    }
}
