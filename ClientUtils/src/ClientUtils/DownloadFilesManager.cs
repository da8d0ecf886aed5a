/*
 * Manages a queue of file downloads run by at most two worker threads, and reports task status
 * through events. AddTask checks each file's MD5, records new tasks in the master list and the
 * idle queue, and starts workers. Each worker takes the oldest idle task, runs a DownloadTask to
 * completion, and files the task under succeeded, failed or cancelled by ID. ReDownload moves a
 * task from those result dictionaries back to the idle queue. A 500 ms timer limits how often
 * progress updates become batch StatusChanged events. Start must be called before tasks are
 * accepted, and Stop clears the queues and result dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Tools;

namespace ClientUtils
{
    /// <summary>
    /// 下载任务管理
    /// </summary>
    public class DownloadFilesManager
    {
        /// <summary>
        /// 最大下载线程数
        /// </summary>
        private const int MAX_DOWNLOAD_THREAD_COUNT = 2;

        /// <summary>
        /// 状态变更事件触发重试，单位为毫秒
        /// </summary>
        private const int STATUS_CHANGED_INERVAL_TIME = 500;

        /// <summary>
        /// 状态变更
        /// </summary>
        public event StatusChangedEventHandler StatusChanged;

        /// <summary>
        /// 下载成功事件
        /// </summary>
        public event DownloadResultEventHandler DownloadSucceeded;

        /// <summary>
        /// 下载失败事件
        /// </summary>
        public event DownloadResultEventHandler DownloadFailed;

        /// <summary>
        /// 下载停止事件
        /// </summary>
        public event EventHandler Stopped;

        /// <summary>
        /// 所有的task
        /// </summary>
        private List<Task> mAllTaskList = new List<Task>();

        /// <summary>
        /// Guards mAllTaskList. Only AddTask inserts into it, and it checks for the ID (ignoring
        /// case) and inserts under this lock, so the list holds at most one task per ID until Start
        /// clears it.
        /// </summary>
        private object mAllTaskListLock = new object();

        /// <summary>
        /// 空闲的task
        /// </summary>
        private List<Task> mIdleTaskList = new List<Task>();

        /// <summary>
        /// Guards mIdleTaskList, which is FIFO: workers take index 0, while AddTask and redownload
        /// append. A worker may take this lock while holding mDownloadThreadListLock (via
        /// hasIdleTask), so that nesting order must be kept.
        /// </summary>
        private object mIdleTaskListLock = new object();

        /// <summary>
        /// 正在下载的task
        /// </summary>
        private Dictionary<Task, DownloadTask> mDownloadTaskDic = new Dictionary<Task, DownloadTask>();

        /// <summary>
        /// Guards the map from each task a worker is currently running to its DownloadTask;
        /// CancelTask and Stop find running downloads here to call Stop on them.
        /// </summary>
        private object mDownloadTaskDicLock = new object();

        /// <summary>
        /// 下载成功的task
        /// </summary>
        private Dictionary<string, Task> mSucceededTaskDic = new Dictionary<string, Task>();

        /// <summary>
        /// The succeeded, failed and cancelled dictionaries are keyed by task ID with the default
        /// case-sensitive comparer, whereas the list searches compare IDs ignoring case.
        /// </summary>
        private object mSucceededTaskDicLock = new object();

        /// <summary>
        /// 下载失败的task
        /// </summary>
        private Dictionary<string, Task> mFailedTaskDic = new Dictionary<string, Task>();

        private object mFailedTaskDicLock = new object();

        /// <summary>
        /// 取消下载的task
        /// </summary>
        private Dictionary<string, Task> mCancelTaskDic = new Dictionary<string, Task>();

        private object mCancelTaskDicLock = new object();

        /// <summary>
        /// 下载线程列表
        /// </summary>
        private List<Thread> mDownloadThreadList = new List<Thread>();

        /// <summary>
        /// Guards mDownloadThreadList. startDownloadThread fills it up to
        /// MAX_DOWNLOAD_THREAD_COUNT, and each worker removes itself by ManagedThreadId when it
        /// exits.
        /// </summary>
        private object mDownloadThreadListLock = new object();

        /// <summary>
        /// 状态变更定时器
        /// </summary>
        private System.Timers.Timer mStatusChangedTimer;

        /// <summary>
        /// 是否可以触发状态变更事件
        /// </summary>
        private volatile bool mIsCanTriggerStatusChanged;

        /// <summary>
        /// Guards the read-and-clear of mIsCanTriggerStatusChanged in the progress handler; the
        /// timer sets the flag back to true without locking.
        /// </summary>
        private object mIsCanTriggerStatusChangedLock = new object();

        /// <summary>
        /// 是否已开启
        /// </summary>
        private volatile bool mIsWorking;

        /// <summary>
        /// Serialises only the Start/Stop transitions; other code reads the volatile mIsWorking
        /// without this lock.
        /// </summary>
        private object mIsWorkingLock = new object();

        public DownloadFilesManager()
        {
            // This is a process-wide setting, so it raises the concurrent HTTP connection limit
            // for every ServicePoint in the application, not only for these downloads.
            System.Net.ServicePointManager.DefaultConnectionLimit = 20;
        }

        /// <summary>
        /// Wraps a single non-null task in a list; a null task is ignored.
        /// </summary>
        public void AddTask(Task task)
        {
            if (task == null)
            {
                return;
            }

            List<Task> taskList = new List<Task>();
            taskList.Add(task);

            AddTask(taskList);
        }

        public void AddTask(List<Task> taskList)
        {
            // Calls made before Start or after Stop are silently dropped.
            if (mIsWorking
                && taskList != null)
            {
                // The work runs on a thread-pool thread, so this method returns before the tasks
                // are queued, and the StatusChanged events and worker start-up happen on that pool
                // thread.
                ThreadPool.QueueUserWorkItem((state) =>
                    {
                        List<Task> statusChangedTaskList = new List<Task>();

                        foreach (Task task in taskList)
                        {
                            if (task == null)
                            {
                                continue;
                            }

                            //检查下载文件md5
                            bool isCorrect = checkFileMD5(task.FilePath, task.MD5);

                            //检查是否需要重新下载
                            Task tmpTask = null;
                            // The lookup and the insert share one lock, so two concurrent AddTask
                            // calls with the same ID add it only once.
                            lock (mAllTaskListLock)
                            {
                                tmpTask = mAllTaskList.Find(tmpAllTask => tmpAllTask.ID.Equals(task.ID, StringComparison.InvariantCultureIgnoreCase));

                                if (tmpTask == null)
                                {
                                    mAllTaskList.Add(task);
                                }
                            }

                            // A new ID is queued whether or not the file on disk already matches
                            // its MD5; isCorrect only matters for known IDs.
                            if (tmpTask == null)
                            {
                                //添加到空闲任务列表
                                lock (mIdleTaskListLock)
                                {
                                    mIdleTaskList.Add(task);
                                }

                                statusChangedTaskList.Add(task);
                            }
                            else
                            {
                                // For a known ID, the passed-in task object is discarded. The
                                // existing one is re-queued only if the file no longer matches and
                                // that task sits in the failed, cancelled or succeeded dictionary,
                                // because redownload does nothing for idle or running tasks.
                                if (!isCorrect)
                                {
                                    //重新下载
                                    redownload(tmpTask.ID);
                                }
                            }
                        }

                        //触发状态变更事件
                        OnStatusChanged(statusChangedTaskList);

                        //开启下载队列
                        startDownloadThread();

                        Thread.Sleep(100);
                    });
            }
        }

        /// <summary>
        /// Returns true if the ID was waiting (it moves straight to the cancel dictionary) or
        /// running (its DownloadTask is told to stop). Returns false otherwise, for example for a
        /// task that already finished.
        /// </summary>
        public bool CancelTask(string id)
        {
            Task task = null;
            DownloadTask downloadTask = null;

            //查找是否在空闲任务列表
            lock (mIdleTaskListLock)
            {
                task = mIdleTaskList.Find(tmpTask => tmpTask.ID.Equals(id, StringComparison.InvariantCultureIgnoreCase));

                if (task != null)
                {
                    mIdleTaskList.Remove(task);

                    //更新任务状态
                    task.SetDownloadStatus(Task.DownloadTaskStatus.CancelDownload);
                }
            }

            // For a running task no cancel entry is added here; the DownloadPaused handler in
            // download adds it only if the DownloadTask raises that event.
            if (task != null)
            {
                //添加到取消下载任务队列
                lock (mCancelTaskDicLock)
                {
                    mCancelTaskDic.Add(task.ID, task);
                }

                //触发状态变更事件
                OnStatusChanged(task);

                return true;
            }

            //查找正在下载任务
            lock (mDownloadTaskDicLock)
            {
                downloadTask = null;

                foreach (KeyValuePair<Task, DownloadTask> kvp in mDownloadTaskDic)
                {
                    Task tmpTask = kvp.Key;

                    if (id.Equals(tmpTask.ID, StringComparison.InvariantCultureIgnoreCase))
                    {
                        task = tmpTask;
                        downloadTask = kvp.Value;
                        break;
                    }
                }

                if (downloadTask != null)
                {
                    // Stop is called while holding mDownloadTaskDicLock; the worker removes the
                    // entry itself after Join returns.
                    downloadTask.Stop();

                    return true;
                }
            }

            return false;
        }

        public void ReDownload(string id)
        {
            //重新下载
            redownload(id);

            //开启下载队列
            startDownloadThread();
        }

        /// <summary>
        /// Returns a snapshot of the list, but the Task objects are shared, so their status and
        /// progress keep changing under the caller.
        /// </summary>
        public List<Task> GetAllTaskList()
        {
            List<Task> taskList;

            lock (mAllTaskListLock)
            {
                taskList = new List<Task>(mAllTaskList);
            }

            return taskList;
        }

        /// <summary>
        /// 下载方法
        /// </summary>
        private void download()
        {
            // This ID lets the worker find and remove its own entry in mDownloadThreadList on
            // exit.
            int currentThreadId = Thread.CurrentThread.ManagedThreadId;

            Logger.Logger.GetLogger(this).Debug("线程" + currentThreadId + "启动");

            //最大空闲时间超过一定时间则线程退出，单位为100毫秒
            int maxIdleTime = 20;
            
            //空闲时间
            int idleTime = 0;

            while (mIsWorking)
            {
                //获取一个空闲任务
                Task task = null;

                //正在下载的任务
                DownloadTask downloadTask = null;

                // Dequeuing under the lock ensures two workers never take the same task; the
                // status becomes Downloading before other threads can see it has left the queue.
                lock (mIdleTaskListLock)
                {
                    if (mIdleTaskList.Count > 0)
                    {
                        task = mIdleTaskList[0];
                        mIdleTaskList.RemoveAt(0);

                        //设置任务状态
                        task.SetDownloadStatus(Task.DownloadTaskStatus.Downloading);

                        downloadTask = new DownloadTask(task.MD5, task.URL, task.FilePath);

                        //重置空闲时间
                        idleTime = 0;
                    }
                }

                //如果没有空闲任务则休眠一定时间
                if (task == null)
                {
                    // Each empty poll counts once, and the loop sleeps 300 ms per poll, so 20
                    // empty polls mean about 6 seconds without work before the worker exits.
                    idleTime++;

                    lock (mDownloadThreadListLock)
                    {
                        // The exit decision and the self-removal happen under the same lock that
                        // startDownloadThread holds while counting. AddTask queues tasks before
                        // calling startDownloadThread, so either this check sees the new task and
                        // stays, or the thread is already unlisted and a replacement gets started.
                        if (idleTime >= maxIdleTime && !hasIdleTask())
                        {
                            //线程退出
                            for (int i = mDownloadThreadList.Count - 1; i >= 0; i--)
                            {
                                Thread tmpThread = mDownloadThreadList[i];
                                if (tmpThread.ManagedThreadId == currentThreadId)
                                {
                                    mDownloadThreadList.RemoveAt(i);
                                    break;
                                }
                            }

                            break;
                        }
                    }

                    Thread.Sleep(300);
                    continue;
                }

                // Registered before Start so that CancelTask and Stop can reach the download while
                // it runs.
                lock (mDownloadTaskDicLock)
                {
                    mDownloadTaskDic.Add(task, downloadTask);
                }

                //开启下载任务
                downloadTask.DownloadSpeed += delegate(double speed)
                {
                    if (task != null)
                    {
                        task.DownloadSpeed = speed;
                    }
                };

                downloadTask.ProgressChanged += delegate(long already, long total)
                {
                    if (task != null)
                    {
                        task.AlreadyDownloadedSize = already;

                        if (total != 0)
                        {
                            // The percentage uses long arithmetic, e.g. 512 of 2048 bytes gives
                            // 51200/2048 = 25. A total of 0 leaves the previous progress value,
                            // which avoids a division by zero.
                            task.DownloadProgres = (int)(already * 100 / total);
                        }

                        bool isCanTriggerStatusChanged = false;

                        // Reading and clearing the flag in one locked step lets only one progress
                        // callback per timer interval, across all workers, publish a status event.
                        lock (mIsCanTriggerStatusChangedLock)
                        {
                            isCanTriggerStatusChanged = mIsCanTriggerStatusChanged;
                            mIsCanTriggerStatusChanged = false;
                        }

                        if (isCanTriggerStatusChanged)
                        {
                            // The batch holds every running task, not just this one, so a single
                            // event reports all active downloads.
                            List<Task> taskList = new List<Task>();
                            lock (mDownloadTaskDicLock)
                            {
                                foreach (KeyValuePair<Task, DownloadTask> kvp1 in mDownloadTaskDic)
                                {
                                    Task tmpTask = kvp1.Key;
                                    taskList.Add(tmpTask);
                                }
                            }

                            OnStatusChanged(taskList);
                        }
                    }
                };

                // Results are recorded only while the manager is working, so outcomes that arrive
                // after Stop are not kept for redownload.
                downloadTask.DownloadSucceeded += delegate(object sender, DownloadSucceededEventArgs e)
                {
                    if (task != null)
                    {
                        //更新任务状态
                        task.SetDownloadStatus(Task.DownloadTaskStatus.DownloadSucceeded);

                        lock (mSucceededTaskDicLock)
                        {
                            if (mIsWorking)
                            {
                                if (!mSucceededTaskDic.ContainsKey(task.ID))
                                {
                                    mSucceededTaskDic.Add(task.ID, task);
                                }
                            }
                        }

                        //触发状态变更事件
                        OnStatusChanged(task);

                        //触发下载成功事件
                        OnDownloadSucceeded(task);
                    }
                };

                // A paused download is treated as cancelled, which is how CancelTask's Stop call
                // on a running task ends up in mCancelTaskDic.
                downloadTask.DownloadPaused += delegate
                {
                    if (task != null)
                    {
                        //更新任务状态
                        task.SetDownloadStatus(Task.DownloadTaskStatus.CancelDownload);

                        lock (mCancelTaskDicLock)
                        {
                            if (mIsWorking)
                            {
                                if (!mCancelTaskDic.ContainsKey(task.ID))
                                {
                                    mCancelTaskDic.Add(task.ID, task);
                                }
                            }
                        }

                        //触发状态变更事件
                        OnStatusChanged(task);
                    }
                };

                downloadTask.DownloadFailed += delegate(string error)
                {
                    if (task != null)
                    {
                        //更新任务状态
                        task.SetDownloadStatus(Task.DownloadTaskStatus.DownloadFailed);
                        task.ErrorInfo = error;

                        lock (mFailedTaskDicLock)
                        {
                            if (mIsWorking)
                            {
                                if (!mFailedTaskDic.ContainsKey(task.ID))
                                {
                                    mFailedTaskDic.Add(task.ID, task);
                                }
                            }
                        }

                        //触发状态变更事件
                        OnStatusChanged(task);

                        //触发下载失败事件
                        OnDownloadFailed(task);
                    }
                };

                // Join blocks this worker until the download ends, so each worker runs one
                // download at a time and at most MAX_DOWNLOAD_THREAD_COUNT (2) run at once.
                downloadTask.Start();
                downloadTask.Join();

                lock (mDownloadTaskDicLock)
                {
                    if (mDownloadTaskDic.ContainsKey(task))
                    {
                        mDownloadTaskDic.Remove(task);
                    }
                }

                downloadTask = null;

                Thread.Sleep(100);
            }

            // This is reached when mIsWorking turns false. If the worker left through the idle
            // path, it already removed itself and this search finds nothing.
            lock (mDownloadThreadListLock)
            {
                for (int i = mDownloadThreadList.Count - 1; i >= 0; i--)
                {
                    Thread tmpThread = mDownloadThreadList[i];
                    if (tmpThread.ManagedThreadId == currentThreadId)
                    {
                        mDownloadThreadList.RemoveAt(i);
                        break;
                    }
                }
            }

            Logger.Logger.GetLogger(this).Debug("下载线程" + currentThreadId + "退出");
        }

        /// <summary>
        /// Calling Start again while running does nothing. It clears mAllTaskList so IDs from a
        /// previous run can be added again, and starts no workers; those start on AddTask or
        /// ReDownload.
        /// </summary>
        public void Start()
        {
            //设置为已开启
            lock (mIsWorkingLock)
            {
                if (mIsWorking)
                {
                    return;
                }

                mIsWorking = true;
            }

            // Setting the flag lets the first progress callback publish at once, without waiting
            // for the timer.
            mIsCanTriggerStatusChanged = true;

            //清空所有任务列表
            lock (mAllTaskListLock)
            {
                mAllTaskList.Clear();
            }

            //开启状态变更定时器
            if (mStatusChangedTimer == null)
            {
                mStatusChangedTimer = new System.Timers.Timer();
                mStatusChangedTimer.Elapsed += new System.Timers.ElapsedEventHandler(mStatusChangedTimer_Elapsed);
                // Every 500 ms the Elapsed handler re-arms mIsCanTriggerStatusChanged.
                mStatusChangedTimer.Interval = STATUS_CHANGED_INERVAL_TIME;
                mStatusChangedTimer.Start();
            }
        }

        /// <summary>
        /// Stop does not wait for the workers. They leave their loop once their current Join
        /// returns and they see mIsWorking is false. mAllTaskList is kept until the next Start.
        /// </summary>
        public void Stop()
        {
            //设置为未开启
            lock (mIsWorkingLock)
            {
                if (!mIsWorking)
                {
                    return;
                }

                mIsWorking = false;
            }

            //关闭状态变更定时器
            if (mStatusChangedTimer != null)
            {
                // The timer is disposed and set to null so that the next Start creates a fresh
                // one.
                mStatusChangedTimer.Elapsed -= mStatusChangedTimer_Elapsed;
                mStatusChangedTimer.Dispose();
                mStatusChangedTimer = null;
            }

            //清空空闲任务队列
            lock (mIdleTaskListLock)
            {
                mIdleTaskList.Clear();
            }

            //停止所有正在下载的任务
            lock (mDownloadTaskDicLock)
            {
                // Each DownloadTask.Stop is called while holding mDownloadTaskDicLock.
                foreach (KeyValuePair<Task, DownloadTask> kvp in mDownloadTaskDic)
                {
                    DownloadTask downloadTask = kvp.Value;

                    downloadTask.Stop();
                }
            }

            // Clearing the result dictionaries means ReDownload finds nothing for tasks from this
            // run.
            lock (mSucceededTaskDicLock)
            {
                mSucceededTaskDic.Clear();
            }

            lock (mFailedTaskDicLock)
            {
                mFailedTaskDic.Clear();
            }

            lock (mCancelTaskDicLock)
            {
                mCancelTaskDic.Clear();
            }

            OnStopped(EventArgs.Empty);
        }

        /// <summary>
        /// Searches the failed, then cancelled, then succeeded dictionary, and moves the first
        /// match back to the idle queue as WaitingDownload. Idle, running or unknown IDs are
        /// ignored.
        /// </summary>
        private void redownload(string id)
        {
            Task task = null;

            lock (mFailedTaskDicLock)
            {
                mFailedTaskDic.TryGetValue(id, out task);

                if (task != null)
                {
                    mFailedTaskDic.Remove(task.ID);
                }
            }

            if (task == null)
            {
                lock (mCancelTaskDicLock)
                {
                    mCancelTaskDic.TryGetValue(id, out task);

                    if (task != null)
                    {
                        mCancelTaskDic.Remove(task.ID);
                    }
                }
            }

            if (task == null)
            {
                lock (mSucceededTaskDicLock)
                {
                    mSucceededTaskDic.TryGetValue(id, out task);

                    if (task != null)
                    {
                        mSucceededTaskDic.Remove(task.ID);
                    }
                }
            }

            if (task == null)
            {
                return;
            }

            // The status is set and the task enqueued under the idle lock, so a worker cannot
            // dequeue it before it reads WaitingDownload.
            lock (mIdleTaskListLock)
            {
                //更新任务状态
                task.SetDownloadStatus(Task.DownloadTaskStatus.WaitingDownload);

                //添加到空闲队列
                mIdleTaskList.Add(task);
            }

            OnStatusChanged(task);
        }

        private bool hasIdleTask()
        {
            lock (mIdleTaskListLock)
            {
                return mIdleTaskList.Count > 0;
            }
        }

        /// <summary>
        /// Does nothing when stopped. Otherwise it starts new workers until
        /// MAX_DOWNLOAD_THREAD_COUNT are listed; if two are already listed, none are added.
        /// </summary>
        private void startDownloadThread()
        {
            if (!mIsWorking)
            {
                return;
            }

            lock (mDownloadThreadListLock)
            {
                while (mDownloadThreadList.Count < MAX_DOWNLOAD_THREAD_COUNT)
                {
                    Thread downloadThread = new Thread(new ThreadStart(download));
                    mDownloadThreadList.Add(downloadThread);
                    downloadThread.Start();
                }
            }
        }

        protected void OnStatusChanged(Task task)
        {
            if (task != null)
            {
                List<Task> taskList = new List<Task>();
                taskList.Add(task);

                OnStatusChanged(taskList);
            }
        }

        /// <summary>
        /// Handlers run synchronously on the calling thread, which may be a pool thread, a worker
        /// or a DownloadTask callback thread. Empty or null lists raise no event.
        /// </summary>
        protected void OnStatusChanged(List<Task> taskStatusList)
        {
            if (StatusChanged != null
                && taskStatusList != null
                && taskStatusList.Count > 0)
            {
                StatusChanged(this, taskStatusList);
            }
        }

        /// <summary>
        /// Raised after the task status is set and after it is recorded in mSucceededTaskDic.
        /// </summary>
        protected void OnDownloadSucceeded(Task task)
        {
            if (DownloadSucceeded != null
                && task != null)
            {
                DownloadSucceeded(this, task);
            }
        }

        /// <summary>
        /// Raised after the task has its DownloadFailed status and ErrorInfo set.
        /// </summary>
        protected void OnDownloadFailed(Task task)
        {
            if (DownloadFailed != null
                && task != null)
            {
                DownloadFailed(this, task);
            }
        }

        /// <summary>
        /// Raised synchronously at the end of Stop, after active downloads were told to stop but
        /// possibly before they finish.
        /// </summary>
        protected void OnStopped(EventArgs e)
        {
            if (Stopped != null)
            {
                Stopped(this, e);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread at each interval and only re-arms the flag; the progress
        /// handler does the publishing.
        /// </summary>
        void mStatusChangedTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            mIsCanTriggerStatusChanged = true;
        }

        /// <summary>
        /// Returns false when the path or expected hash is empty, or when MD5Helper.GetMd5OfFile
        /// gives an empty hash. The comparison ignores case, so upper- and lower-case hex strings
        /// of the same hash match.
        /// </summary>
        private bool checkFileMD5(string filePath, string md5)
        {
            if (string.IsNullOrEmpty(filePath) || string.IsNullOrEmpty(md5))
            {
                return false;
            }

            string currentMd5 = MD5Helper.GetMd5OfFile(filePath);

            bool isCorrect = (!string.IsNullOrEmpty(currentMd5)) && currentMd5.Equals(md5, StringComparison.InvariantCultureIgnoreCase);

            return isCorrect;
        }

        /// <summary>
        /// 状态改变处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="taskStatusList"></param>
        public delegate void StatusChangedEventHandler(object sender, List<Task> taskStatusList); 

        /// <summary>
        /// 下载结果事件处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="task"></param>
        public delegate void DownloadResultEventHandler(object sender, Task task);
    }
}
