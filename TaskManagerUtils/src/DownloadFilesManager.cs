using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Tools;

namespace TaskManagerUtils
{
    /// <summary>
    /// 下载任务队列：同时最多下载 MAX_DOWNLOAD_COUNT 个任务，等待中的任务按优先级（PriorityType 高者先）、
    /// 同级按加入的先后开始；每个任务用 Tools.DownloadTask 断点续传，按 md5 校验。
    /// 任务状态写在 NewTask.DownloadStatus 上，变化经事件通知；事件都在锁外触发，处理函数中可以再调用本队列
    /// </summary>
    public class DownloadFilesManager : IDownloadFilesManager
    {
        /// <summary>
        /// 同时下载的任务数
        /// </summary>
        private const int MAX_DOWNLOAD_COUNT = 3;

        /// <summary>
        /// 下载进度事件的最短间隔，单位为毫秒
        /// </summary>
        private const int DOWNLOADING_INTERVAL_TIME = 500;

        public event EventHandler<TaskArgs> DownloadAddedTask;
        public event EventHandler<TaskArgs> DownloadWaiting;
        public event EventHandler<TasksArgs> Downloading;
        public event EventHandler<TaskArgs> DownloadSucceeded;
        public event EventHandler<TaskArgs> DownloadFailed;
        public event EventHandler<TaskArgs> DownloadPaused;
        public event EventHandler<TaskArgs> DownloadCancel;

        /// <summary>
        /// 队列中的一个任务及其下载情况
        /// </summary>
        private class Entry
        {
            public NewTask Task;
            public bool IsCheckFileMd5;

            /// <summary>
            /// 已占用下载位置（md5 预检或 DownloadTask 线程未结束）
            /// </summary>
            public bool IsRunning;
            public DownloadTask Download;

            /// <summary>
            /// 正在下载时被暂停、被移除（及是否删除文件）、因队列停止而停下
            /// </summary>
            public bool IsPausing;
            public bool IsRemoved;
            public bool IsDeleteFile;
            public bool IsStopping;
        }

        /// <summary>
        /// 全部任务，按加入的先后
        /// </summary>
        private List<Entry> mEntryList = new List<Entry>();
        private object mEntryListLock = new object();
        private volatile bool mIsWorking;
        private int mLastDownloadingTime = Environment.TickCount;

        public DownloadFilesManager()
        {
            // 同一服务器默认只允许 2 个连接，并行下载时放宽
            if (System.Net.ServicePointManager.DefaultConnectionLimit < 20)
            {
                System.Net.ServicePointManager.DefaultConnectionLimit = 20;
            }
        }

        /// <summary>
        /// 开始下载队列中等待的任务
        /// </summary>
        public void Start()
        {
            mIsWorking = true;
            schedule();
        }

        /// <summary>
        /// 停止下载：正在下载的任务停下并回到等待（保留临时文件，Start 后续传），不触发事件
        /// </summary>
        public void Stop()
        {
            List<DownloadTask> stopList = new List<DownloadTask>();
            lock (mEntryListLock)
            {
                mIsWorking = false;
                foreach (Entry entry in mEntryList)
                {
                    if (entry.IsRunning)
                    {
                        entry.IsStopping = true;
                        if (entry.Download != null)
                        {
                            stopList.Add(entry.Download);
                        }
                    }
                }
            }
            foreach (DownloadTask download in stopList)
            {
                download.Stop();
            }
        }

        /// <summary>
        /// 加入任务。同 ID（不分大小写）的任务已在队列中时：暂停或失败的重新等待下载，已下载成功但文件 md5 不符的重新下载，其余不变。
        /// isCheckFileMd5 为 true 时，目标文件已存在且 md5 相符则不再下载，下载完也校验 md5
        /// </summary>
        public void AddTask(NewTask task, bool isCheckFileMd5 = true)
        {
            if (task == null)
            {
                return;
            }
            List<NewTask> tasks = new List<NewTask>();
            tasks.Add(task);
            AddTask(tasks, isCheckFileMd5);
        }

        public void AddTask(List<NewTask> tasks, bool isCheckFileMd5 = true)
        {
            if (tasks == null)
            {
                return;
            }
            List<NewTask> addedList = new List<NewTask>();
            List<NewTask> waitingList = new List<NewTask>();
            lock (mEntryListLock)
            {
                foreach (NewTask task in tasks)
                {
                    if (task == null || string.IsNullOrEmpty(task.ID))
                    {
                        continue;
                    }
                    Entry entry = find(task.ID);
                    if (entry == null)
                    {
                        entry = new Entry();
                        entry.Task = task;
                        entry.IsCheckFileMd5 = isCheckFileMd5;
                        mEntryList.Add(entry);
                        task.SetDownloadStatus(NewTask.DownloadTaskStatus.WAITTING_FOR_DOWNLOAD);
                        addedList.Add(task);
                        waitingList.Add(task);
                    }
                    else if (!entry.IsRunning && (entry.Task.IsTargetDownloadStatus(NewTask.DownloadTaskStatus.DOWNLOAD_PAUSE)
                        || entry.Task.IsTargetDownloadStatus(NewTask.DownloadTaskStatus.DOWNLOAD_FAILED)
                        || (entry.Task.IsTargetDownloadStatus(NewTask.DownloadTaskStatus.DOWNLOAD_SUCCESS) && !isFileMd5Right(entry.Task))))
                    {
                        entry.IsCheckFileMd5 = isCheckFileMd5;
                        entry.Task.SetDownloadStatus(NewTask.DownloadTaskStatus.WAITTING_FOR_DOWNLOAD);
                        waitingList.Add(entry.Task);
                    }
                }
            }
            foreach (NewTask task in addedList)
            {
                raise(DownloadAddedTask, task);
            }
            foreach (NewTask task in waitingList)
            {
                raise(DownloadWaiting, task);
            }
            schedule();
        }

        /// <summary>
        /// 以暂停状态加入任务（如恢复上次未完成的任务），ResumeTask 后才下载；不触发事件
        /// </summary>
        public void AddPauseTask(NewTask task)
        {
            if (task == null || string.IsNullOrEmpty(task.ID))
            {
                return;
            }
            lock (mEntryListLock)
            {
                if (find(task.ID) == null)
                {
                    Entry entry = new Entry();
                    entry.Task = task;
                    entry.IsCheckFileMd5 = true;
                    mEntryList.Add(entry);
                    task.SetDownloadStatus(NewTask.DownloadTaskStatus.DOWNLOAD_PAUSE);
                }
            }
        }

        /// <summary>
        /// 暂停等待中或正在下载的任务（正在下载的停下后触发 DownloadPaused，临时文件保留）；其余情况返回 false
        /// </summary>
        public bool PauseTask(string id)
        {
            NewTask paused = null;
            DownloadTask download = null;
            lock (mEntryListLock)
            {
                Entry entry = find(id);
                if (entry == null)
                {
                    return false;
                }
                if (entry.IsRunning)
                {
                    if (!entry.Task.IsTargetDownloadStatus(NewTask.DownloadTaskStatus.DOWNLOADING))
                    {
                        return false;
                    }
                    entry.IsPausing = true;
                    download = entry.Download;
                }
                else if (entry.Task.IsTargetDownloadStatus(NewTask.DownloadTaskStatus.WAITTING_FOR_DOWNLOAD))
                {
                    entry.Task.SetDownloadStatus(NewTask.DownloadTaskStatus.DOWNLOAD_PAUSE);
                    paused = entry.Task;
                }
                else
                {
                    return false;
                }
            }
            if (download != null)
            {
                download.Stop();
            }
            if (paused != null)
            {
                raise(DownloadPaused, paused);
            }
            return true;
        }

        /// <summary>
        /// 暂停或失败的任务重新等待下载（从断点续传）
        /// </summary>
        public void ResumeTask(string id)
        {
            NewTask waiting = null;
            lock (mEntryListLock)
            {
                Entry entry = find(id);
                if (entry == null)
                {
                    return;
                }
                if (entry.IsRunning && entry.IsPausing)
                {
                    // 尚未停下的暂停作废，继续下载
                    entry.IsPausing = false;
                    return;
                }
                if (entry.Task.IsTargetDownloadStatus(NewTask.DownloadTaskStatus.DOWNLOAD_PAUSE)
                    || entry.Task.IsTargetDownloadStatus(NewTask.DownloadTaskStatus.DOWNLOAD_FAILED))
                {
                    entry.Task.SetDownloadStatus(NewTask.DownloadTaskStatus.WAITTING_FOR_DOWNLOAD);
                    waiting = entry.Task;
                }
            }
            if (waiting != null)
            {
                raise(DownloadWaiting, waiting);
                schedule();
            }
        }

        /// <summary>
        /// 移除任务，正在下载的停下；isDeleteFile 时删除目标文件和临时文件。
        /// 移除的是等待、暂停或正在下载的任务时状态改为 UserCancel 并触发 DownloadCancel。返回被移除的任务，没有时为 null
        /// </summary>
        public NewTask RemoveTask(string id, bool isDeleteFile)
        {
            Entry entry;
            DownloadTask download = null;
            bool isUnfinished;
            lock (mEntryListLock)
            {
                entry = find(id);
                if (entry == null)
                {
                    return null;
                }
                mEntryList.Remove(entry);
                isUnfinished = !entry.Task.IsTargetDownloadStatus(NewTask.DownloadTaskStatus.DOWNLOAD_SUCCESS)
                    && !entry.Task.IsTargetDownloadStatus(NewTask.DownloadTaskStatus.DOWNLOAD_FAILED);
                entry.IsRemoved = true;
                entry.IsDeleteFile = isDeleteFile;
                if (entry.IsRunning)
                {
                    download = entry.Download;
                }
                else if (isDeleteFile)
                {
                    deleteFiles(entry.Task);
                }
            }
            if (download != null)
            {
                // 文件在下载线程结束后删除
                download.Stop();
            }
            if (isUnfinished)
            {
                entry.Task.SetDownloadStatus(NewTask.DownloadTaskStatus.UserCancel);
                raise(DownloadCancel, entry.Task);
            }
            return entry.Task;
        }

        /// <summary>
        /// 清空队列，正在下载的停下；不删除文件，不触发事件
        /// </summary>
        public void ClearAllTaskList()
        {
            List<DownloadTask> stopList = new List<DownloadTask>();
            lock (mEntryListLock)
            {
                foreach (Entry entry in mEntryList)
                {
                    entry.IsRemoved = true;
                    if (entry.Download != null)
                    {
                        stopList.Add(entry.Download);
                    }
                }
                mEntryList.Clear();
            }
            foreach (DownloadTask download in stopList)
            {
                download.Stop();
            }
        }

        /// <summary>
        /// 有空的下载位置时，按优先级开始等待中的任务
        /// </summary>
        private void schedule()
        {
            List<Entry> startList = new List<Entry>();
            lock (mEntryListLock)
            {
                if (!mIsWorking)
                {
                    return;
                }
                int runningCount = 0;
                foreach (Entry entry in mEntryList)
                {
                    if (entry.IsRunning)
                    {
                        runningCount++;
                    }
                }
                while (runningCount < MAX_DOWNLOAD_COUNT)
                {
                    Entry next = null;
                    foreach (Entry entry in mEntryList)
                    {
                        // 上次的下载线程尚未结束的任务暂不开始
                        if (!entry.IsRunning && entry.Task.IsTargetDownloadStatus(NewTask.DownloadTaskStatus.WAITTING_FOR_DOWNLOAD)
                            && (next == null || entry.Task.PriorityType > next.Task.PriorityType))
                        {
                            next = entry;
                        }
                    }
                    if (next == null)
                    {
                        break;
                    }
                    next.IsRunning = true;
                    next.IsPausing = false;
                    next.IsStopping = false;
                    next.Task.DownloadSpeed = 0;
                    next.Task.SetDownloadStatus(NewTask.DownloadTaskStatus.DOWNLOADING);
                    startList.Add(next);
                    runningCount++;
                }
            }
            foreach (Entry entry in startList)
            {
                List<NewTask> tasks = new List<NewTask>();
                tasks.Add(entry.Task);
                raiseDownloading(tasks);
                ThreadPool.QueueUserWorkItem(state => start((Entry)state), entry);
            }
        }

        /// <summary>
        /// 在线程池中开始一个任务：目标文件 md5 已相符时直接算作成功，否则开始 DownloadTask
        /// </summary>
        private void start(Entry entry)
        {
            NewTask task = entry.Task;
            if (entry.IsCheckFileMd5 && isFileMd5Right(task))
            {
                Logger.Logger.GetLogger(this).Info("文件已存在且md5相符，不再下载：" + task.FilePath);
                task.AlreadyDownloadedSize = new FileInfo(task.FilePath).Length;
                onSucceeded(entry);
                finish(entry);
                return;
            }

            string url = string.IsNullOrEmpty(task.StaticUrl) ? task.URL : task.StaticUrl;
            DownloadTask download = new DownloadTask(entry.IsCheckFileMd5 ? task.MD5 : null, url, task.FilePath);
            download.ProgressChanged += delegate (long already, long total)
            {
                task.AlreadyDownloadedSize = already;
                if (total > 0)
                {
                    task.DownloadProgres = (int)(already * 100 / total);
                }
                int now = Environment.TickCount;
                if (now - mLastDownloadingTime >= DOWNLOADING_INTERVAL_TIME)
                {
                    mLastDownloadingTime = now;
                    raiseDownloading(getDownloadingTasks());
                }
            };
            download.DownloadSpeed += delegate (double speed)
            {
                task.DownloadSpeed = speed;
            };
            download.DownloadSucceeded += delegate (object sender, DownloadSucceededEventArgs e)
            {
                onSucceeded(entry);
            };
            download.DownloadFailed += delegate (string error)
            {
                task.ErrorInfo = error;
                task.SetDownloadStatus(NewTask.DownloadTaskStatus.DOWNLOAD_FAILED);
                if (!entry.IsRemoved)
                {
                    raise(DownloadFailed, task);
                }
            };
            download.DownloadPaused += delegate (object sender, EventArgs e)
            {
                onStopped(entry);
            };
            download.DownloadTaskStopped += delegate (object sender, EventArgs e)
            {
                finish(entry);
            };

            bool isToStart;
            lock (mEntryListLock)
            {
                // md5 预检期间被暂停、移除或停止的任务不再开始
                isToStart = !entry.IsPausing && !entry.IsRemoved && !entry.IsStopping;
                if (isToStart)
                {
                    entry.Download = download;
                }
            }
            if (isToStart)
            {
                download.Start();
            }
            else
            {
                onStopped(entry);
                finish(entry);
            }
        }

        private void onSucceeded(Entry entry)
        {
            NewTask task = entry.Task;
            task.DownloadProgres = 100;
            task.DownloadSpeed = 0;
            task.SetDownloadStatus(NewTask.DownloadTaskStatus.DOWNLOAD_SUCCESS);
            if (!entry.IsRemoved)
            {
                raise(DownloadSucceeded, task);
            }
        }

        /// <summary>
        /// 任务被停下：暂停的改为暂停并通知，因队列停止而停下的回到等待，被移除的不再处理
        /// </summary>
        private void onStopped(Entry entry)
        {
            NewTask task = entry.Task;
            task.DownloadSpeed = 0;
            if (entry.IsRemoved)
            {
                return;
            }
            if (entry.IsPausing)
            {
                task.SetDownloadStatus(NewTask.DownloadTaskStatus.DOWNLOAD_PAUSE);
                raise(DownloadPaused, task);
            }
            else
            {
                task.SetDownloadStatus(NewTask.DownloadTaskStatus.WAITTING_FOR_DOWNLOAD);
            }
        }

        /// <summary>
        /// 下载线程结束：让出下载位置，删除被移除任务的文件，再开始下一个
        /// </summary>
        private void finish(Entry entry)
        {
            lock (mEntryListLock)
            {
                entry.IsRunning = false;
                entry.Download = null;
                entry.IsPausing = false;
                if (entry.IsRemoved && entry.IsDeleteFile)
                {
                    deleteFiles(entry.Task);
                }
            }
            schedule();
        }

        private List<NewTask> getDownloadingTasks()
        {
            List<NewTask> tasks = new List<NewTask>();
            lock (mEntryListLock)
            {
                foreach (Entry entry in mEntryList)
                {
                    if (entry.IsRunning && entry.Task.IsTargetDownloadStatus(NewTask.DownloadTaskStatus.DOWNLOADING))
                    {
                        tasks.Add(entry.Task);
                    }
                }
            }
            return tasks;
        }

        private Entry find(string id)
        {
            if (id == null)
            {
                return null;
            }
            return mEntryList.Find(entry => id.Equals(entry.Task.ID, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// 目标文件存在且与任务的 md5 相符（不分大小写）；任务没有 md5 时为 false
        /// </summary>
        private static bool isFileMd5Right(NewTask task)
        {
            if (string.IsNullOrEmpty(task.MD5) || string.IsNullOrEmpty(task.FilePath) || !File.Exists(task.FilePath))
            {
                return false;
            }
            return task.MD5.Equals(MD5Helper.GetMd5OfFile(task.FilePath), StringComparison.OrdinalIgnoreCase);
        }

        private void deleteFiles(NewTask task)
        {
            deleteFile(task.FilePath);
            if (task.TempFilePos != null)
            {
                deleteFile(task.TempFilePos.TmpFilePath);
                deleteFile(task.TempFilePos.TmpFileInfoPath);
            }
            else if (!string.IsNullOrEmpty(task.FilePath))
            {
                deleteFile(task.FilePath + ".tmp");
            }
        }

        private void deleteFile(string path)
        {
            try
            {
                if (!string.IsNullOrEmpty(path) && File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch (Exception e)
            {
                Logger.Logger.GetLogger(this).Error("删除文件失败 " + path, e);
            }
        }

        private void raiseDownloading(List<NewTask> tasks)
        {
            EventHandler<TasksArgs> handler = Downloading;
            if (handler == null || tasks.Count == 0)
            {
                return;
            }
            try
            {
                handler(this, new TasksArgs(tasks));
            }
            catch (Exception e)
            {
                Logger.Logger.GetLogger(this).Error("下载进度事件处理出错", e);
            }
        }

        /// <summary>
        /// 触发事件；处理函数的异常只记日志，不影响下载线程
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
                Logger.Logger.GetLogger(this).Error("下载事件处理出错，任务 " + task.ID, e);
            }
        }
    }
}
