using ClientUtils;
using WelraLix;
using Logger;
using MobileUtil2;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Tools;
using UiResource;
using UserLogin;
using System.Net.Sockets;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;


namespace VELRINIX.BLL
{
    /// <summary>
    /// 此类是所有FBS BLL的基类
    /// </summary>
    public abstract partial class VelrinixMainBLL : System.MarshalByRefObject
    {
        private void HandUninstallWindowsApp(string[] app_names)
        {
            ThreadPool.QueueUserWorkItem((o) =>
            {
                foreach (string uninstallAppName in app_names)
                {
                    DoExternalApplyKeepValue(uninstallAppName, "正在卸载");

                    bool uninstallSuccess = this.silentServiceImp.UninstallSystemApp(uninstallAppName);

                    DoExternalApplyKeepValue(uninstallAppName, uninstallSuccess ? "卸载成功" : "卸载失败");
                }
                this.DoCallJsExternalSuccess();
            });
        }

        #region CRM引导下载完成跳转助手到指定页面
        protected virtual void GotoYunji()
        {
            if (!ConfigService.EnableCloudCrmLogin)
            {
                return;
            }
            var executableDir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            ProcessStartInfo psi = new ProcessStartInfo(executableDir.Parent.FullName + "\\CrmPathSubmit\\CrmPathSubmit.exe");
            if (File.Exists(psi.FileName))
            {
                string type = string.Empty;
                type = Tools.ClientTypeTool.ClientTypeToClientTypeId(ClientUtils.VersionInfo.GetCurrentVersionInfo().ClientType);
                psi.Arguments = "-a 2 -p 19 -u " + loginInfo.UserInfo.operuserid + " -c " + loginInfo.UserInfo.channelid + " -r " + loginInfo.UserInfo.regionid + " -t " + type;
                psi.WindowStyle = ProcessWindowStyle.Hidden;
                Process.Start(psi);
            }
        }
        #endregion

        #region 加载用户皮肤资源

        /// <summary>
        /// 加载用户皮肤资源
        /// </summary>
        private void DoLoadUserTheme(string clientName, string themeName, string deviceType, string callbackStr)
        {
            ThreadPool.QueueUserWorkItem((o) =>
            {
                if (true)
                {
                    try
                    {
                        var vi = VersionInfo.GetCurrentVersionInfo();

                        if (vi.ClientTypeMode == Tools.ClientTypeMode.MobileAssistant_Baidu)
                        {
                            UiResourceManager.GetInstance().Guid = "eb46b35a-606f-458c-9ecb-8c0d71b422ab";
                        }
                        else if (vi.ClientTypeMode == Tools.ClientTypeMode.MikuAPP)
                        {
                            UiResourceManager.GetInstance().Guid = "245e14e6-8c67-4446-950c-7182cab721e0";
                        }
                        else
                        {
                            UiResourceManager.GetInstance().Guid = "46960625-3081-43b3-9b5f-d4afb9704731";
                        }
                        UiResourceManager.GetInstance().ProgramName = ClientUtils.VersionInfo.GetCurrentVersionInfo().Name;

                        int sucess = UiResourceManager.GetInstance().SetTheme(clientName, themeName, deviceType);

                        var values = new Dictionary<string, int>();
                        values.Add("sucess", sucess);
                        var paramStr = SuccessWithResult(true, values);
                        CallJs(callbackStr, paramStr);
                    }
                    catch (Exception ex)
                    {
                        Logger.Logger.GetLogger(this).Error("LncBrowser.DoLoadUserTheme", ex);
                    }
                }
            });
        }
        #endregion

        private void DoInvokeWithReport(string isWaitingInstall, string callback)
        {
            Action<List<NewTask>, object> func = delegate (List<NewTask> taskList, object error)
            {
                if (AppConfigurationSecurity.GetBoolValue("Aggregate"))
                {
                    return;
                }
                object[] parameters = new object[] { "" };
                if (error == null)
                {

                    var results = new Dictionary<string, List<string>>();
                    var succFoldIds = new List<string>();
                    var failFoldNames = new List<string>();
                    NewTask insertedTask = null;

                    foreach (var task in taskList)
                    {
                        task.SetDownloadStatus(NewTask.DownloadTaskStatus.DownloadSucceed);

                        this.PackageTaskManagerImp.InsertDownloadedTaskByExternalApp(0, task, out insertedTask);

                        if (insertedTask != null)
                        {
                            if (task.ID == insertedTask.ID)//去重成功，被成功添加（跟添加到下载完成列表下的做法不同，添加到下载完成列表之后无论是否去重成功组件都会应用对应的结果产品要求如此）
                            {
                                succFoldIds.Add(task.ID);
                            }
                            else
                            {
                                failFoldNames.Add(task.Name);
                            }
                        }
                        if (!string.IsNullOrEmpty(isWaitingInstall) && isWaitingInstall.Equals("false", StringComparison.OrdinalIgnoreCase))
                        {
                            task.SetInstallStatus(NewTask.InstallTaskStatus.InstallWaiting);
                            NewTask waitingTask;
                            this.PackageTaskManagerImp.AddWaitingInstallTaskByExternalApp(task, out waitingTask);
                        }
                    }

                    results.Add("succFoldIds", succFoldIds);
                    results.Add("failFoldNames", failFoldNames);
                    parameters[0] = SuccessWithResult(true, results);
                }
                else
                {
                    var results = new Dictionary<string, string>();
                    results.Add("message", error.ToString());
                    parameters[0] = SuccessWithResult(false, results);
                }
                CallJs(callback, parameters);
            };

            this.PackageTaskManagerImp.InvokeWithReport(func);
        }

        #region 读取TCP客户端消息
        private void StartReadTcpClient(TcpClient tcpClient)
        {
            NetworkStream clientStream = tcpClient.GetStream();
            Thread readThread = new Thread(() =>
            {
                byte[] buffer = new byte[4096];
                while (true)
                {
                    int readCount = 0;
                    try
                    {
                        readCount = clientStream.Read(buffer, 0, 4096);
                    }
                    catch
                    {
                        break;
                    }
                    if (readCount == 0)
                    {
                        return;
                    }
                    UTF8Encoding encoding = new UTF8Encoding();
                    string message = encoding.GetString(buffer, 0, readCount);
                    if (!string.IsNullOrEmpty(message))
                    {
                        HandleTcpClientMessage(message, tcpClient);
                    }
                }
            });
            readThread.IsBackground = true;
            readThread.Start();
        }
        #endregion

        #region 安装任务并向TCP客户端反馈安装状态
        private Action<List<NewTask>> CreateTcpClientInstallHandler(TcpClient tcpClient)
        {
            return (taskList) =>
            {
                if (AppConfigurationSecurity.GetBoolValue("Aggregate"))
                {
                    return;
                }
                string result = null;
                var resultData = new Dictionary<string, string>();
                if (taskList.Count > 0)
                {
                    try
                    {
                        NewTask task = taskList[0];
                        resultData.Add("", task.Name);
                        result = SuccessWithResult(true, resultData);
                        task.SetDownloadStatus(NewTask.DownloadTaskStatus.DownloadSucceed);
                        task.SetInstallStatus(NewTask.InstallTaskStatus.InstallWaiting);

                        NewTask waitingTask = null;
                        EventHandler<TaskArgs> installSucceeded = null;
                        EventHandler<TaskArgs> installFailed = null;
                        EventHandler<TaskArgs> installing = null;
                        EventHandler<TaskArgs> installWaiting = null;
                        Action removeInstallHandlers = null;

                        installSucceeded = (sender, args) =>
                        {
                            if (waitingTask != null && args.Task.ID == waitingTask.ID)
                            {
                                string message = "";
                                SendTcpClientMessage(message, tcpClient);
                                removeInstallHandlers();
                            }
                        };
                        installFailed = (sender, args) =>
                        {
                            if (waitingTask != null && args.Task.ID == waitingTask.ID)
                            {
                                string message = string.Format("{0}", args.Task.ErrorInfo);
                                SendTcpClientMessage(message, tcpClient);
                                removeInstallHandlers();
                            }
                        };
                        installing = (sender, args) =>
                        {
                            if (waitingTask != null && args.Task.ID == waitingTask.ID)
                            {
                                string message = string.Format("{0}", args.Task.InstallProgress);
                                SendTcpClientMessage(message, tcpClient);
                            }
                        };
                        installWaiting = (sender, args) =>
                        {
                            if (waitingTask != null && args.Task.ID == waitingTask.ID)
                            {
                                string message = string.Format("{0}", "");
                                SendTcpClientMessage(message, tcpClient);
                                this.PackageTaskManagerImp.InstallWaiting -= installWaiting;
                            }
                        };
                        removeInstallHandlers = () =>
                        {
                            this.PackageTaskManagerImp.InstallSucceeded -= installSucceeded;
                            this.PackageTaskManagerImp.InstallFailed -= installFailed;
                            this.PackageTaskManagerImp.Installing -= installing;
                        };

                        this.PackageTaskManagerImp.InstallSucceeded += installSucceeded;
                        this.PackageTaskManagerImp.InstallFailed += installFailed;
                        this.PackageTaskManagerImp.Installing += installing;
                        this.PackageTaskManagerImp.InstallWaiting += installWaiting;
                        this.PackageTaskManagerImp.AddWaitingInstallTaskByExternalApp(task, out waitingTask);

                        CallJs("", new object[] { result });
                    }
                    catch (Exception ex)
                    {
                        Logger.Logger.GetLogger(this).Error("", ex);
                    }
                }
            };
        }
        #endregion

        #region 跳转Root页面
        private void GotoRoot(string callback)
        {
            ThreadPool.QueueUserWorkItem((o) =>
            {
                NewAndroidConnection.KingRoot.Instance.AbortRoot(result =>
                {
                    DoApply(callback, new object[] { result });

                    DoWhoseApply("RootResult", "RootResult", new object[] { result });
                });
            });
        }

        private void GotoUnRoot(string callback)
        {
            ThreadPool.QueueUserWorkItem((o) =>
            {
                NewAndroidConnection.KingRoot.Instance.UnRoot(unrootsuccess =>
                {
                    bool isRoot = this.silentServiceImp.InitRoot();
                    DoApply(callback, new object[] { !isRoot });

                    DoWhoseApply("silentApplyResult", "silentApplyResult", new object[] { !isRoot });
                });
            });
        }

        #endregion

        #region 获取ROOT权限

        /// <summary>
        /// 获取ROOTOO
        /// </summary>
        /// <param name="callback"></param>
        private void GetRoot(string callback)
        {
            ThreadPool.QueueUserWorkItem((o) =>
            {
                bool isRoot = this.silentServiceImp.InitRoot();
                DoApply(callback, new object[] { isRoot });

                DoWhoseApply(isRoot ? "silentApplyResult" : "initNormalRootFail", "silentApplyResult", new object[] { isRoot });
            });
        }
        #endregion

        #region 获取Countly配置信息
        private void DoGetGlobalParams(string callback)
        {
            ThreadPool.QueueUserWorkItem((o) =>
            {
                if (AppConfigurationSecurity.GetBoolValue("Aggregate"))
                {
                    return;
                }
                string appKey = CountlySDK.Countly.AppKey;
                string deviceId = CountlySDK.Countly.DeviceId;
                string serverUrl = CountlySDK.Countly.ServerUrl;
                string appVersion = CountlySDK.Countly.AppVersion;

                DoApply(callback, new object[] { appKey, deviceId, serverUrl, appVersion });

                DoWhoseApply("silentApplyResult", "silentApplyResult", new object[] { appKey, deviceId, serverUrl, appVersion });
            });
        }
        #endregion
    }

    #region 监听ProcessMessageListener类，用于中静默服务转发消息至Fbs. 以及相关变量定义
    public class ProcChannel : System.MarshalByRefObject, IProcChannel
    {
        public delegate void MessageDictionaryEventHandler(Dictionary<string, object> message);
        public static MessageDictionaryEventHandler OnReceiveMessageDictionary;

        public void SendMessage(Dictionary<string, object> message)
        {
            if (OnReceiveMessageDictionary != null)
                OnReceiveMessageDictionary(message);
        }

        public override System.Object InitializeLifetimeService()
        {
            return (null);
        }
    }

    public class ProcessMessageListener
    {
        public ProcessMessageListener(Action<Dictionary<string, object>> messageDictionaryHandling, string channelName)
        {
            this.messageDictionaryHandling = messageDictionaryHandling;

            ProcChannel.OnReceiveMessageDictionary = ReceiveMessageDictionary;
            IpcChannel channel = new IpcChannel(channelName);
            ChannelServices.RegisterChannel(channel, (object)channel is ISecurableChannel);
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(ProcChannel), "ProcChannel", WellKnownObjectMode.SingleCall);
        }

        public void ReceiveMessageDictionary(Dictionary<string, object> message)
        {
            if (messageDictionaryHandling != null)
                messageDictionaryHandling(message);
        }

        private Action<Dictionary<string, object>> messageDictionaryHandling;
    }

    public class ProcessMessageSender
    {
        private IProcChannel procChannel;
        private object sendLock;

        public ProcessMessageSender(string channelName)
        {
            sendLock = new object();
            try
            {
                IpcChannel channel = new IpcChannel("");
                ChannelServices.RegisterChannel(channel, true);
                procChannel = (IProcChannel)Activator.GetObject(typeof(IProcChannel), string.Concat("", channelName, ""));
            }
            catch (Exception ex)
            {
                Logger.Logger.GetLogger(this).Error(ex);
            }
        }

        public bool SendMessage(Dictionary<string, object> message)
        {
            bool sent = false;
            if (procChannel != null)
            {
                try
                {
                    lock (sendLock)
                    {
                        procChannel.SendMessage(message);
                        sent = true;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Logger.GetLogger(this).Error(ex);
                }
            }
            else
            {
                Logger.Logger.GetLogger(this).Info("");
            }
            return sent;
        }
    }
    #endregion
}
