/*
 * Keeps one process-wide list of app download and install tasks and hands them out to worker
 * loops. AddTask and the two AddOfflineTask overloads turn server or offline app records into
 * AppTask entries, matched by TemplateId, and give each a waiting, no-match or ready-to-install
 * status. Each change is announced through StatusChanged and related events, which mostly carry
 * cloned snapshots. Workers call GetNextTask to claim the next waiting download or install, while
 * ReDownload, ReInstall and CancelTask move single tasks between statuses. The task list is
 * guarded by mTaskListLock and the package and app id lists by mIdListLock; Start must run before
 * adds or status requests take effect.
 */
using System;
using System.Net;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using System.Text;
using System.IO;
using Tools;
using Newtonsoft.Json;
using Logger;

namespace ClientUtils
{
    /// <summary>
    /// 任务提取工具
    /// </summary>
    class TaskWorker
    {
        /// <summary>
        /// 任务状态改契事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="taskStatusList"></param>
        /// <param name="isMustTrigger">强制触发</param>
        public delegate void StatusChangedEventHandler(object sender, List<AppTask> taskStatusList, bool isMustTrigger);
        /// <summary>
        /// Raised with a list of task snapshots; the final flag is true at every raise site shown
        /// here.
        /// </summary>
        public event StatusChangedEventHandler StatusChanged;

        /// <summary>
        /// 应用文件存在事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="task"></param>
        public delegate void AppFileExistedEventHandler(object sender, AppTask task);
        /// <summary>
        /// Raised with a clone when a newly added server task's file already passed the MD5 check.
        /// </summary>
        public event AppFileExistedEventHandler AppFileExisted;
        /// <summary>
        /// Raised after each AppFileExisted notification and for each task newly added by the
        /// offline overload with a package id, whatever status that task received.
        /// </summary>
        public event EventHandler ExistedAppCountChanged;

        /// <summary>
        /// 提交订单额外消息事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="packageId"></param>
        /// <param name="packageExtraMessage"></param>
        public delegate void SubmitPackageExtraMessageEventHandler(object sender, string packageId, string packageExtraMessage);
        /// <summary>
        /// Raised from AddTask only the first time a given package id is seen, and only when its
        /// extra message is non-empty.
        /// </summary>
        public event SubmitPackageExtraMessageEventHandler SubmitPackageExtraMessage;

        /// <summary>
        /// 请求任务超时事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="error"></param>
        public delegate void RequestTaskTimeOutEventHandler(object sender, string error);
        public event RequestTaskTimeOutEventHandler RequestTaskTimeOut;

        /// <summary>
        /// Copied onto every AppTask built from server data, so it must be set before AddTask to
        /// affect those downloads.
        /// </summary>
        public WebProxy Proxy { get; set; }

        /// <summary>
        /// 任务类型
        /// </summary>
        public enum TaskType
        {
            /// <summary>
            /// 下载任务
            /// </summary>
            Downloader,
            /// <summary>
            /// 安装任务
            /// </summary>
            Installer
        }

        /// <summary>
        /// Guards lazy creation of sInstance; every GetInstance call takes this lock, not only the
        /// first.
        /// </summary>
        private static object sInstanceLock = new object();

        /// <summary>
        /// Private so that GetInstance is the only way to obtain a worker.
        /// </summary>
        private TaskWorker()
        {
        }

        /// <summary>
        /// Returns the single shared worker, creating it on first use under sInstanceLock so
        /// concurrent first calls still yield one instance.
        /// </summary>
        public static TaskWorker GetInstance()
        {
            lock (sInstanceLock)
            {
                if (sInstance == null)
                {
                    sInstance = new TaskWorker();
                }
            }
            return sInstance;
        }

        /// <summary>
        /// Groups a package id, its extra message and an app id map, and carries mutable submit and
        /// failure counters.
        /// </summary>
        private class RequestTaskInfo
        {
            public string PackageId { get; private set; }
            public string PackageExtraMessage { get; private set; }
            public bool IsSubmittedPackageExtraMessage { get; set; }
            public Dictionary<string, string> AppIdDic { get; private set; }
            public int FailedCount { get; set; }

            /// <summary>
            /// Starts every field at an empty, non-null value, so the public constructor only
            /// overwrites what it is given.
            /// </summary>
            private RequestTaskInfo()
            {
                PackageId = string.Empty;
                PackageExtraMessage = string.Empty;
                IsSubmittedPackageExtraMessage = false;
                AppIdDic = new Dictionary<string, string>();
                FailedCount = 0;
            }

            /// <summary>
            /// Copies the incoming map entry by entry rather than keeping the caller's dictionary;
            /// a null map leaves AppIdDic empty.
            /// </summary>
            public RequestTaskInfo(Dictionary<string, string> appIdDic, string packageId = null, string packageExtraMessage = null)
                : this()
            {
                // The extra message is kept only alongside a non-empty package id; with no id both
                // stay empty strings even if a message was passed.
                if (!string.IsNullOrEmpty(packageId))
                {
                    PackageId = packageId;
                    PackageExtraMessage = packageExtraMessage;
                }

                if (appIdDic != null)
                {
                    foreach (var kv in appIdDic)
                    {
                        // Entries with an empty key are dropped from the copy.
                        if (!string.IsNullOrEmpty(kv.Key))
                        {
                            AppIdDic.Add(kv.Key, kv.Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Every task known since the last Start, in insertion order; GetNextTask scans it front to
        /// back, so earlier tasks are claimed first.
        /// </summary>
        private List<AppTask> mTaskList = new List<AppTask>();
        private object mTaskListLock = new object();
        /// <summary>
        /// Phone model id set by SetMobileId and passed to the offline app lookup.
        /// </summary>
        private string mMobileId;
        private string mSavePath;

        /// <summary>
        /// 清理APP保存路径
        /// </summary>
        public string SavePath
        {
            get
            {
                return mSavePath;
            }

            set
            {
                // A null or empty value picks a folder named app beside the base directory, e.g.
                // base directory C:\prog\bin\ gives C:\prog\app.
                if (string.IsNullOrEmpty(value))
                {
                    DirectoryInfo d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                    mSavePath = Path.Combine(d.Parent.FullName, "app");
                }
                else
                {
                    mSavePath = value;
                }
            }
        }

        private static TaskWorker sInstance;
        /// <summary>
        /// Volatile because thread-pool callbacks read it while Start and Stop change it from other
        /// threads.
        /// </summary>
        private volatile bool mIsWorking = false;

        /// <summary>
        /// Package ids seen since Start, joined by GetPackageIds.
        /// </summary>
        private List<string> mPackageIdList = new List<string>();
        /// <summary>
        /// AppIdForOrder values of tasks handled since Start, joined by GetAppIds.
        /// </summary>
        private List<string> mAppIdList = new List<string>();
        private object mIdListLock = new object();

        /// <summary>
        /// 添加下载任务
        /// </summary>
        /// <param name="appInfoDic"></param>
        /// <param name="packageId"></param>
        /// <param name="packageExtraMessage"></param>
        public void AddTask(Dictionary<ServerAppInfo, string> appInfoDic, string packageId = null, string packageExtraMessage = null)
        {
            // Adds made before Start or after Stop are dropped silently.
            if (!mIsWorking)
            {
                return;
            }

            // The work runs on a thread-pool thread, so the caller returns at once and
            // StatusChanged and the other events fire on that thread.
            ThreadPool.QueueUserWorkItem(state =>
            {
                if (appInfoDic != null)
                {
                    if (!string.IsNullOrEmpty(packageId))
                    {
                        // Only the first sighting of a package id records it and may submit its
                        // extra message; later calls with the same id skip both.
                        if (!mPackageIdList.Contains(packageId))
                        {
                            lock (mIdListLock)
                            {
                                mPackageIdList.Add(packageId);
                            }

                            if (!string.IsNullOrEmpty(packageExtraMessage))
                            {
                                OnSubmitPackageExtraMessage(packageId, packageExtraMessage);
                            }
                        }
                    }

                    // Each dictionary key is one server app record and its value is that app's
                    // extra message.
                    foreach (var kv in appInfoDic)
                    {
                        try
                        {
                            ServerAppInfo sInfo = kv.Key;
                            string extraMsg = kv.Value;

                            // Checked for each item so Stop ends a long batch early; items already
                            // handled keep their state.
                            if (!mIsWorking)
                            {
                                break;
                            }

                            // Records without an order app id are skipped entirely and never reach
                            // mAppIdList.
                            if (sInfo == null || string.IsNullOrEmpty(sInfo.AppIdForOrder))
                            {
                                continue;
                            }

                            AppTask task = appInfo2Task(sInfo);
                            bool isMatch = sInfo.IsMatch;
                            // The MD5 is checked before taking the lock, so hashing a large file
                            // does not hold up other users of the task list.
                            bool isFileExisted = checkFileMD5(task.AppSavePath, task.AppMD5);
                            string appIdForTask = sInfo.AppIdForOrder;

                            string tempAppId = task.TemplateId;
                            task.ExtraMessage = extraMsg;

                            AppTask t = null;
                            lock (mTaskListLock)
                            {
                                // An existing task with the same TemplateId, compared
                                // case-insensitively, decides whether this record updates,
                                // replaces or is added.
                                AppTask temp = mTaskList.Find(s1 => s1.TemplateId.Equals(tempAppId, StringComparison.OrdinalIgnoreCase));
                                if (temp != null)
                                {
                                    // A non-matching app marks the existing task NoMatch in every
                                    // status, even one that is downloading.
                                    if (!isMatch)
                                    {
                                        temp.TaskStatus = AppTask.TaskAllStatus.NoMatch;
                                        temp.ErrorInfo = "应用不匹配";

                                        t = temp;
                                        Logger.Logger.GetLogger(this).Info("应用不匹配：" + temp.AppName);
                                    }
                                    else
                                    {
                                        // Tasks in these three states are swapped for the freshly
                                        // built task in WaitingDownload, keeping the old task's
                                        // extra message.
                                        if (temp.TaskStatus == AppTask.TaskAllStatus.NetworkError ||
                                            temp.TaskStatus == AppTask.TaskAllStatus.ReAddTask ||
                                            temp.TaskStatus == AppTask.TaskAllStatus.InvalidTask)
                                        {
                                            if (task != null)
                                            {
                                                task.TaskStatus = AppTask.TaskAllStatus.WaitingDownload;
                                                if (mTaskList.Remove(temp))
                                                {
                                                    task.ExtraMessage = temp.ExtraMessage;
                                                    mTaskList.Add(task);
                                                    t = task;
                                                    Logger.Logger.GetLogger(this).Info("重新添加任务：" + task.AppName);
                                                }
                                            }
                                        }
                                        else if (temp.TaskStatus != AppTask.TaskAllStatus.Downloading)   //正在下载的，忽略
                                        {
                                            // For other existing tasks, a missing or wrong file
                                            // sends the task back to WaitingDownload; a good file
                                            // puts it in WaitingInstall.
                                            if (!isFileExisted)
                                            {
                                                temp.TaskStatus = AppTask.TaskAllStatus.WaitingDownload;
                                                Logger.Logger.GetLogger(this).Info("添加任务，但是任务已存在。因文件不存在，所以需重新下载：" + temp.AppName);

                                                t = temp;
                                            }
                                            else
                                            {
                                                temp.TaskStatus = AppTask.TaskAllStatus.WaitingInstall;
                                                t = temp;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // A new record is always appended, even when it does not
                                    // match, so its NoMatch status is visible to listeners.
                                    if (!isMatch)
                                    {
                                        task.TaskStatus = AppTask.TaskAllStatus.NoMatch;
                                        task.ErrorInfo = "应用不匹配";
                                        Logger.Logger.GetLogger(this).Info("成功添加任务，但是应用不匹配：" + task.AppName);
                                    }
                                    else
                                    {
                                        if (!isFileExisted)
                                        {
                                            task.TaskStatus = AppTask.TaskAllStatus.WaitingDownload;
                                            Logger.Logger.GetLogger(this).Info("成功添加任务：" + task.AppName);
                                        }
                                        else
                                        {
                                            // Init is only a holding state here: isFileExisted is
                                            // true, so updateExistedAppTask below moves it to
                                            // WaitingInstall before any event.
                                            task.TaskStatus = AppTask.TaskAllStatus.Init;
                                        }
                                    }
                                    mTaskList.Add(task);

                                    t = task;
                                }
                            }

                            // t is null only for an existing task that was downloading or that
                            // could not be replaced.
                            if (t != null)
                            {
                                //如果文件已存在，则无需下载
                                if (isFileExisted)
                                {
                                    // This updates t, the task held in the queue, so the decrypted
                                    // path and progress are set on the instance listeners see.
                                    updateExistedAppTask(t);

                                    OnAppFileExisted(t);

                                    // Pauses the worker thread briefly before the status event
                                    // that follows.
                                    Thread.Sleep(10);
                                }

                                // Sent as a clone inside a one-item list, so listeners never hold
                                // the live task.
                                OnStatusChanged(t.CloneInfo(), true);
                                Thread.Sleep(20);
                            }

                            // The order app id is recorded even when no event was raised, so
                            // GetAppIds lists every record handled since Start.
                            lock (mIdListLock)
                            {
                                if (!mAppIdList.Contains(appIdForTask))
                                {
                                    mAppIdList.Add(appIdForTask);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure on one record is logged and the loop moves on to the next
                            // record.
                            Logger.Logger.GetLogger(this).Error("转换下载任务异常", ex);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// 重新下载
        /// </summary>
        /// <param name="id"></param>
        /// <returns>是否有匹配的任务</returns>
        public bool ReDownload(string id)
        {
            // Returns true only when a task was actually moved back to WaitingDownload.
            bool result = false;

            if (!mIsWorking)
            {
                return result;
            }

            if (!string.IsNullOrEmpty(id))
            {
                AppTask task = null;
                lock (mTaskListLock)
                {
                    // Only the first task with a matching TemplateId is examined; the loop breaks
                    // there even if that task's status is not eligible.
                    foreach (var m in mTaskList)
                    {
                        if (id.Equals(m.TemplateId, StringComparison.OrdinalIgnoreCase))
                        {
                            AppTask.TaskAllStatus s = m.TaskStatus;
                            // Only failed or cancelled downloads can be retried; any other status
                            // leaves the task alone and raises no event.
                            if (s == AppTask.TaskAllStatus.DownloadFailed ||
                                s == AppTask.TaskAllStatus.CancelDownload)
                            {
                                m.TaskStatus = AppTask.TaskAllStatus.WaitingDownload;
                                result = true;
                                task = m;
                                Logger.Logger.GetLogger(this).Debug("重新下载：" + m.AppName);
                            }
                            break;
                        }
                    }
                }

                if (task != null)
                {
                    // Raised outside the lock; the single-task OnStatusChanged clones the task
                    // before sending it.
                    OnStatusChanged(task, true);
                }
            }
            return result;
        }

        /// <summary>
        /// 重新安装
        /// </summary>
        /// <param name="id"></param>
        /// <returns>是否有匹配的任务</returns>
        public bool ReInstall(string id)
        {
            bool result = false;

            if (!mIsWorking)
            {
                return result;
            }

            if (!string.IsNullOrEmpty(id))
            {
                AppTask task = null;
                lock (mTaskListLock)
                {
                    foreach (var m in mTaskList)
                    {
                        if (id.Equals(m.TemplateId, StringComparison.OrdinalIgnoreCase))
                        {
                            AppTask.TaskAllStatus s = m.TaskStatus;
                            if (s == AppTask.TaskAllStatus.InstallFailed ||
                                s == AppTask.TaskAllStatus.CancelInstall)
                            {
                                // The progress is forced to 100 because the file is treated as
                                // already fully downloaded when the install is retried.
                                m.TaskStatus = AppTask.TaskAllStatus.WaitingInstall;
                                m.DownloadProgres = 100;
                                result = true;
                                task = m;
                                Logger.Logger.GetLogger(this).Debug("重新安装：" + m.AppName);
                            }
                            break;
                        }
                    }
                }

                if (task != null)
                {
                    OnStatusChanged(task, true);
                }
            }
            return result;
        }

        /// <summary>
        /// 取消任务
        /// </summary>
        /// <param name="id"></param>
        /// <returns>是否有匹配的任务</returns>
        public bool CancelTask(string id)
        {
            bool result = false;

            if (!mIsWorking)
            {
                return result;
            }

            if (!string.IsNullOrEmpty(id))
            {
                AppTask task = null;
                lock (mTaskListLock)
                {
                    foreach (var m in mTaskList)
                    {
                        if (id.Equals(m.TemplateId, StringComparison.OrdinalIgnoreCase))
                        {
                            AppTask.TaskAllStatus s = m.TaskStatus;
                            // Waiting downloads, running downloads and waiting installs can be
                            // cancelled; any other status is left unchanged and the method returns
                            // false.
                            if (s == AppTask.TaskAllStatus.WaitingDownload)
                            {
                                m.TaskStatus = AppTask.TaskAllStatus.CancelDownload;
                                result = true;
                            }
                            else if (s == AppTask.TaskAllStatus.Downloading)
                            {
                                // A running download is stopped before its status becomes
                                // CancelDownload.
                                m.Stop();
                                m.TaskStatus = AppTask.TaskAllStatus.CancelDownload;
                                result = true;
                            }
                            else if (s == AppTask.TaskAllStatus.WaitingInstall)
                            {
                                m.TaskStatus = AppTask.TaskAllStatus.CancelInstall;
                                result = true;
                            }
                            // The task is captured whatever its status, so a StatusChanged event
                            // fires even when nothing was cancelled.
                            task = m;
                            Logger.Logger.GetLogger(this).Debug("取消：" + m.AppName);
                            break;
                        }
                    }
                }

                if (task != null)
                {
                    OnStatusChanged(task, true);
                }
            }
            return result;
        }

        /// <summary>
        /// 添加离线应用安装任务(Moile端点击下载或安装按钮触发离线安装)
        /// </summary>
        /// <param name="templateIdList"></param>
        /// <returns></returns>
        public bool AddOfflineTask(List<string> templateIdList)
        {
            // Runs synchronously and returns true if at least one template id produced a new task.
            bool result = false;

            if (!mIsWorking)
            {
                return result;
            }

            if (templateIdList == null)
            {
                return result;
            }

            List<AppTask> taskList = new List<AppTask>();
            foreach (string templateId in templateIdList)
            {
                // Template ids with no offline app on record are skipped.
                AppLib.App app = OfflineTaskWorker.GetInstance().GetOfflineApp(templateId);
                if (app != null)
                {
                    //生成一个新的任务
                    AppTask task = new AppTask();
                    // The offline app's Id is passed for both the template id and the order id,
                    // and its Path is used as the save path.
                    task.Init(app.Name, app.Id, app.Id, app.PackageName, app.Version, app.Md5, string.Empty, app.Path, app.Size);
                    task.TaskStatus = AppTask.TaskAllStatus.WaitingInstall; //执行此处表示应用文件已存在

                    string tempAppId = task.TemplateId;
                    string appIdForOrder = string.Empty;
                    lock (mTaskListLock)
                    {
                        AppTask temp = mTaskList.Find(s1 => tempAppId.Equals(s1.TemplateId, StringComparison.OrdinalIgnoreCase));
                        // An id already in the list is not added again and is left out of the
                        // event list.
                        if (temp == null)
                        {
                            appIdForOrder = task.AppIdForOrder;
                            mTaskList.Add(task);
                            taskList.Add(task.CloneInfo());
                            result = true;
                        }
                    }

                    //加锁下面的语句是为了让OnStatusChanged语句成功调用后，再执行，为的是不让UI界面跳到"下载完成"之类的界面
                    //使用ManualResetEvent也能得到相同效果，但是这样效率更高
                    lock (mIdListLock)
                    {
                        if (!string.IsNullOrEmpty(appIdForOrder) && !mAppIdList.Contains(appIdForOrder))
                        {
                            mAppIdList.Add(appIdForOrder);
                        }
                    }
                }
            }
            // One event carries clones of all newly added tasks; it is raised even when that list
            // is empty.
            OnStatusChanged(taskList, true);
            return result;
        }

        /// <summary>
        /// 添加离线应用安装任务（手机中执行预装命令时触发离线安装）
        /// </summary>
        /// <param name="templateIdList"></param>
        /// <param name="packageId"></param>
        public void AddOfflineTask(List<string> templateIdList, string packageId)
        {
            if (!mIsWorking)
            {
                return;
            }

            // Runs on a thread pool thread; the app list is fetched for the phone set by
            // SetMobileId.
            ThreadPool.QueueUserWorkItem(state =>
            {
                List<AppTask> taskList = new List<AppTask>();

                List<OfflineAppUtils.AppInfo> appList = OfflineTaskWorker.GetInstance().GetOfflineAppList(mMobileId, templateIdList);
                if (appList != null)
                {
                    lock (mIdListLock)
                    {
                        // The package id is recorded once, the first time it appears, and no extra
                        // message is submitted for it here.
                        if (!string.IsNullOrEmpty(packageId))
                        {
                            if (!mPackageIdList.Contains(packageId))
                            {
                                mPackageIdList.Add(packageId);
                            }
                        }
                    }

                    foreach (OfflineAppUtils.AppInfo app in appList)
                    {
                        if (app != null)
                        {
                            AppTask task = new AppTask();

                            //已下载量
                            long resumePoint = 0;
                            // TryParse leaves resumePoint at 0 if the size text is not a number,
                            // e.g. an empty size gives 0 for both downloaded and total size.
                            long.TryParse(app.size, out resumePoint);
                            task.AlreadyDownloadedSize = resumePoint;

                            task.Init(app.appname, app.id.ToString(), app.appid.ToString(), "", app.version, app.md5, string.Empty, app.url, resumePoint);

                            //先检查文件是否已经存在，把状态重置下
                            if (System.IO.File.Exists(task.AppSavePath))
                            {
                                if (checkFileMD5(task.AppSavePath, task.AppMD5))
                                {
                                    task.TaskStatus = AppTask.TaskAllStatus.WaitingInstall;
                                }
                                else
                                {
                                    task.ErrorInfo = "应用验证无效";
                                    task.TaskStatus = AppTask.TaskAllStatus.NoMatch;
                                }
                            }
                            else
                            {
                                task.ErrorInfo = "应用不存在";
                                task.TaskStatus = AppTask.TaskAllStatus.NoMatch;
                            }

                            string tempAppId = task.TemplateId;
                            string appIdForTask = string.Empty;
                            EventArgs e = null;
                            lock (mTaskListLock)
                            {
                                AppTask temp = mTaskList.Find(s1 => tempAppId.Equals(s1.TemplateId, StringComparison.OrdinalIgnoreCase));
                                // A TemplateId already in the list is skipped, so a second call
                                // with the same ids adds nothing and raises nothing for them.
                                if (temp == null)
                                {
                                    appIdForTask = task.AppIdForOrder;
                                    mTaskList.Add(task);
                                    taskList.Add(task.CloneInfo());

                                    e = new EventArgs();
                                }
                            }
                            if (e != null)
                            {
                                // Raised outside the task lock so listeners can call back into
                                // this worker without blocking on mTaskListLock.
                                OnExistedAppCountChanged(e);
                            }

                            //加锁下面的语句是为了让OnStatusChanged语句成功调用后，再执行，为的是不让UI界面跳到"下载完成"之类的界面
                            //使用ManualResetEvent也能得到相同效果，但是这样效率更高
                            lock (mIdListLock)
                            {
                                if (!string.IsNullOrEmpty(appIdForTask) && !mAppIdList.Contains(appIdForTask))
                                {
                                    mAppIdList.Add(appIdForTask);
                                }
                            }
                        }
                    }
                }
                // One event with clones of all tasks added in this call, raised even when appList
                // was null or nothing was new.
                OnStatusChanged(taskList, true);
            });
        }

        /// <summary>
        /// 获取下一个下载/安装任务
        /// </summary>
        /// <returns></returns>
        public AppTask GetNextTask(TaskType taskType)
        {
            AppTask t = null;
            AppTask.TaskAllStatus sContinue = AppTask.TaskAllStatus.Init;
            AppTask.TaskAllStatus sUpdate = AppTask.TaskAllStatus.Init;
            // Downloader claims WaitingDownload tasks and marks them Downloading; any other type
            // claims WaitingInstall and marks them Installing.
            if (taskType == TaskType.Downloader)
            {
                sContinue = AppTask.TaskAllStatus.WaitingDownload;
                sUpdate = AppTask.TaskAllStatus.Downloading;
            }
            else
            {
                sContinue = AppTask.TaskAllStatus.WaitingInstall;
                sUpdate = AppTask.TaskAllStatus.Installing;
            }

            lock (mTaskListLock)
            {
                foreach (AppTask task in mTaskList)
                {
                    // The status change happens under the task lock, so two workers calling at
                    // once cannot claim the same task.
                    if (!task.IsTasking && task.TaskStatus == sContinue)
                    {
                        task.TaskStatus = sUpdate;
                        t = task;
                        break;
                    }
                }
            }

            // Returns the live task, not a clone, so the caller's later status and progress
            // changes show up in the list; null means nothing is waiting.
            return t;
        }

        /// <summary>
        /// Wraps a clone of the task in a one-item list, so callers may pass the live task.
        /// </summary>
        protected void OnStatusChanged(AppTask task, bool isMustTrigger)
        {
            if (StatusChanged != null)
            {
                List<AppTask> stateList = new List<AppTask>();
                stateList.Add(task.CloneInfo());
                StatusChanged(this, stateList, isMustTrigger);
            }
        }

        /// <summary>
        /// Forwards the list unchanged, so callers must pass clones themselves.
        /// </summary>
        protected void OnStatusChanged(List<AppTask> taskStatusList, bool isMustTrigger)
        {
            if (StatusChanged != null)
            {
                StatusChanged(this, taskStatusList, isMustTrigger);
            }
        }

        protected void OnAppFileExisted(AppTask task)
        {
            if (AppFileExisted != null)
            {
                AppTask newTask = task.CloneInfo();
                AppFileExisted(this, newTask);
            }
            // The count event is raised even when no one listens for AppFileExisted.
            OnExistedAppCountChanged(new EventArgs());
        }

        protected void OnExistedAppCountChanged(EventArgs e)
        {
            if (this.ExistedAppCountChanged != null)
            {
                this.ExistedAppCountChanged(this, e);
            }
        }

        protected void OnSubmitPackageExtraMessage(string packageId, string packageExtraMessage)
        {
            string id = packageId;
            string m = packageExtraMessage;
            if (this.SubmitPackageExtraMessage != null)
            {
                this.SubmitPackageExtraMessage(this, id, m);
            }
        }

        protected void OnRequestTaskTimeOut(string error)
        {
            string msg = error;
            if (this.RequestTaskTimeOut != null)
            {
                this.RequestTaskTimeOut(this, msg);
            }
        }

        /// <summary>
        /// 开始执行任务
        /// </summary>
        public void Start()
        {
            // Only the transition from stopped to working clears tasks and id lists; calling Start
            // again while working keeps them.
            if (!mIsWorking)
            {
                mIsWorking = true;
                mTaskList.Clear();
                clearIdList();
            }
        }

        /// <summary>
        /// 停止执行任务
        /// </summary>
        public void Stop()
        {
            // Only clears the flag; work already queued runs on and sees it at its next check.
            mIsWorking = false;
        }

        public void SetMobileId(MobileUtil2.Mobile mobile)
        {
            // A null mobile leaves the current id unchanged, while a mobile without a model id
            // throws.
            if (mobile != null)
            {
                if (mobile.PhoneInfo != null && mobile.PhoneInfo.mobileInfo != null && !string.IsNullOrEmpty(mobile.PhoneInfo.mobileInfo.MODEL_ID))
                {
                    mMobileId = mobile.PhoneInfo.mobileInfo.MODEL_ID;
                }
                else
                {
                    throw new System.ArgumentNullException(this.GetType().FullName + "   SetMobiledId : 手机ID为空");
                }
            }
        }

        /// <summary>
        /// Builds a task whose save path sits under mSavePath and is named by the app's MD5; any
        /// exception, including a path outside the save folder, is logged and yields null.
        /// </summary>
        private AppTask appInfo2Task(ServerAppInfo app)
        {
            try
            {
                if (app == null)
                {
                    return null;
                }

                //此处需要将服务器端的相对路径转换成本地的绝对路径
                string tRelativePath = app.RelativePath;
                // The server path is made relative, as Path.Combine would otherwise return a
                // rooted path and drop mSavePath.
                if (tRelativePath.StartsWith("/"))
                {
                    tRelativePath = tRelativePath.Substring(1);
                }
                string savePath = Path.Combine(mSavePath, tRelativePath);

                //generate new file name
                string fileExtension = Path.GetExtension(savePath);
                string tempFileExtension = string.Empty;
                // For an encrypted .lx file the inner extension is kept too, e.g. relative path
                // /soft/game.apk.lx with MD5 abc becomes soft\abc.apk.lx under mSavePath.
                if (fileExtension.Equals(".lx", StringComparison.OrdinalIgnoreCase))  //对于加过密的.lx文件，取倒数第二个后缀做文件名后缀
                {
                    string tempPath = savePath.Substring(0, savePath.Length - fileExtension.Length);
                    tempFileExtension = Path.GetExtension(tempPath);
                }
                savePath = Path.GetDirectoryName(savePath);

                string fileName = string.Empty;
                if (!string.IsNullOrEmpty(app.MD5))
                {
                    fileName = app.MD5 + tempFileExtension + fileExtension;
                }
                else
                {
                    // Without an MD5, every such app of the same type maps to the same file name
                    // undefined plus its extensions.
                    fileName = "undefined" + tempFileExtension + fileExtension;
                }
                savePath = Path.Combine(savePath, fileName);

                // Relative paths containing .. can resolve outside the save folder, so such tasks
                // are rejected here.
                if (!isUnderSavePath(savePath))
                {
                    throw new InvalidOperationException("应用保存路径超出保存目录：" + savePath);
                }

                AppTask t = new AppTask();
                t.Proxy = this.Proxy;
                //已下载量
                long resumePoint = 0;
                // TryParse leaves resumePoint at 0 when Size is not a number.
                long.TryParse(app.Size, out resumePoint);

                t.Init(app.AppName, app.AppId, app.AppIdForOrder, app.PackageName, app.Version, app.MD5, app.URL, savePath, resumePoint);
                t.TaskStatus = AppTask.TaskAllStatus.Init;

                return t;
            }
            catch (Exception ex)
            {
                Logger.Logger.GetLogger(this).Error("转换任务信息异常，app=" + JsonConvert.SerializeObject(app), ex);
                return null;
            }
        }

        private bool isUnderSavePath(string path)
        {
            // A trailing separator is added so a sibling folder with a longer name does not pass,
            // e.g. base D:\apps accepts D:\apps\x\a.apk but rejects D:\apps2\a.apk.
            string basePath = string.IsNullOrEmpty(mSavePath) ? Directory.GetCurrentDirectory() : Path.GetFullPath(mSavePath);
            basePath = basePath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // Both paths are made absolute first, so segments like .. are resolved before the
            // prefix compare.
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        private void updateExistedAppTask(AppTask task)
        {
            if (task == null)
            {
                Logger.Logger.GetLogger(this).Error("检查APP文件时，传入参数不正确！");
                return;
            }

            //.lx文件解密为未加密的文件
            if (task.AppSavePath.EndsWith(".lx"))
            {
                string oldAppSavePath = task.AppSavePath;

                string newAppSavePath = oldAppSavePath.Substring(0, oldAppSavePath.Length - ".lx".Length);
                if (EnciphermentUtils.EnciphermentUtils.DecryptData(oldAppSavePath, newAppSavePath))
                {
                    task.AppSavePath = newAppSavePath;
                }
            }

            // The task is marked fully downloaded and ready to install, with downloaded size set
            // to the app size and progress to 100.
            task.TaskStatus = AppTask.TaskAllStatus.WaitingInstall;
            task.AlreadyDownloadedSize = task.AppSize;
            task.DownloadProgres = 100;

            Logger.Logger.GetLogger(this).Debug("已存在应用文件：" + task.AppName);
        }

        private bool checkFileMD5(string filePath, string md5)
        {
            // An empty path or an empty expected hash counts as a mismatch, so the file is treated
            // as absent.
            if (string.IsNullOrEmpty(filePath) || string.IsNullOrEmpty(md5))
            {
                return false;
            }

            string fileMD5 = MD5Helper.GetMd5OfFile(filePath);
            // The hashes are compared ignoring case, so upper- and lower-case hex digits both
            // match.
            bool isRight = !string.IsNullOrEmpty(fileMD5) && fileMD5.Equals(md5, StringComparison.OrdinalIgnoreCase);

            return isRight;
        }

        /// <summary>
        /// Returns clones, so callers can read or change them without affecting queued tasks.
        /// </summary>
        public List<AppTask> GetCurStatus()
        {
            List<AppTask> taskList = new List<AppTask>();
            lock (mTaskListLock)
            {
                foreach (AppTask task in mTaskList)
                {
                    AppTask t = task.CloneInfo();
                    taskList.Add(t);
                }
            }
            return taskList;
        }

        /// <summary>
        /// Returns the live task objects in a new list, so changes to them affect the queue.
        /// </summary>
        public List<AppTask> GetCurStatusNoCache()
        {
            List<AppTask> taskList = new List<AppTask>();
            lock (mTaskListLock)
            {
                foreach (AppTask task in mTaskList)
                {
                    taskList.Add(task);
                }
            }
            return taskList;
        }

        /// <summary>
        /// 获取已下载的数据长度（当前任务所有文件的总长度）
        /// </summary>
        public long GetCurAllDownloadedLength()
        {
           // Sums AlreadyDownloadedSize over every task in the list, including finished and failed
           // ones.
           long result = 0 ;
           lock(mTaskListLock)
           {
               foreach (AppTask appTask in mTaskList)
               {
                   if (appTask != null)
                   {
                       result = result + appTask.AlreadyDownloadedSize;
                   }
               }
           }
           return result;
        }

        /// <summary>
        /// 获取正在下载或安装的任务列表
        /// </summary>
        /// <returns></returns>
        public List<AppTask> GetDownloadingOrInstallingTaskList()
        {
            List<AppTask> result = new List<AppTask>();
            lock (mTaskListLock)
            {
                foreach (AppTask task in mTaskList)
                {
                    // Only tasks currently Downloading or Installing are returned, as clones.
                    if (task.TaskStatus == AppTask.TaskAllStatus.Downloading || task.TaskStatus == AppTask.TaskAllStatus.Installing)
                    {
                        AppTask t = task.CloneInfo();
                        result.Add(t);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 获取安装成功应用的个数
        /// </summary>
        /// <returns></returns>
        public int GetInstallSucceededCount()
        {
            int count = 0;
            lock (mTaskListLock)
            {
                foreach (AppTask task in mTaskList)
                {
                    if (task != null && task.TaskStatus == AppTask.TaskAllStatus.InstallSucceeded)
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// 获取PackageIds ，以“:”分割
        /// </summary>
        /// <returns></returns>
        public string GetPackageIds()
        {
            // Joins in the order ids were first seen, e.g. p1 and p2 give p1:p2; an empty list
            // gives an empty string.
            StringBuilder sb = new StringBuilder();
            lock (mIdListLock)
            {
                foreach (string s in mPackageIdList)
                {
                    if (sb.Length != 0)
                    {
                        sb.Append(":");
                    }
                    sb.Append(s);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// 获取AppIds，以“:”分割
        /// </summary>
        /// <returns></returns>
        public string GetAppIds()
        {
            // Same join as GetPackageIds, over the recorded order app ids.
            StringBuilder sb = new StringBuilder();
            lock (mIdListLock)
            {
                foreach (string s in mAppIdList)
                {
                    if (sb.Length != 0)
                    {
                        sb.Append(":");
                    }
                    sb.Append(s);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Called from Start so that each session reports only the ids added since it began.
        /// </summary>
        private void clearIdList()
        {
            lock (mIdListLock)
            {
                mAppIdList.Clear();
            }
            lock (mIdListLock)
            {
                mPackageIdList.Clear();
            }
        }
    }
}
