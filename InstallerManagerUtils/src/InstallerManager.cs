using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Adb;
using AssistantDataProvider;
using InstallCheckUtils;
using MobileUtil2;
using OrderUtils;
using Tools;
using WebDataType;

namespace InstallerManagerUtils
{
    /// <summary>
    /// 安装任务队列，普通任务与静默任务共用一个（GetInstance）。Start 后一个线程按加入的先后把等待的任务装到当前手机上
    /// （覆盖安装）：证书不一致时先卸载再装一次；超时时已安装列表里有该包名即算成功，否则交给 InstallChecker 等结果。
    /// 装完或失败的任务移出队列。两次 Stop 之间装过的带订单编号的普通任务，在 Stop 时生成一个订单存入发件箱；
    /// 要求提交订单的静默任务装好即生成一个静默订单。Init、SetMobile、Start、Stop 可重复调用
    /// </summary>
    public class InstallerManager : IInstallerManager
    {
        public event EventHandler<UpdatedOrderResultEventArgs> SilentOrderResult;
        public event EventHandler<TaskArgs> SilentInstallSucceeded;
        public event EventHandler<TaskArgs> InstallWaiting;
        public event EventHandler<TaskArgs> Installing;
        public event EventHandler<TaskArgs> InstallSucceeded;
        public event EventHandler<TaskArgs> InstallFailed;
        public event EventHandler<TaskArgs> InstallPaused;
        public event EventHandler<TaskArgs> InstallCancel;
        public event EventHandler<TaskArgs> GeneralIllegalTask;
        public event EventHandler BeforeStop;

        private static InstallerManager sInstance;
        private static object sInstanceLock = new object();

        /// <summary>
        /// 队列：等待（WAITTING_FOR_INSTALL）、暂停（INSTALL_DEFAULT）和正在安装（INSTALLING）的任务
        /// </summary>
        private List<NewTask> mTaskList = new List<NewTask>();

        /// <summary>
        /// 安装超时、等 InstallChecker 报告结果的任务
        /// </summary>
        private List<NewTask> mCheckingTaskList = new List<NewTask>();
        private object mTaskListLock = new object();
        private AutoResetEvent mTaskAddedEvent = new AutoResetEvent(false);

        private object mIsWorkingLock = new object();
        private volatile bool mIsWorking;

        /// <summary>
        /// 本次 Start 的标记：Stop 后再 Start 时，上一次的安装线程装完手上的任务即退出
        /// </summary>
        private object mRound;
        private Mobile mMobile;
        private ApkInstallLocationMode mApkInstallLocation = ApkInstallLocationMode.AUTO;
        private ClientTypeMode mClientTypeMode;
        private string mInstalledString;
        private InstallChecker mInstallChecker;

        /// <summary>
        /// 上次 Stop 以来装完或失败的普通任务，及加入的应用包编号、安装成功的大小（字节）和用时（毫秒），Stop 时写入订单
        /// </summary>
        private List<NewTask> mOrderTaskList = new List<NewTask>();
        private List<string> mPackageIdList = new List<string>();
        private long mSucceededSize;
        private long mSucceededTime;

        public string CustomPhoneNumber { get; set; }

        private InstallerManager()
        {
            mInstallChecker = InstallChecker.GetInstance();
            mInstallChecker.InstallSucceeded += mInstallChecker_InstallSucceeded;
            mInstallChecker.InstallFailed += mInstallChecker_InstallFailed;
        }

        public static InstallerManager GetInstance()
        {
            if (sInstance == null)
            {
                lock (sInstanceLock)
                {
                    if (sInstance == null)
                    {
                        sInstance = new InstallerManager();
                    }
                }
            }
            return sInstance;
        }

        public void Init(ClientTypeMode clientTypeMode)
        {
            mClientTypeMode = clientTypeMode;
        }

        public void SetApkInstallLocation(ApkInstallLocationMode apkInstallLocation)
        {
            mApkInstallLocation = apkInstallLocation;
        }

        /// <summary>
        /// 安卓手机同时开始 InstallChecker；null 表示手机已断开
        /// </summary>
        public void SetMobile(Mobile mobile)
        {
            mMobile = mobile;
            AndroidMobile androidMobile = mobile as AndroidMobile;
            if (androidMobile != null)
            {
                mInstallChecker.Start(androidMobile);
            }
        }

        public void SetInstalledString(string installedString)
        {
            mInstalledString = installedString;
        }

        /// <summary>
        /// 已在工作或没有手机时不做什么
        /// </summary>
        public void Start()
        {
            lock (mIsWorkingLock)
            {
                if (mIsWorking)
                {
                    return;
                }
                if (mMobile == null)
                {
                    Logger.Logger.GetLogger(this).Info("没有手机，安装队列不开始");
                    return;
                }
                mIsWorking = true;
                mRound = new object();
                Thread thread = new Thread(work);
                thread.IsBackground = true;
                thread.Start(mRound);
            }
        }

        /// <summary>
        /// 不等正在安装的任务装完；队列中的任务留到下次 Start
        /// </summary>
        public void Stop()
        {
            if (!mIsWorking)
            {
                return;
            }
            raise(BeforeStop);
            lock (mIsWorkingLock)
            {
                if (!mIsWorking)
                {
                    return;
                }
                mIsWorking = false;
            }
            mTaskAddedEvent.Set();
            mInstallChecker.Stop();
            submitOrder();
            CustomPhoneNumber = string.Empty;
        }

        /// <summary>
        /// 同 ID（不分大小写）的任务已在队列中时不再加入
        /// </summary>
        public void AddTask(NewTask task)
        {
            if (task == null || string.IsNullOrEmpty(task.ID))
            {
                return;
            }
            lock (mTaskListLock)
            {
                if (find(mTaskList, task.ID) != null)
                {
                    return;
                }
                task.InstallProgress = 0;
                task.SetInstallStatus(NewTask.InstallTaskStatus.WAITTING_FOR_INSTALL);
                mTaskList.Add(task);
            }
            raise(InstallWaiting, task);
            mTaskAddedEvent.Set();
        }

        public void AddTaskByExternalApp(NewTask task, out NewTask resultTask)
        {
            resultTask = task;
            if (task == null)
            {
                return;
            }
            lock (mTaskListLock)
            {
                NewTask queued = string.IsNullOrEmpty(task.MD5) ? null
                    : mTaskList.Find(t => task.MD5.Equals(t.MD5, StringComparison.OrdinalIgnoreCase));
                if (queued != null)
                {
                    resultTask = queued;
                    return;
                }
            }
            AddTask(task);
        }

        public void AddPackageId(string packageId)
        {
            lock (mTaskListLock)
            {
                if (!string.IsNullOrEmpty(packageId) && !mPackageIdList.Contains(packageId))
                {
                    mPackageIdList.Add(packageId);
                }
            }
        }

        public void ClearAllGeneralTask()
        {
            List<NewTask> removed;
            lock (mTaskListLock)
            {
                removed = mTaskList.FindAll(t => t.Silent == null && !t.IsTargetInstallStatus(NewTask.InstallTaskStatus.INSTALLING));
                mTaskList.RemoveAll(removed.Contains);
            }
            foreach (NewTask task in removed)
            {
                task.SetInstallStatus(NewTask.InstallTaskStatus.INSTALL_DEFAULT);
                raise(InstallCancel, task);
            }
        }

        /// <summary>
        /// 正在安装的任务不能移出
        /// </summary>
        public void RemoveTask(string taskId)
        {
            NewTask task;
            lock (mTaskListLock)
            {
                task = find(mTaskList, taskId);
                if (task == null || task.IsTargetInstallStatus(NewTask.InstallTaskStatus.INSTALLING))
                {
                    return;
                }
                mTaskList.Remove(task);
            }
            task.SetInstallStatus(NewTask.InstallTaskStatus.INSTALL_DEFAULT);
            raise(InstallCancel, task);
        }

        /// <summary>
        /// 只有等待中的任务能暂停
        /// </summary>
        public void PauseTask(string taskId)
        {
            NewTask task;
            lock (mTaskListLock)
            {
                task = find(mTaskList, taskId);
                if (task == null || !task.IsTargetInstallStatus(NewTask.InstallTaskStatus.WAITTING_FOR_INSTALL))
                {
                    return;
                }
                task.SetInstallStatus(NewTask.InstallTaskStatus.INSTALL_DEFAULT);
            }
            raise(InstallPaused, task);
        }

        public void ResumeTask(NewTask task)
        {
            if (task == null)
            {
                return;
            }
            NewTask paused;
            lock (mTaskListLock)
            {
                paused = find(mTaskList, task.ID);
                if (paused != null)
                {
                    if (!paused.IsTargetInstallStatus(NewTask.InstallTaskStatus.INSTALL_DEFAULT))
                    {
                        return;
                    }
                    paused.SetInstallStatus(NewTask.InstallTaskStatus.WAITTING_FOR_INSTALL);
                }
            }
            if (paused == null)
            {
                AddTask(task);
                return;
            }
            raise(InstallWaiting, paused);
            mTaskAddedEvent.Set();
        }

        /// <summary>
        /// 安装线程：取第一个等待的任务装上；没有时等任务加入
        /// </summary>
        private void work(object round)
        {
            while (mIsWorking && round == mRound)
            {
                NewTask task = null;
                Mobile mobile = mMobile;
                if (mobile != null)
                {
                    lock (mTaskListLock)
                    {
                        task = mTaskList.Find(t => t.IsTargetInstallStatus(NewTask.InstallTaskStatus.WAITTING_FOR_INSTALL));
                        if (task != null)
                        {
                            task.SetInstallStatus(NewTask.InstallTaskStatus.INSTALLING);
                        }
                    }
                }
                if (task == null)
                {
                    mTaskAddedEvent.WaitOne(500);
                    continue;
                }
                try
                {
                    install(task, mobile);
                }
                catch (Exception e)
                {
                    Logger.Logger.GetLogger(this).Error("安装过程中出错", e);
                    onFailed(task, "未知错误");
                }
            }
            Logger.Logger.GetLogger(this).Debug("安装线程" + Thread.CurrentThread.ManagedThreadId + "已退出");
        }

        private void install(NewTask task, Mobile mobile)
        {
            task.InstallProgress = 0;
            task.ErrorInfo = null;
            raise(Installing, task);
            string apkPath = task.FilePath;
            if (string.IsNullOrEmpty(apkPath) || !File.Exists(apkPath))
            {
                onFailed(task, "安装文件不存在");
                return;
            }
            if (!string.IsNullOrEmpty(task.MD5) && !task.MD5.Equals(MD5Helper.GetMd5OfFile(apkPath), StringComparison.OrdinalIgnoreCase))
            {
                if (task.Silent == null)
                {
                    removeTask(task);
                    task.SetInstallStatus(NewTask.InstallTaskStatus.INSTALL_FAILED);
                    task.ErrorInfo = "安装文件校验失败";
                    raise(GeneralIllegalTask, task);
                }
                else
                {
                    onFailed(task, "安装文件校验失败");
                }
                return;
            }
            // 加密的 "x.apk.lx" 解密为 "x.apk" 再装；解密失败时装原文件（由手机报错）
            if (apkPath.EndsWith(".lx", StringComparison.OrdinalIgnoreCase))
            {
                string dest = apkPath.Substring(0, apkPath.Length - 3);
                if (EnciphermentUtils.EnciphermentUtils.DecryptData(apkPath, dest))
                {
                    apkPath = dest;
                }
            }

            long size = new FileInfo(apkPath).Length;
            object result;
            Stopwatch watch = Stopwatch.StartNew();
            using (startProgress(task, mobile, size))
            {
                result = install(mobile, apkPath, task.PackageName);
            }
            watch.Stop();

            if (result.Equals(AdbErrno.OK))
            {
                mobile.updateInstallSpeed(size, size * 1000.0 / watch.ElapsedMilliseconds);
                onSucceeded(task, size, watch.ElapsedMilliseconds);
            }
            else if (result.Equals(AdbErrno.TIMEOUT) && !string.IsNullOrEmpty(task.PackageName))
            {
                if (isInstalled(task.PackageName))
                {
                    onSucceeded(task, size, watch.ElapsedMilliseconds);
                }
                else
                {
                    // 手机可能仍在安装：InstallChecker 轮询已安装列表后报告结果
                    lock (mTaskListLock)
                    {
                        mTaskList.Remove(task);
                        mCheckingTaskList.Add(task);
                    }
                    mInstallChecker.AddPackageName(task.PackageName);
                }
            }
            else
            {
                onFailed(task, result.ToString());
            }
        }

        /// <summary>
        /// 覆盖安装；安卓手机上证书不一致时卸载旧的再装一次，卸载失败时保留第一次的结果
        /// </summary>
        private object install(Mobile mobile, string apkPath, string packageName)
        {
            object result;
            try
            {
                result = mobile.install(apkPath, mApkInstallLocation, true);
                if (result.Equals(InstallErrno.INSTALL_PARSE_FAILED_INCONSISTENT_CERTIFICATES)
                    && !string.IsNullOrEmpty(packageName) && mobile is AndroidMobile && mobile.uninstall(packageName))
                {
                    result = mobile.install(apkPath, mApkInstallLocation, true);
                }
            }
            catch (Exception e)
            {
                result = "未知安装异常";
                Logger.Logger.GetLogger(this).Error("未知安装异常", e);
            }
            return result;
        }

        /// <summary>
        /// 每秒按手机上次的安装速度估计进度并触发 Installing，最多到 98
        /// </summary>
        private Timer startProgress(NewTask task, Mobile mobile, long size)
        {
            long step = size > 0 ? (long)(mobile.getInstallSpeed(size) * 100 / size) : 25;
            int increment = (int)Math.Max(2, Math.Min(25, step));
            return new Timer(state =>
            {
                if (task.IsTargetInstallStatus(NewTask.InstallTaskStatus.INSTALLING) && task.InstallProgress + increment < 99)
                {
                    task.InstallProgress += increment;
                    raise(Installing, task);
                }
            }, null, 1000, 1000);
        }

        private bool isInstalled(string packageName)
        {
            string installed = mInstalledString;
            return !string.IsNullOrEmpty(installed) && !string.IsNullOrEmpty(packageName)
                && installed.Contains(string.Format("\"PakcageName\":\"{0}\"", packageName));
        }

        private void onSucceeded(NewTask task, long size, long time)
        {
            removeTask(task);
            lock (mTaskListLock)
            {
                if (task.Silent == null)
                {
                    mOrderTaskList.Add(task);
                    mSucceededSize += size;
                    mSucceededTime += time;
                }
            }
            task.InstallProgress = 100;
            task.ErrorInfo = "";
            task.SetInstallStatus(NewTask.InstallTaskStatus.INSTALL_SUCCESS);
            Logger.Logger.GetLogger(this).Info(task.Name + "(" + task.PackageName + ") 安装成功");
            raise(InstallSucceeded, task);
            if (task.Silent != null)
            {
                raise(SilentInstallSucceeded, task);
                if (task.Silent.IsSubmitOrder)
                {
                    submitSilentOrder(task);
                }
            }
        }

        private void onFailed(NewTask task, string error)
        {
            removeTask(task);
            lock (mTaskListLock)
            {
                if (task.Silent == null)
                {
                    mOrderTaskList.Add(task);
                }
            }
            task.InstallProgress = 0;
            task.ErrorInfo = error;
            task.SetInstallStatus(NewTask.InstallTaskStatus.INSTALL_FAILED);
            Logger.Logger.GetLogger(this).Info(task.Name + "(" + task.PackageName + ") 安装失败：" + error);
            raise(InstallFailed, task);
        }

        private void removeTask(NewTask task)
        {
            lock (mTaskListLock)
            {
                mTaskList.Remove(task);
                mCheckingTaskList.Remove(task);
            }
        }

        private void mInstallChecker_InstallSucceeded(object sender, SucceededEventArgs e)
        {
            NewTask task;
            lock (mTaskListLock)
            {
                task = mCheckingTaskList.Find(t => t.PackageName == e.PackageName);
            }
            if (task != null)
            {
                onSucceeded(task, 0, 0);
            }
        }

        private void mInstallChecker_InstallFailed(object sender, FailedEventArgs e)
        {
            List<NewTask> failed;
            lock (mTaskListLock)
            {
                failed = mCheckingTaskList.FindAll(t => e.PackageNameList.Exists(p => p.Equals(t.PackageName, StringComparison.OrdinalIgnoreCase)));
            }
            foreach (NewTask task in failed)
            {
                onFailed(task, e.Error);
            }
        }

        /// <summary>
        /// 上次 Stop 以来的普通任务写成一个应用安装订单（编号以 ":" 连接），存入发件箱
        /// </summary>
        private void submitOrder()
        {
            List<NewTask> tasks;
            List<string> packageIds;
            long size;
            long time;
            lock (mTaskListLock)
            {
                tasks = mOrderTaskList.FindAll(t => !string.IsNullOrEmpty(t.AppIdForOrder));
                packageIds = new List<string>(mPackageIdList);
                size = mSucceededSize;
                time = mSucceededTime;
                mOrderTaskList.Clear();
                mPackageIdList.Clear();
                mSucceededSize = 0;
                mSucceededTime = 0;
            }
            if (tasks.Count == 0)
            {
                return;
            }
            try
            {
                LocalOrder order = OrderWorker.CreateOrder(mMobile, mClientTypeMode, OrderInfo.APP_SERVICE_ID, false);
                if (order == null)
                {
                    return;
                }
                List<string> all = new List<string>();
                List<string> succeeded = new List<string>();
                List<string> failed = new List<string>();
                List<string> repeated = new List<string>();
                foreach (NewTask task in tasks)
                {
                    all.Add(task.AppIdForOrder);
                    if (task.IsTargetInstallStatus(NewTask.InstallTaskStatus.INSTALL_SUCCESS))
                    {
                        succeeded.Add(task.AppIdForOrder);
                        // 连接手机时已装有的应用记为重复安装
                        if (isInstalled(task.PackageName))
                        {
                            repeated.Add(task.AppIdForOrder);
                        }
                    }
                    else
                    {
                        failed.Add(task.AppIdForOrder);
                    }
                }
                order.DOWNLOAD_APPS = string.Join(":", all);
                order.DOWNLOAD_APPRPS = string.Join(":", packageIds);
                order.SUCCEE_APPS = succeeded.Count == 0 ? null : string.Join(":", succeeded);
                order.FAIL_APPS = failed.Count == 0 ? null : string.Join(":", failed);
                order.REPEAT_APPS = repeated.Count == 0 ? null : ":" + string.Join(":", repeated) + ":";
                // 字节折合 KB、毫秒折合秒，不足 1 的非零值记为 1
                order.INST_APP_SUCC_SIZE = (size > 0 && size < 1024) ? "1" : (size / 1024).ToString();
                order.INST_APP_SUCC_TIME = (time > 0 && time < 1000) ? "1" : (time / 1000).ToString();
                order.MOBILE_NUM = CustomPhoneNumber ?? string.Empty;
                OrderOutbox.GetInstance().Add(order);
            }
            catch (Exception e)
            {
                Logger.Logger.GetLogger(this).Error("生成安装订单出错", e);
            }
        }

        private void submitSilentOrder(NewTask task)
        {
            try
            {
                LocalOrder order = OrderWorker.CreateOrder(mMobile, mClientTypeMode, OrderInfo.APP_SERVICE_ID, true);
                if (order == null)
                {
                    return;
                }
                order.DOWNLOAD_APPS = task.AppIdForOrder;
                order.SUCCEE_APPS = task.AppIdForOrder;
                order.OrderExtend.SUCCEE_APPS_MD5 = task.MD5;
                OrderOutbox.GetInstance().Add(order);
                EventHandler<UpdatedOrderResultEventArgs> handler = SilentOrderResult;
                if (handler != null)
                {
                    handler(this, new UpdatedOrderResultEventArgs(task, order));
                }
            }
            catch (Exception e)
            {
                Logger.Logger.GetLogger(this).Error("生成静默安装订单出错", e);
            }
        }

        private static NewTask find(List<NewTask> list, string taskId)
        {
            return taskId == null ? null : list.Find(t => taskId.Equals(t.ID, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// 触发事件；处理函数的异常只记日志，不影响安装线程
        /// </summary>
        private void raise(EventHandler<TaskArgs> handler, NewTask task)
        {
            if (handler == null)
            {
                return;
            }
            try
            {
                handler(this, new TaskArgs(task));
            }
            catch (Exception e)
            {
                Logger.Logger.GetLogger(this).Error("安装事件处理出错，任务 " + task.ID, e);
            }
        }

        private void raise(EventHandler handler)
        {
            if (handler == null)
            {
                return;
            }
            try
            {
                handler(this, EventArgs.Empty);
            }
            catch (Exception e)
            {
                Logger.Logger.GetLogger(this).Error("安装事件处理出错", e);
            }
        }
    }
}
