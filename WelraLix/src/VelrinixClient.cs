/*
 * Tracks one connected phone at a time and exposes phone operations through a single shared client
 * object. The add handler stores the new phone under a lock and hands it to the uninstaller, the
 * install task manager, the silent manager and the mobile info. The remove handler hands them null
 * or stops them again. Public operations read that current phone; most require an AndroidMobile
 * through GetMobOrErrMsg and report failure as a false result with an error message, an
 * InvalidOperationException, or an onDone callback. For Android phones, the installed-package JSON
 * is fetched on a pool thread and given to the install and silent managers, and TCP tunnel success
 * starts the file upload manager and raises TcpTunnelSuccessed.
 */
using ClientUtils;
using MobileUtil2;
using MobileManagerUtil;
using System;
using NewAndroidConnection;
using NewAndroidConnectionGui;
using System.Windows.Forms;
using Tools;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using SolidTaskUtils;
using Logger;
using System.Reflection;
using MobileBaseLib;
using WebDataType;
using TcpTunnelLibrary;
using SilentUtils;
using System.IO;
using FileManager;
using TaskManagerUtils;
using AssistantDataProvider;

/// <summary>
/// 对外提供接口类，sdk交互类
/// 这个类提供SDK 的接口函数。对外的接口能力，尽量都记录在此类。
/// 
/// VelrinixClient   SDK接口类
///               |
///               |
///    ------------------------
///    |      |       |       |
///    |      |       |       |
///   模块1  ... 模块2 ... 模块n  V1.3版本只有fileManager、silentManager两个模块
/// 
/// </summary>
namespace WelraLix
{
    /// <summary>
    /// Fbs的客户端
    /// </summary>
    public partial class VelrinixClient
    {
        /// <summary>
        /// Shared instance, created on the first GetInstance call; Destroy does not clear it.
        /// </summary>
        private static VelrinixClient Instance;

        /// <summary>
        /// The phone being served. Only the add and remove handlers assign it, both under
        /// mobHandleLocker; the public methods read it without taking the lock and check its
        /// runtime type before use.
        /// </summary>
        private MobileUtil2.Mobile curMobile;

        private VelrinixSetting velrinixSetting;

        /// <summary>
        /// Serialises the add and remove handlers so a removal cannot interleave with the attach
        /// sequence for a newly added phone.
        /// </summary>
        private object mobHandleLocker;

        private Tools.ClientTypeMode clientType;

        /// <summary>
        /// Started with the phone on add, stopped on removal, and fed the installed-package JSON in
        /// between.
        /// </summary>
        private SilentUtils.SilentManager SilentManager;

        /// <summary>
        /// Started when a TCP tunnel succeeds and stopped when an Android phone is removed.
        /// </summary>
        private FileManager.FileUploadManager FileUploadManager;

        /// <summary>
        /// Install task manager returned by GetTaskManager; on add it gets the phone and is
        /// started, and on removal it is stopped and its phone set to null.
        /// </summary>
        private SolidTaskUtils.TaskManager InstallManager;

        /// <summary>
        /// Written by the pool-thread work item queued in the add handler; holds the package JSON
        /// last read from an Android phone.
        /// </summary>
        private string installedPackageJson;

        /// <summary>
        /// Backing field of CurMobileInfo; bound to the phone on add and marked
        /// WAITINGFORCONNECTION on removal before OnMobileRemove fires.
        /// </summary>
        private VelrinixMobileInfo curMobile2Info;

        private ModuleManager module;

        /// <summary>
        /// 手机插入事件
        /// </summary>
        public MobileStatusChangeEventHandler OnMobileAdd;

        /// <summary>
        /// 手机拔出事件
        /// </summary>
        public MobileStatusChangeEventHandler OnMobileRemove;

        /// <summary>
        /// 手机状态变化的委托
        /// </summary>
        public delegate void MobileStatusChangeEventHandler(object sender, MobileArgs e);

        /// <summary>
        /// 发起Http Get请求的委托
        /// </summary>
        public delegate void OnBeginHttpGetHandler(string url, System.Action<object, string> info);

        /// <summary>
        /// 数据库连接失败的委托
        /// </summary>
        public delegate void OnDatabaseConnectFailed();

        /// <summary>
         /// 获取实例
         /// </summary>

        public static VelrinixClient GetInstance(ClientUtils.BeginHttpGetHandler onBeginHttpGet, VersionInfo versionInfo, bool isOpenIphone = true)
        {
            // Creation takes no lock. Only the first caller's arguments build the instance; on
            // later calls the arguments are not used and the existing instance is returned.
            if (Instance == null)
            {
                Instance = new VelrinixClient(onBeginHttpGet, versionInfo, isOpenIphone);
            }

            return Instance;
        }

        /// <summary>
        /// 当手机连接成功后需要获取手机的完整的描述，完成的描述指的是，包括手机的内存/外存的大小，手机的分辨率等等。
        /// </summary>
        public event EventHandler OnFullPhoneDesGot;

        /// <summary>
        /// 模块管理器
        /// </summary>
        public ModuleManager Module { get { return module; } internal set { module = value; } }

        /// <summary>
        /// 获取Fbs配置文件的control，用于向这个contrl订阅配置文件读取的事件。
        /// </summary>
        public VelrinixSetting GetVelrinixSetting()
        {
            // This returns the VelrinixSetting singleton, not the velrinixSetting field.
            return VelrinixSetting.GetInstance();
        }

        /// <summary>
        /// 获取任务管理器，任务管理器用于管理从网络下载的文件。
        /// </summary>
        public SolidTaskUtils.TaskManager GetTaskManager()
        {
            // Returns the same manager that the add handler binds to each new phone and the remove
            // handler stops, so a caller's reference stays valid across reconnects.
            return InstallManager;
        }

        /// <summary>
        /// 获取文件上传管理器
        /// </summary>
        public FileManager.FileUploadManager GetFileUploadManager()
        {
            return FileUploadManager;
        }

        /// <summary>
        /// 设置Apk安装位置
        /// </summary>
        /// <param name="apkInstallLocation">设置apk安装位置</param>
        public void SetApkInstallLocation(ApkInstallLocationMode apkInstallLocation)
        {
            // The same location is pushed to two separate installer singletons, so both install
            // paths follow one setting.
            InstallerManagerUtils.InstallerManager.GetInstance().SetApkInstallLocation(apkInstallLocation);
            DownloadAndInstallManager.GetInstance().SetApkInstallLocation(apkInstallLocation);
        }

        /// <summary>
        /// 获取静默安装卸载管理器，用于管理手机中的静默任务。
        /// </summary>
        public SilentManager GetSilentManager()
        {
            return SilentManager;
        }

        /// <summary>
        /// 便利所有应用的函数的回调
        /// </summary>
        /// <param name="json">传递的参数</param>
        public delegate void GetAppsInstalledPackageJsonCallback(string json);

        /// <summary>
        /// 获取所有手机中所有已经安装应用的包名
        /// 这个函数，在连接新武器Android助手成功后调用。保证能获取到已安装应用的包名
        /// </summary>
        public void GetPackageNameJson(GetAppsInstalledPackageJsonCallback callback)
        {
            // 判断当前手机的类型
            if (curMobile != null)
            {
                // With no current phone, or a phone that is neither Android nor iPhone, the
                // callback is never invoked. In both branches it runs on a thread-pool thread, not
                // on the caller's thread.
                if (curMobile is AndroidMobile)
                {
                    var androidMob = curMobile as AndroidMobile;
                    // 获取已经安装的包名
                    ThreadPool.QueueUserWorkItem((obj) =>
                    {
                        string json = androidMob.GetInstalledAppPackageJson();
                        callback(json);
                    });
                }
                else if (curMobile is IphoneMobile)
                {
                    var iphoneMobile = curMobile as IphoneMobile;
                    // 获取已经安装的包名
                    ThreadPool.QueueUserWorkItem((obj) =>
                    {
                        // The iPhone query takes its own callback type; this wrapper only relays
                        // the JSON to the caller's callback.
                        iphoneMobile.GetPackagesName(new MobileUtil2.GetAppsInstalledPackageJsonCallback((string json) =>
                        {
                            callback(json);
                        }));
                    });
                }
            }

        }


        /// <summary>
        /// 获取当前手机APP的信息
        /// </summary>
        public VelrinixMobileInfo CurMobileInfo { get { return curMobile2Info; } internal set { curMobile2Info = value; } }

        /// <summary>
        /// 以json字符串的形式返回当前手机中已经安装应用的包名
        /// </summary>
        /// <param name="mob"></param>
        /// <returns></returns>
        private string GetInstalledAppPackageJsonOld(AndroidMobile mob)
        {
            // Reads through GetInstalledAppPackage, not the GetInstalledAppPackageJson call used
            // by GetPackageNameJson. Its result is what the add handler hands to the install and
            // silent managers.
            string json = string.Empty;
            json = mob.GetInstalledAppPackage();

            return json;
        }

        /// <summary>
        /// 手机连接信息的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mobileManager_TCPConnected(object sender, EventArgs e)
        {
            // The connection wizard is started only when the event carries a phone; otherwise the
            // missing ADB connection is only logged.
            MobileEventArgs args = e as MobileEventArgs;
            if (args.Mobile != null)
            {
                //启动ADB连接向导
                HtmlConnectionWizard.GetInstance().StartConnectionWizard(args.Mobile);
            }
            else
            {
                Logger.Logger.GetLogger(this).Info("手机ADB的连接未成功，暂不启动连接向导");
            }
        }

        /// <summary>
        /// 手机插入的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mobileManager_MobileAdd(object sender, EventArgs e)
        {
            MobileManager mgr = (MobileManager)sender;
            MobileEventArgs arg = (MobileEventArgs)e;

            if (arg.Mobile != null)
            {
                // Order matters inside the lock. curMobile is set first, then the uninstaller,
                // installer, silent manager and mobile info are bound, so OnMobileAdd subscribers
                // already see the new phone in CurMobileInfo.
                lock (mobHandleLocker)
                {
                    curMobile = arg.Mobile;
                    ClientUtils.Uninstaller.GetInstance().SetMobile(curMobile);
                    InstallManager.SetMobile(curMobile);
                    InstallManager.StartInstaller();
                    SilentManager.Start(curMobile);
                    CurMobileInfo.SetCurrentMobile(curMobile);

                    if (OnMobileAdd != null)
                    {
                        Logger.Logger.GetLogger(this).Info("触发OnMobileAdd事件");
                        MobileArgs argument = new MobileArgs(CurMobileInfo);
                        Logger.Logger.GetLogger(this).Info("开始触发OnMobileAdd事件");
                        // Subscribers run synchronously while mobHandleLocker is held, so a
                        // removal event waits until they return.
                        OnMobileAdd(this, argument);
                    }
                    else
                    {
                        Logger.Logger.GetLogger(this).Info("不存在OnMobileAdd事件，不触发");
                    }

                    Logger.Logger.GetLogger(this).Info("finish mgr_MobileAdd");

                    if (curMobile is AndroidMobile)
                    {
                        var mobile = curMobile as AndroidMobile;
                        // The phone's own full-description event is forwarded through
                        // MobileOnFullPhoneDesGot to this client's OnFullPhoneDesGot.
                        mobile.OnFullPhoneDesGot += new EventHandler(MobileOnFullPhoneDesGot);

                        // The package query runs on a pool thread and may finish after the lock is
                        // released. It writes the JSON to installedPackageJson and to both
                        // managers once it returns.
                        ThreadPool.QueueUserWorkItem((param0) =>
                        {
                            string json = string.Empty;
                            json = GetInstalledAppPackageJsonOld(mobile);
                            installedPackageJson = json;
                            InstallManager.SetInstalledString(json);
                            SilentManager.SetInstalledString(json);
                        });

                        // 建立TCP隧道
                        if (mobile.TcpTunnel.IsConnected)
                        {
                            // If the tunnel is already connected, the success handler is called
                            // directly with the connected port, because the subscription below
                            // only sees successes raised after it is attached.
                            SuccessEventArgs eArgs = new SuccessEventArgs();
                            eArgs.Port = mobile.TcpTunnel.connectedPort;

                            OnMobileTcpTunnelSuccessed(mobile.TcpTunnel, eArgs);
                        }
                        // Later tunnel successes go through the same handler, which restarts the
                        // upload manager and raises TcpTunnelSuccessed again.
                        mobile.TcpTunnel.Successed += new EventHandler<SuccessEventArgs>(OnMobileTcpTunnelSuccessed);
                    }
                }
            }
            else
            {
                Logger.Logger.GetLogger(this).Info("插入的手机为空");
            }
        }

        /// <summary>
        /// TCP隧道建立成功的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMobileTcpTunnelSuccessed(object sender, SuccessEventArgs e)
        {
            // 启动推送客户端
            FileUploadManager.IsConnected = true;
            // IsConnected is set before Start; removal of an Android phone does the reverse,
            // clearing the flag before Stop.
            FileUploadManager.Start();

            // 触发TcpTunnelSuccessed
            OnTcpTunnelSuccessedChanged(e);
        }

        /// <summary>
        /// TCP隧道建立成功
        /// </summary>
        public event EventHandler<SuccessEventArgs> TcpTunnelSuccessed;

        private void OnTcpTunnelSuccessedChanged(SuccessEventArgs e)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot turn the call into a null invocation.
            EventHandler<SuccessEventArgs> TmpSuccessed = TcpTunnelSuccessed;
            if (TmpSuccessed != null)
            {
                TmpSuccessed(this, e);
            }
        }

        /// <summary>
        /// 手机拔出的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mobileManager_MobileRemove(object sender, EventArgs e)
        {
            MobileManager mgr = (MobileManager)sender;
            MobileEventArgs arg = (MobileEventArgs)e;

            lock (mobHandleLocker)
            {
                // Teardown happens only when the removed device has the same MobileInstId as the
                // current phone; removal events for any other device leave everything untouched.
                if (curMobile != null && curMobile.PhoneDes.MobileInstId == arg.Mobile.PhoneDes.MobileInstId)
                {
                    try
                    {
                        // The status is changed before OnMobileRemove fires, so subscribers
                        // receive info already marked as waiting for connection.
                        CurMobileInfo.Connectstatu = VelrinixMobileInfo.ConnectStatus.WAITINGFORCONNECTION;
                        if (OnMobileRemove != null)
                        {
                            Logger.Logger.GetLogger("VelrinixClient").Info("触发OnMobileRemove事件" + CurMobileInfo.DeviceName);
                            MobileArgs argument = new MobileArgs(CurMobileInfo);
                            OnMobileRemove(this, argument);
                        }


                        // Android only. This mirrors OnMobileTcpTunnelSuccessed: the upload flag
                        // is cleared, the upload manager stopped and the phone's tunnel closed.
                        if (curMobile is AndroidMobile)
                        {
                            FileUploadManager.IsConnected = false;
                            Logger.Logger.GetLogger("VelrinixClient").Info("参数IsConnected为false");
                            FileUploadManager.Stop();
                            Logger.Logger.GetLogger("VelrinixClient").Info("停止推送客户端");
                            (curMobile as AndroidMobile).TcpTunnel.Close();
                        }

                        // Each manager is detached in turn. The uninstaller loses its phone, and
                        // the silent manager is stopped and its package JSON cleared.
                        ClientUtils.Uninstaller.GetInstance().SetMobile(null);
                        Logger.Logger.GetLogger("VelrinixClient").Info("卸载器的模拟器设定为空");
                        SilentManager.Stop();
                        Logger.Logger.GetLogger("VelrinixClient").Info("静默安装停止");
                        SilentManager.SetInstalledString(null);
                        Logger.Logger.GetLogger("VelrinixClient").Info("从静默安装客户端中移除已安装应用的Json信息");

                        // The installer is stopped before its phone is set to null, the reverse of
                        // the add order, and its package JSON is cleared last.
                        InstallManager.StopInstaller();
                        InstallManager.SetMobile(null);
                        Logger.Logger.GetLogger("VelrinixClient").Info("安装任务器停止任务");
                        InstallManager.SetInstalledString(null);

                        // Cleared only after every step above succeeds. If one of them throws, the
                        // catch below logs the exception and curMobile keeps the old phone.
                        curMobile = null;

                        Logger.Logger.GetLogger("VelrinixClient").Info("FinishMgr_MobileRemove");
                    }
                    catch (Exception ex)
                    {
                        Logger.Logger.GetLogger(this).Error("移除所有模拟器，发生异常，错误信息如下",ex);
                    }
                }
            }
        }


        /// <summary>
        /// 转换产品型号
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private string ConvertType(string type)
        {
            // Maps the three category labels to app, sys and game wrapped in dashes, e.g. 游戏 gives
            // "-game-". Any other value, null included, matches no case and yields plain "app"
            // without dashes.
            string typetemp = null;
            switch (type)
            {
                case "应用":
                    typetemp = "app";
                    break;
                case "系统":
                    typetemp = "sys";
                    break;
                case "游戏":
                    typetemp = "game";
                    break;
            }

            if (string.IsNullOrEmpty(typetemp))
            {
                return "app";
            }
            else
            {
                return string.Format("-{0}-", typetemp);
            }
        }
        /// <summary>
        /// 打开文件夹
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public bool OpenResPath(string type, out string errMsg)
        {

            // 是否是安卓手机
            AndroidMobile mob = GetMobOrErrMsg(out errMsg);
            // On failure GetMobOrErrMsg has already filled errMsg, so it is returned as is.
            if (mob == null)
            {
                return false;
            }

            // 手机启动ftp成功后开启ftp连接
            if (mob.startFtp())
            {
                // 通过ftp打开文件夹
                FtpTool.OpenFtpByExplorer(ConvertType(type));
                // Reached only after the phone reports its FTP service started; the explorer is
                // opened on the folder name from ConvertType(type).
                errMsg = null;
                return true;
            }
            else
            {
                errMsg = "手机启动ftp失败，不能访问文件夹！";
                return false;
            }
        }


        /// <summary>
        /// 显示手机上的所有应用
        /// type=="sys"，系统软件
        /// type=="user"，用户软件
        /// type=="all"，全部软件
        /// 显示所有应用，等价于ListApps("all")
        /// </summary>
        /// <param name="type">应用类型，取值为"all"或者"sys"或者"user"，分别表示列出所有应用、列出系统应用和列出用户应用</param>
        public void ListMobileApps(string type, System.Action<bool, object> onDone)
        {
            // A null curMobile also fails both type tests, so it is reported through onDone as an
            // invalid terminal rather than throwing.
            if (!(this.curMobile is AndroidMobile) && !(this.curMobile is IphoneMobile))
            {
                string msg = "非法的手机终端";
                onDone(false, msg);
                return;
            }

            // A false return from ListApps is reported here with a generic message; otherwise
            // reporting is left to ListApps through the same onDone.
            if (!this.curMobile.ListApps(type, onDone))
            {
                string msg3 = "执行发生未知错误";
                onDone(false, msg3);
            }
        }

        /// <summary>
        /// 备份联系人
        /// </summary>
        /// <returns>返回联系人list</returns>
        public object BackupContacts()
        {
            // Contacts are read through a static helper that is not given the phone; the checks
            // only make sure an iPhone is the current device.
            if (curMobile == null)
            {
                throw new InvalidOperationException("非法的手机终端");
            }
            else if (!(curMobile is IphoneMobile))
            {
                throw new InvalidOperationException("暂时只支持ios应用");
            }
            else
            {
                return IphoneAddressList.IphoneAddressListHelper.GetContacts();
            }
        }

        /// <summary>
        /// 恢复联系人
        /// </summary>
        public void RestoreContacts(string json)
        {
            // Same guards as BackupContacts: null throws, and any non-iPhone throws.
            if (curMobile == null)
            {
                throw new InvalidOperationException("非法的手机终端");
            }
            else if (!(curMobile is IphoneMobile))
            {
                throw new InvalidOperationException("暂时只支持ios应用");
            }
            else
            {
                IphoneAddressList.IphoneAddressListHelper.Restore(json);
            }
        }



        /// <summary>
        /// 获取可升级应用列表,
        /// 包括新版本号信息
        /// </summary>
        /// <param name="onDone"></param>
        public void GetUpgradableAppList(System.Action<bool, object> onDone)
        {
            string errMsg;
            // Only Android phones pass; otherwise onDone receives the message from GetMobOrErrMsg
            // and nothing else runs.
            AndroidMobile mob = GetMobOrErrMsg(out errMsg);
            if (mob == null)
            {
                onDone(false, errMsg);
                return;
            }

            // Two asynchronous steps: list all apps, then ask the web service for newer versions.
            // onDone is reached from exactly one of the failure branches or the final success
            // branch.
            if (!mob.ListApps("all", (bool isSuccessful, object data) =>
                 {
                     // If listing fails, data is handed to onDone unchanged.
                     Logger.Logger.GetLogger(this).Info("手机列表应用是否成功：" + isSuccessful);
                     if (!isSuccessful)
                     {
                         onDone(false, data);
                         return;
                     }

                     // 取版本信息
                     {
                         // 取新版本号

                         AppTransferReq req = new AppTransferReq();
                         // Both model ids are read from curMobile when this callback runs, not
                         // when GetUpgradableAppList was called.
                         req.ORG_MODEL_ID = this.curMobile.PhoneInfo.mobileInfo.MODEL_ID;

                         req.MODEL_ID = this.curMobile.PhoneInfo.mobileInfo.MODEL_ID;
                         req.APP_QRY_LIST = new List<SrcAppInfo>();


                         // On success, data is treated as the list of apps; the same list object
                         // is later filtered and returned.
                         List<VelrinixAppInfo> appList = data as List<VelrinixAppInfo>;

                         // SEQ_ID is the app's index in appList as a string, e.g. the third app is
                         // sent as "2", so each response entry can be mapped back to its app.
                         int idx = 0;
                         foreach (var app in appList)
                         {
                             req.APP_QRY_LIST.Add
                             (
                                 new SrcAppInfo
                                 {
                                     SEQ_ID = idx.ToString(),
                                     APP_NAME = app.name,
                                     APP_IDMARK = app.packageName,
                                 }
                             );
                             idx++;
                         }

                         WebDataProvider.GetInstance().queryAppTranferAsync(req, (WebDataType.BaseRsp e) =>
                         {
                             if (e is AppTransferRsp)
                             {
                                 AppTransferRsp rsp = e as AppTransferRsp;

                                 foreach (var info in rsp.APP_INFO_LIST)
                                 {
                                     // The returned SEQ_ID is parsed and used directly as an index
                                     // into appList, so the response must echo ids that were sent.
                                     var seqId = int.Parse(info.SEQ_ID);
                                     appList[seqId].newVersionName = info.APP_VER;
                                     appList[seqId].templateId = info.APP_TEMPLATE_ID;
                                     appList[seqId].newSize = info.APP_SIZE;
                                 }

                                 // An app is kept only when newVersionName is set and
                                 // VersionComparer.Compare(versionName, newVersionName) is
                                 // negative. Apps the service did not answer for keep a null
                                 // newVersionName and are dropped.
                                 appList.RemoveAll((VelrinixAppInfo appInfo) =>
                                 {
                                     return (appInfo.newVersionName == null)
                                     || ((appInfo.newVersionName != null) && (Tools.VersionComparer.Compare(appInfo.versionName, appInfo.newVersionName) >= 0));
                                 });

                                 onDone(true, appList);
                                 return;
                             }
                             else
                             {
                                 // Any response type other than AppTransferRsp is treated as a
                                 // failed query.
                                 Logger.Logger.GetLogger(this).Info("查询可升级应用失败,返回值为：" + e.ToString());
                                 onDone(false, "查询可升级应用失败！");
                                 return;
                             }

                         });

                     }
                 }))
            {
                // Reached only when ListApps returns false, meaning the listing callback is not
                // relied on to report.
                errMsg = "执行发生未知错误";
                onDone(false, errMsg);
            }
        }

        /// <summary>
        /// 卸载指定包名的应用
        /// </summary>
        /// <param name="packageName">指定包名</param>
        /// <returns>如果成功返回true,如果出现异常或者失败返回false</returns>
        public bool Uninstall(string packageName, out string errMsg)
        {

            // 是否是安卓手机
            AndroidMobile mob = GetMobOrErrMsg(out errMsg);
            // errMsg already holds the reason from GetMobOrErrMsg.
            if (mob == null)
            {
                return false;
            }

            if (mob.uninstall(packageName))
            {
                errMsg = null;
                return true;
            }
            else
            {
                errMsg = "卸载失败";
                return false;
            }
        }

        /// <summary>
        /// 卸载指定包名的系统应用 
        /// </summary>
        /// <param name="app_name">指定包名</param>
        /// <returns>成功 true，失败则 false</returns>
        public bool UninstallSystemApp(string app_name)
        {
            // A missing or non-Android phone returns false without any message.
            if (curMobile is AndroidMobile)
            {
                var mob = curMobile as AndroidMobile;
                return mob.UninstallSystemApp(app_name);
            }
            return false; 
        }

        /// <summary>
        /// 获取Root
        /// </summary>
        /// <returns>如果获得ROOT权限就返回true,如果出现异常或者失败返回false</returns>
        public bool InitRoot()
        {
            // 是否是安卓手机
            if (curMobile is AndroidMobile)
            {
                var mob = curMobile as AndroidMobile;
                // KingRoot's shared AdbClient is refilled from the phone's function object only
                // when it is null. If getFunction returns null, IsRoot is still called.
                if (KingRoot.Instance.AdbClient == null)
                {
                    // 重新设置KingRoot的AdbClient
                    var function = mob.getFunction();
                    if (function != null)
                    {
                        KingRoot.Instance.AdbClient = function.AdbClient;
                    }
                }
                return mob.IsRoot();
            }

            return false;
        }

        /// <summary>
        /// 移动应用
        /// </summary>
        /// <param name="packageName">应用的包名</param>
        /// <param name="to">移动目标</param>
        /// <returns>如果成功返回true,如果出现异常或者失败返回false</returns>
        public bool MoveAppTo(string packageName, string to, out string errMsg)
        {
            // 是否是安卓手机
            AndroidMobile mob = GetMobOrErrMsg(out errMsg);
            // The second moveApp argument is true only when to equals "sd" exactly
            // (case-sensitive); every other value passes false.
            if (mob == null)
            {
                return false;
            }

            //trun sd to sdcard
            if (mob.moveApp(packageName, to.Equals("sd")))
            {
                errMsg = null;
                return true;
            }
            else
            {
                errMsg = "移动失败";
                return false;
            }
        }

        /// <summary>
        /// 强行结束一个进程
        /// </summary>
        /// <param name="pid">进程名</param>
        /// <returns>如果成功返回true,如果出现异常或者失败返回false</returns>
        public bool KillProcess(string pid, out string errMsg)
        {
            // 是否是安卓手机
            AndroidMobile mob = GetMobOrErrMsg(out errMsg);
            if (mob == null)
            {
                return false;
            }

            // The pid string is passed to the phone unchanged; success clears errMsg.
            if (mob.killProcess(pid))
            {
                errMsg = null;
                return true;
            }
            else
            {
                errMsg = "杀进程失败";
                return false;
            }
        }

        /// <summary>
        /// 获取手机对象，如果不存在返回null，同时errMsg返回最后原因
        /// </summary>
        /// <param name="errMsg"></param>
        /// <returns></returns>
        private AndroidMobile GetMobOrErrMsg(out string errMsg)
        {
            // Three outcomes: no phone gives an insert-phone message, a non-Android phone gives a
            // not-Android message, and an Android phone is returned with errMsg null.
            if (curMobile != null)
            {
                AndroidMobile mob = curMobile as AndroidMobile;
                if (mob != null)
                {
                    errMsg = null;
                    return mob;
                }
                else
                {
                    errMsg = "手机不是安卓机，查询失败";
                    return null;
                }
            }
            else
            {
                errMsg = "请插入手机，查询失败";
                return null;
            }
        }

        /// <summary>
        /// 通过浏览器打开网址
        /// </summary>
        /// <param name="html">网址</param>
        public void OpenWebsiteByBrower(string html)
        {
            try
            {
                // The string is used as the file name to start. Any exception is logged and
                // swallowed, so callers get no failure signal.
                ProcessStartInfo pi = new ProcessStartInfo(html);
                Process.Start(pi);
            }
            catch (Exception ex)
            {
                Logger.Logger.GetLogger(this).Error("打开浏览器失败:", ex);
            }
        }


        /// <summary>
        /// 删除SDK的控制，注意再不使用此SDK后，一定要调用这个函数，删除SDK的使用
        /// 
        /// </summary>
        public void Destroy()
        {
            // Installer first, then the Android manager is told to do nothing and exit before the
            // mobile manager is destroyed, and finally the order command loop is stopped.
            InstallManager.Destroy(); // 停止并释放安装任务器。

            MobileUtil2.AndroidMobileManager.getInstance().SetMoibleSentry(MOBILE_SENTRY.DonothingAndExit);
            MobileManager.getInstance().destroy();

            OrderRobotCommand.GetInstance().Stop();
        }

        /// <summary>
        /// 获取当前插入手机的存储信息
        /// </summary>
        /// <returns>如果成功返回存储对象,如果出现异常或者失败返回null</returns>
        public StorageInfo RefreshStorageInfo()
        {
            // Non-Android or missing phones give null.
            if (curMobile == null || !(curMobile is AndroidMobile))
                return null;

            AndroidMobile mobile = curMobile as AndroidMobile;
            // Both refresh calls run before the sizes are copied, so the returned object reflects
            // PhoneDes after the refresh.
            mobile.RefreshSdInfoWithCmd();
            mobile.RefreshMemoryInfoWithCmd();
            StorageInfo storage = new StorageInfo()
            {
                SdAvailableSize = mobile.PhoneDes.SdAvailableSize,
                SdTotalSize = mobile.PhoneDes.SdTotalSize,
                MemoryAvailableSize = mobile.PhoneDes.InternalAvailableSize,
                MemoryTotalSize = mobile.PhoneDes.InternalTotalSize
            };
            return storage;
        }

        /// <summary>
        /// 启动TcpTunnel
        /// </summary>
        public void StartTcpTunnel()
        {
            if (curMobile != null && curMobile is AndroidMobile)
            {
                var mobile = curMobile as AndroidMobile;
                // Only Android phones have a tunnel; otherwise the attempt is logged as an error
                // and nothing starts.
                mobile.TcpTunnel.Start(1);
            }
            else
            {
                Logger.Logger.GetLogger(this).Error("启动TcpTunnel失败，手机实例不存在或不是安卓手机");
            }
        }
	

        /// <summary>
        /// 重置TcpTunnel
        /// </summary>
        public void ResetTcpTunnel()
        {
            if (curMobile != null && curMobile is AndroidMobile)
            {
                var mobile = curMobile as AndroidMobile;
                // Same guard as StartTcpTunnel.
                mobile.TcpTunnel.Reset();
            }
            else
            {
                Logger.Logger.GetLogger(this).Error("重置TcpTunnel失败，手机实例不存在或不是安卓手机");
            }
        }

        /// <summary>
        /// 更新守护进程
        /// </summary>
        public void UpdateDaemon(string package, string activity, string activity2, string server, string md5, string url, string v_code)
        {
            // Version codes are compared as integers. For example, v_code "12" against a stored
            // "11" proceeds, while "11" returns at once. Non-numeric values make int.Parse throw.
            AndroidDaemonConfig2 oldConfig = AndroidDaemonConfig2.Create(@"AndroidDaemon.xml");
            if (int.Parse(v_code) <= int.Parse(oldConfig.VersionCode))
            {
                return;
            }

            // The download manager is started before its handlers are attached and before the task
            // is added.
            var task = new TaskManagerUtils.DownloadFilesManager();
            task.Start();
            task.DownloadSucceeded += (sender, e) =>
            {
                // The first activity gets the version code appended, e.g. activity "Main" with
                // v_code "12" is stored as "Main12".
                var config = new AndroidDaemonConfig2()
                {
                    Package = package,
                    Activity = activity + v_code,
                    Activity2 = activity2,
                    Server = server,
                    VersionCode = v_code
                };

                // The new XML is saved before the downloaded file is checked.
                config.Save(@"AndroidDaemon.xml");
                // When the downloaded pem cannot be loaded, the just-saved xml and the pem are
                // both deleted.
                var newDaemonFile = AndroidDaemonConfig2.Create(@".\NewDaemonSetting\AndroidDaemon.pem");
                if (newDaemonFile == null)
                {
                    try
                    {
                        Logger.Logger.GetLogger(this).Error("下载的新的守护文件证书校验失败!");
                        if (System.IO.File.Exists(@"AndroidDaemon.xml"))
                        {
                            System.IO.File.Delete(@"AndroidDaemon.xml");
                        }
                        if (System.IO.File.Exists(@".\NewDaemonSetting\AndroidDaemon.pem"))
                        {
                            System.IO.File.Delete(@".\NewDaemonSetting\AndroidDaemon.pem");
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Logger.GetLogger(this).Error("删除下载的新的守护文件证书失败!", ex);
                    }
                }
            };

            // Download failures are only logged; the existing XML is left untouched.
            task.DownloadFailed += new EventHandler<TaskArgs>(InstallManagerOnDownloadFailed);

            // A fresh random id is generated for each daemon download task.
            string taskIdWillBeDeleted = Guid.NewGuid().ToString();

            // The file is downloaded to the path that the success handler later checks, with md5
            // passed alongside the URL.
            NewTask t = new NewTask(taskIdWillBeDeleted, md5, url, @".\NewDaemonSetting\AndroidDaemon.pem", false,NewTask.DownloadTaskType.ORDINARY);
            task.AddTask(t, true);
        }

        /// <summary>
        /// 修复苹果闪退问题
        /// </summary>
        public bool RepairFlashback()
        {
            // iPhone only; a missing or other phone returns false.
            if (curMobile == null)
            {
                return false;
            }
            if (!(curMobile is IphoneMobile))
            {
                return false;
            }
            var mobile = curMobile as IphoneMobile;
            return mobile.RepairFlashback();
        }

        /// <summary>
        /// 抓取手机的截屏
        /// </summary>
        /// <returns></returns>
        public bool FetchImage(string path)
        {
            // Android only; the screenshot is written to path by the phone object.
            if (curMobile == null)
            {
                return false;
            }
            if (!(curMobile is AndroidMobile))
            {
                return false;
            }
            var mobile = curMobile as AndroidMobile;
            return mobile.FetchImage(path);
        }

        private void MobileOnFullPhoneDesGot(object sender, EventArgs e)
        {
            // The phone object's sender is forwarded unchanged, not this client.
            if (OnFullPhoneDesGot != null)
            {
                OnFullPhoneDesGot(sender, e);
            }
        }

        private void InstallManagerOnDownloadFailed(object sender, TaskArgs e)
        {
            // Only logs; UpdateDaemon reports nothing further to its caller on failure.
            Logger.Logger.GetLogger(this).Error("守护进程下载失败");
        }
    }
	}
