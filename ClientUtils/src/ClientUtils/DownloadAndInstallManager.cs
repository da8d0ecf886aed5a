/*
 * Acts as a single entry point over the task, downloader and installer worker singletons. It
 * forwards task requests to them and re-raises their events to its own subscribers. A 500 ms timer
 * rate-limits status events that are not forced, and a 1 s timer turns the task worker's running
 * byte count into a daily traffic figure. SetMobile must be called before Start, and Init should
 * be called before Start as well, because Stop needs the client type to build an order. Stop halts
 * the workers, then summarises each task's final status into an order record and queues it in an
 * outbox.
 */
using AppLib;
using Logger;
using MobileUtil2;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.ServiceProcess;
using System.Timers;
using Tools;

namespace ClientUtils
{
    public class DownloadAndInstallManager
    {
        #region 成员变量

        // 状态变化事件的最短触发周期，单位为毫秒
        private const int STATUS_CHANGED_INERVAL_TIME = 500;
        // 统计下载流量的周期，单位为毫秒
        private const int DOWNLOADED_TOTAL_CHANGED_INTERVAL_TIME = 1000;

        /// <summary>
        /// installSucceededCount is read from InstallerWorker at the moment the event is raised,
        /// not counted by this class.
        /// </summary>
        public delegate void StatusChangedEventHandler(object sender, List<AppTask> taskStatus, int installSucceededCount);
        public delegate void DownloadedAppCountChangedEventHandler(object sender, long downloadedAppCount);
        /// <summary>
        /// The value is in megabytes, truncated to two decimal places by the traffic timer.
        /// </summary>
        public delegate void DownloadedTotalChangedEventHandler(object sender, double downloadedTotalLength);
        public delegate void SubmitPackageExtraMessageEventHandler(object sender, string packageId, string packageExtraMessage);
        public delegate void SubmitAppExtraMessageEventHandler(object sender, AppTask task);
        public delegate void RequestTaskTimeOutEventHandler(object sender, string error);

        // 状态变化事件
        public event StatusChangedEventHandler StatusChanged;
        // 下载的App总数变化事件
        public event DownloadedAppCountChangedEventHandler DownloadedAppCountChanged;
        // 下载的总字节数变化事件
        public event DownloadedTotalChangedEventHandler DownloadedTotalChanged;
        // 添加包时，用来提交包的额外信息的事件
        public event SubmitPackageExtraMessageEventHandler SubmitPackageExtraMessage;
        // 添加App时，用来提交App的额外信息的事件
        public event SubmitAppExtraMessageEventHandler SubmitAppExtraMessage;
        // 请求超时事件
        public event RequestTaskTimeOutEventHandler RequestTaskTimeOut;

        // 停止前的事件
        public event EventHandler BeforeStop;

        // 代理，没有代理属性为null
        public WebProxy Proxy { get; set; }
        // 用户自定义的手机号
        public string CustomPhoneNumber { get; set; }

        // 保存APK的路径，默认值是当前程序目录上一级的app目录
        private string mSavePath;
        /// <summary>
        /// A null or empty value falls back to an app folder beside the program's parent directory.
        /// For example, a base directory of C:\x\bin\ gives C:\x\app.
        /// </summary>
        public string SavePath
        {
            get { return mSavePath; }
            set
            {
                if (!String.IsNullOrEmpty(value))
                {
                    mSavePath = value;
                }
                else
                {
                    DirectoryInfo currDir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                    mSavePath = Path.Combine(currDir.Parent.FullName, "app");
                }

                // Only this setter passes the path to OfflineTaskWorker; the constructor sets
                // mSavePath without doing so, and TaskWorker receives it only in Start.
                OfflineTaskWorker.GetInstance().SavePath = mSavePath;
            }
        }

        // 设置APK安装的位置
        public void SetApkInstallLocation(ApkInstallLocationMode apkInstallLocation)
        {
            InstallerWorker.GetInstance().SetApkInstallLocation(apkInstallLocation);
        }

        /// <summary>
        /// Set by Init and passed to CreateOrder in Stop.
        /// </summary>
        private Tools.ClientTypeMode mClientTypeMode;
        /// <summary>
        /// Set by SetMobile; Start refuses to run while it is null.
        /// </summary>
        private MobileUtil2.Mobile mMobile;
        /// <summary>
        /// Used in Stop to tell whether an installed app was already present on the phone. When it
        /// is null, no repeat installs are recorded.
        /// </summary>
        private string mInstalledAppsStr = null;
        /// <summary>
        /// Volatile because timer callbacks and worker event handlers read it outside any lock.
        /// </summary>
        private volatile bool mIsWorking = false;
        private static DownloadAndInstallManager sInstance = null;

        // 状态变化时间计时器，用来限制状态变化事件的产生周期
        private System.Timers.Timer mStatusChangedTimer;
        /// <summary>
        /// Set to true by the 500 ms timer and cleared after each StatusChanged that is raised, so
        /// updates that are not forced pass at most about once per timer period.
        /// </summary>
        private volatile bool mIsCanTriggerStatusChanged = false;

        // 今天的日期
        private DateTime mTodayDateTime;
        // 用来统计总下载流量时产生时间事件
        private System.Timers.Timer mDownloadedTotalTimer;
        // 本次启动前的下载总流量
        private long mOriginalDownloadedTotalLength = 0;
        // 上次要下载的流量
        private long mPreDownloadedTotalLength = -1;
        // 下载的总App个数
        private long mDownloadedAppCount = 0;
        private object mPreDownloadedTotalLengthLock = new object();
        /// <summary>
        /// Keeps each increment and the count it reports together when the download-succeeded and
        /// existing-file handlers run at the same time.
        /// </summary>
        private object mDownloadedAppCountLock = new object();
        #endregion

        #region 构造函数

        /// <summary>
        /// The three workers' StatusChanged events all go to one handler, so the throttle applies
        /// across all of them. These subscriptions happen once, because the singleton creates this
        /// instance once.
        /// </summary>
        private DownloadAndInstallManager()
        {
            DirectoryInfo currDir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            mSavePath = Path.Combine(currDir.Parent.FullName, "app");

            // 添加事件
            TaskWorker.GetInstance().StatusChanged += new TaskWorker.StatusChangedEventHandler(
                downloadAndInstallManager_StatusChanged);
            TaskWorker.GetInstance().AppFileExisted += new TaskWorker.AppFileExistedEventHandler(
                downloadAndInstallManager_AppFileExisted);
            // 已经下载过的个数改变
            TaskWorker.GetInstance().ExistedAppCountChanged += new System.EventHandler(downloadAndInstallManager_ExistedAppCountChanged);

            DownloaderWorker.GetInstance().StatusChanged += new DownloaderWorker.StatusChangedEventHandler(
                downloadAndInstallManager_StatusChanged);
            DownloaderWorker.GetInstance().DownloadedSucceeded += new DownloaderWorker.DownloadedSucceededEventHandler(
                downloadAndInstallManager_DownloadedSucceeded);

            InstallerWorker.GetInstance().StatusChanged += new InstallerWorker.StatusChangedEventHandler(
                downloadAndInstallManager_StatusChanged);

            // 添加包额外信息的添加通知
            TaskWorker.GetInstance().SubmitPackageExtraMessage += new TaskWorker.SubmitPackageExtraMessageEventHandler(
                downloadAndInstallManager_SubmitPackageExtraMessage);

            // 请求超时添加通知
            TaskWorker.GetInstance().RequestTaskTimeOut += new TaskWorker.RequestTaskTimeOutEventHandler(
                downloadAndInstallManager_RequestTaskTimeOut);
        }

        #endregion

        #region 类方法
        private static object sInstanceLock = new object();
        /// <summary>
        /// Creation happens inside the lock, so concurrent first calls still produce a single
        /// instance. The later read outside the lock only sees an instance that has already been
        /// assigned.
        /// </summary>
        public static DownloadAndInstallManager GetInstance()
        {
            lock (sInstanceLock)
            {
                if (sInstance == null)
                {
                    sInstance = new DownloadAndInstallManager();
                }
            }
            return sInstance;
        }

        #endregion

        #region 实例方法

        /// <summary>
        /// 添加要下载的App包
        /// </summary>
        /// <param name="appInfoDic">App的字典</param>
        /// <param name="packageId">包Id</param>
        /// <param name="packageExtraMessage">包额外信息</param>
        public void AddTask(Dictionary<ServerAppInfo, string> appInfoDic, string packageId = null,
            string packageExtraMessage = null)
        {
            TaskWorker.GetInstance().AddTask(appInfoDic, packageId, packageExtraMessage);
        }

        /// <summary>
        /// 添加离线App包
        /// </summary>
        /// <param name="templateIdList">模板Id列表</param>
        /// <returns>true若成功，否则false</returns>
        public bool AddOfflineTask(List<string> templateIdList)
        {
            return TaskWorker.GetInstance().AddOfflineTask(templateIdList);
        }

        /// <summary>
        /// 添加离线App包
        /// </summary>
        /// <param name="templateIdList">模板Id列表</param>
        public void AddOfflineTask(List<string> templateIdList, string packageId)
        {
            TaskWorker.GetInstance().AddOfflineTask(templateIdList, packageId);
        }

        // 重新下载
        public bool ReDownload(string id)
        {
            return TaskWorker.GetInstance().ReDownload(id);
        }

        // 重新安装
        public bool ReInstall(string id)
        {
            return TaskWorker.GetInstance().ReInstall(id);
        }

        // 取消任务
        public bool CancelTask(string id)
        {
            return TaskWorker.GetInstance().CancelTask(id);
        }

        // 触发 状态变化事件
        protected void OnStatusChanged(List<AppTask> taskStatus, int installSucceededCount)
        {
            if (mIsWorking && this.StatusChanged != null)
            {
                this.StatusChanged(this, taskStatus, installSucceededCount);

                mIsCanTriggerStatusChanged = false;
            }
        }

        // 触发下载App个数改变的事件
        protected void OnDownloadedAppCountChanged(long downloadedAppCount)
        {
            // Unlike StatusChanged, this event is raised whether or not the manager is working.
            if (this.DownloadedAppCountChanged != null)
            {
                this.DownloadedAppCountChanged(this, downloadedAppCount);
            }
        }

        // 触发下载流量改变的事件，单位为MB
        protected void OnDownloadedTotalChanged(double downloadedTotalLength)
        {
            if (this.DownloadedTotalChanged != null)
            {
                this.DownloadedTotalChanged(this, downloadedTotalLength);
            }
        }

        protected void OnSubmitPackageExtraMessage(string packageId, string packageExtraMessage)
        {
            string localPackageId = packageId;
            string localPackageExtraMessage = packageExtraMessage;

            if (this.SubmitPackageExtraMessage != null)
            {
                this.SubmitPackageExtraMessage(this, localPackageId, localPackageExtraMessage);
            }
        }

        protected void OnSubmitAppExtraMessage(AppTask task)
        {
            if (this.SubmitAppExtraMessage != null)
            {
                this.SubmitAppExtraMessage(this, task);
            }
        }

        protected void OnRequestTaskTimeOut(string error)
        {
            string localError = error;

            if (this.RequestTaskTimeOut != null)
            {
                this.RequestTaskTimeOut(this, localError);
            }
        }

        protected void OnBeforeStop(EventArgs e)
        {
            if (BeforeStop != null)
            {
                BeforeStop(this, e);
            }
        }

        void downloadAndInstallManager_SubmitPackageExtraMessage(object sender, string packageId, string packageExtraMessage)
        {
            OnSubmitPackageExtraMessage(packageId, packageExtraMessage);
        }

        /// <summary>
        /// The event is raised while the lock is held, so subscribers run inside it and should not
        /// call back into code that takes the same lock.
        /// </summary>
        void downloadAndInstallManager_DownloadedSucceeded(object sender, AppTask task)
        {
            lock (mDownloadedAppCountLock)
            {
                // 已经下载的App个数加1
                mDownloadedAppCount++;
                OnDownloadedAppCountChanged(mDownloadedAppCount);
            }

            OnSubmitAppExtraMessage(task);
        }

        /// <summary>
        /// Files that were already on disk count toward the downloaded-app total in the same way as
        /// fresh downloads.
        /// </summary>
        void downloadAndInstallManager_ExistedAppCountChanged(object sender, EventArgs e)
        {
            lock (mDownloadedAppCountLock)
            {
                // 已经下载的App个数加1
                mDownloadedAppCount++;
                OnDownloadedAppCountChanged(mDownloadedAppCount);
            }
        }

        /// <summary>
        /// An existing file still reports its extra message. The counting for that case comes
        /// separately through ExistedAppCountChanged.
        /// </summary>
        void downloadAndInstallManager_AppFileExisted(object sender, AppTask task)
        {
            OnSubmitAppExtraMessage(task);
        }

        public void SetInstallType(InstallType installPos)
        {
            InstallerWorker.GetInstance().InstallPos = installPos;
        }

        /// <summary>
        /// Calling Start while already working does nothing. Start throws when SetMobile has not
        /// supplied a phone.
        /// </summary>
        public void Start()
        {
            if (!mIsWorking)
            {
                if (mMobile == null)
                {
                    throw new System.ArgumentNullException(this.GetType().FullName + ": 手机对象不能为空");
                }

                mIsWorking = true;
                mTodayDateTime = DateTime.Now;
                // Resetting to -1 makes the first traffic tick differ from any non-negative
                // length, so one traffic event is always raised early.
                mPreDownloadedTotalLength = -1;

                // Proxy and SavePath are copied to TaskWorker only here, so changes made while
                // running do not reach it until the next Start.
                TaskWorker.GetInstance().Proxy = Proxy;
                TaskWorker.GetInstance().SavePath = mSavePath;

                // 启动各个线程
                if (mStatusChangedTimer == null)
                {
                    mStatusChangedTimer = new System.Timers.Timer();
                    mStatusChangedTimer.Elapsed += new ElapsedEventHandler(mStatusChangedTimer_Elapsed);
                    mStatusChangedTimer.Interval = STATUS_CHANGED_INERVAL_TIME;
                    mStatusChangedTimer.Start();
                }

                if (mDownloadedTotalTimer == null)
                {
                    mDownloadedTotalTimer = new System.Timers.Timer();
                    mDownloadedTotalTimer.Elapsed += new ElapsedEventHandler(mDownloadedTotalTimer_Elapsed);
                    mDownloadedTotalTimer.Interval = DOWNLOADED_TOTAL_CHANGED_INTERVAL_TIME;
                    mDownloadedTotalTimer.Start();
                }

                // Workers start in the order task, downloader, installer, and Stop stops them in
                // the reverse order.
                TaskWorker.GetInstance().Start();
                DownloaderWorker.GetInstance().Start();
                InstallerWorker.GetInstance().Start();
            }
        }

        /// <summary>
        /// Does nothing when not working. Any exception is logged and swallowed, and by then
        /// mIsWorking is already false, so a failed Stop can leave workers or the order half
        /// handled.
        /// </summary>
        public void Stop()
        {
            try
            {
                if (mIsWorking)
                {
                    // BeforeStop is raised while mIsWorking is still true, so status events raised
                    // by its handlers still reach subscribers. After the next line they are
                    // dropped.
                    this.OnBeforeStop(new EventArgs());

                    mIsWorking = false;

                    // 停止各个线程
                    if (mStatusChangedTimer != null)
                    {
                        mStatusChangedTimer.Stop();
                        mStatusChangedTimer.Dispose();
                        mStatusChangedTimer = null;
                    }

                    if (mDownloadedTotalTimer != null)
                    {
                        mDownloadedTotalTimer.Stop();
                        mDownloadedTotalTimer.Dispose();
                        mDownloadedTotalTimer = null;
                    }

                    InstallerWorker.GetInstance().Stop();
                    DownloaderWorker.GetInstance().Stop();
                    TaskWorker.GetInstance().Stop();

                    // 最后统计执行
                    long downloadedTotalLength = 0;

                    mOriginalDownloadedTotalLength += downloadedTotalLength;

                    string appIds = TaskWorker.GetInstance().GetAppIds();
                    string appRPIds = TaskWorker.GetInstance().GetPackageIds();
                    List<AppTask> currStatus = TaskWorker.GetInstance().GetCurStatus();

                    // A null order means no summary is queued, although the workers are already
                    // stopped.
                    AssistantDataProvider.LocalOrder order = OrderUtils.OrderWorker.CreateOrder(mMobile, mClientTypeMode, 3, false);

                    // An order is queued only when at least one app id was added during the
                    // session.
                    if (!String.IsNullOrEmpty(appIds) && order != null)
                    {
                        foreach (AppTask task in currStatus)
                        {
                            // Tasks without an order id are left out of every list.
                            if (!String.IsNullOrEmpty(task.AppIdForOrder))
                            {
                                //安装成功的任务
                                if (task.TaskStatus == AppTask.TaskAllStatus.InstallSucceeded)
                                {
                                    // 统计安装成功的App个数
                                    if (String.IsNullOrEmpty(order.SUCCEE_APPS))
                                    {
                                        // Ids are joined with colons. For example, a and then b
                                        // give a:b.
                                        order.SUCCEE_APPS += task.AppIdForOrder;
                                    }
                                    else
                                    {
                                        order.SUCCEE_APPS = order.SUCCEE_APPS + ":" + task.AppIdForOrder;
                                    }

                                    //安装成功的应用 如果当前手机已经存在的 需要记录为重复安装的应用
                                    if (mInstalledAppsStr != null && (!String.IsNullOrEmpty(task.PackageName)))
                                    {
                                        // This is a plain substring search for the key-and-value
                                        // fragment exactly as written here, so it depends on the
                                        // installed-apps string using that exact key text and
                                        // quoting.
                                        if (mInstalledAppsStr.Contains(String.Format("\"PakcageName\":\"{0}\"", task.PackageName)))
                                        {
                                            if (String.IsNullOrEmpty(order.REPEAT_APPS))
                                            {
                                                // Unlike the other lists, this one has leading and
                                                // trailing colons. The first id a gives :a:, and
                                                // adding b gives :a:b:.
                                                order.REPEAT_APPS = order.REPEAT_APPS + ":" + task.AppIdForOrder + ":";
                                            }
                                            else
                                            {
                                                order.REPEAT_APPS = order.REPEAT_APPS + task.AppIdForOrder + ":";
                                            }
                                        }
                                    }
                                }
                                else if (task.TaskStatus == AppTask.TaskAllStatus.InstallFailed ||
                                            task.TaskStatus == AppTask.TaskAllStatus.CancelInstall ||
                                            task.TaskStatus == AppTask.TaskAllStatus.WaitingInstall ||
                                            task.TaskStatus == AppTask.TaskAllStatus.DownloadFailed ||
                                            task.TaskStatus == AppTask.TaskAllStatus.CancelDownload||
                                            task.TaskStatus==AppTask.TaskAllStatus.WaitingDownload)
                                {
                                    // 未安装成功的状态都记录为安装失败的应用
                                    if (String.IsNullOrEmpty(order.FAIL_APPS))
                                    {
                                        order.FAIL_APPS += task.AppIdForOrder;
                                    }
                                    else
                                    {
                                        order.FAIL_APPS = order.FAIL_APPS + ":" + task.AppIdForOrder;
                                    }
                                }
                            }
                        }

                        // 添加的App总个数
                        order.DOWNLOAD_APPS = appIds;
                        // 添加的包总个数
                        order.DOWNLOAD_APPRPS = appRPIds;

                        long sendDLAppSize = DownloaderWorker.GetInstance().ReallySucceededSize;
                        // Sizes are integer-divided by 1024 and times by 1000, except that any
                        // positive value under the divisor reports 1 instead of 0. For example,
                        // 500 gives 1, 3000 bytes gives 2, and 0 gives 0.
                        order.REAL_DL_APP_SIZE = (sendDLAppSize > 0 && sendDLAppSize < 1024) ? "1" : (sendDLAppSize / 1024).ToString();

                        long sendDLAppTime = DownloaderWorker.GetInstance().ReallySucceededTime;
                        order.REAL_DL_APP_TIME = (sendDLAppTime > 0 && sendDLAppTime < 1000) ? "1" : (sendDLAppTime / 1000).ToString();

                        long sendInstallAppSize = InstallerWorker.GetInstance().ReallySucceededSize;
                        order.INST_APP_SUCC_SIZE = (sendInstallAppSize > 0 && sendInstallAppSize < 1024) ? "1" : (sendInstallAppSize / 1024).ToString();

                        long sendInstallAppTime = InstallerWorker.GetInstance().ReallySucceededTime;
                        order.INST_APP_SUCC_TIME = (sendInstallAppTime > 0 && sendInstallAppTime < 1000) ? "1" : (sendInstallAppTime / 1000).ToString();

                        // 用户上传的手机号
                        if (String.IsNullOrEmpty(order.MOBILE_NUM))
                        {
                            order.MOBILE_NUM = CustomPhoneNumber == null ? String.Empty : CustomPhoneNumber;
                        }

                        AssistantDataProvider.OrderOutbox.GetInstance().Add(order);
                    }

                    CustomPhoneNumber = String.Empty;
                }
            }
            catch (Exception ex)
            {
                Logger.Logger.GetLogger(this).Error(ex);
            }
        }

        // 设置是可以触发状态改变事件
        void mStatusChangedTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            mIsCanTriggerStatusChanged = true;
        }

        /// <summary>
        /// Runs every second, even while stopped. When the date changes, the app count and the
        /// carried-over traffic are reset and today's date is moved forward.
        /// </summary>
        void mDownloadedTotalTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            DateTime nowTime = DateTime.Now;           

            // 过零点时将下载App的个数和下载的流量设置为0
            if (nowTime.ToShortDateString() != mTodayDateTime.ToShortDateString())
            {
                mDownloadedAppCount = 0;
                mOriginalDownloadedTotalLength = 0;
                mTodayDateTime = nowTime;
            }

            // 计算下载流量
            if (mIsWorking)
            {
                long downloadedTotalLength = 0; // 单位为B
                double downloadedTotalLengthInMB = 0; // 单位为MB
                long newDownloadedTotalLength = TaskWorker.GetInstance().GetCurAllDownloadedLength();

                // A traffic event is raised only when the task worker's byte count has changed
                // since the last tick.
                if (mPreDownloadedTotalLength != newDownloadedTotalLength)
                {
                    mPreDownloadedTotalLength = newDownloadedTotalLength;
                    downloadedTotalLength = mOriginalDownloadedTotalLength + newDownloadedTotalLength;
                    // Multiplying by 100 before the integer divisions and dividing by 100.0
                    // afterwards truncates to two decimals. For example, 1,600,000 bytes gives 152
                    // and then 1.52 MB.
                    downloadedTotalLengthInMB = (downloadedTotalLength * 100 / 1024 / 1024 / 100.0);

                    // 触发流量改变事件
                    OnDownloadedTotalChanged(downloadedTotalLengthInMB);
                }
            }
        }

        /// <summary>
        /// Must be called before Start. The same phone is also given to the task and installer
        /// workers.
        /// </summary>
        public void SetMobile(MobileUtil2.Mobile mobile)
        {
            mMobile = mobile;
            TaskWorker.GetInstance().SetMobileId(mobile);
            InstallerWorker.GetInstance().SetMobile(mobile);
        }

        public void Init(Tools.ClientTypeMode clientTypeMode)
        {
            mClientTypeMode = clientTypeMode;
        }

        public List<App> GetLocalApps()
        {
            return OfflineTaskWorker.GetInstance().GetAllOfflineApps();
        }
        /// <summary>
        /// isMustTrigger bypasses the 500 ms throttle; otherwise the event passes only when the
        /// timer has opened the window.
        /// </summary>
        void downloadAndInstallManager_StatusChanged(object sender, List<AppTask> taskStatusList, bool isMustTrigger)
        {
            if (isMustTrigger || mIsCanTriggerStatusChanged)
            {
                int installSucceededCount = InstallerWorker.GetInstance().InstallSucceededCount;
                OnStatusChanged(taskStatusList, installSucceededCount);
            }
        }

        void downloadAndInstallManager_RequestTaskTimeOut(object sender, string error)
        {
            OnRequestTaskTimeOut(error);
        }
        #endregion

        /// <summary>
        /// 设置初始的已经下载过的App个数，只能在结束状态才有效
        /// </summary>
        /// <param name="count">相应的不小于0的个数</param>
        public void SetInitDownloadedAppCount(long count)
        {
            if (!mIsWorking && count >= 0)
            {
                lock (mDownloadedAppCountLock)
                {
                    mDownloadedAppCount = count;
                }
            }
        }

        //设置已经安装的应用程序的列表 传入手机的客户端结构
        public void SetInstalledString(string str)
        {
            mInstalledAppsStr = str;
            InstallerWorker.GetInstance().SetInstalledString(str);
        }

        /// <summary>
        /// Detaches every handler that the constructor attached to the worker singletons.
        /// </summary>
        ~DownloadAndInstallManager()
        {
            TaskWorker.GetInstance().StatusChanged -= downloadAndInstallManager_StatusChanged;
            TaskWorker.GetInstance().AppFileExisted -= downloadAndInstallManager_AppFileExisted;
            TaskWorker.GetInstance().ExistedAppCountChanged -= downloadAndInstallManager_ExistedAppCountChanged;
            DownloaderWorker.GetInstance().StatusChanged -= downloadAndInstallManager_StatusChanged;
            DownloaderWorker.GetInstance().DownloadedSucceeded -= downloadAndInstallManager_DownloadedSucceeded;
            InstallerWorker.GetInstance().StatusChanged -= downloadAndInstallManager_StatusChanged;
            TaskWorker.GetInstance().SubmitPackageExtraMessage -= downloadAndInstallManager_SubmitPackageExtraMessage;
            TaskWorker.GetInstance().RequestTaskTimeOut -= downloadAndInstallManager_RequestTaskTimeOut;
        }
    }
}
