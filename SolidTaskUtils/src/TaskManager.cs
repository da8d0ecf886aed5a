using System;
using System.Collections.Generic;
using System.IO;
using TaskManagerUtils;
using Tools;
using MobileUtil2;
using InstallerManagerUtils;

namespace SolidTaskUtils
{
    public class TaskManager
    {
        #region 事件监听
        public event EventHandler<TaskArgs> DownloadWaiting;
        public event EventHandler<TasksArgs> Downloading;
        public event EventHandler<TaskArgs> DownloadFailed;
        public event EventHandler<TaskArgs> DownloadSucceeded;
        public event EventHandler<TaskArgs> DownloadPaused;

        public event EventHandler<TaskArgs> InstallWaiting;
        public event EventHandler<TaskArgs> Installing;
        public event EventHandler<TaskArgs> InstallFailed;
        public event EventHandler<TaskArgs> InstallSucceeded;
        public event EventHandler<TaskArgs> InstallPaused;
        public event EventHandler<TaskArgs> InstallCancel;

        public event EventHandler BeforeStopInstaller;
        #endregion

        #region 数据
        private static TaskManager sInstance; //单例
        private static object sInstanceLock = new object();
        private IDownloadFilesManager mDownloadFilesManager; //多线程 下载任务管理器
        private IDownloadFilesManager mSilentDownloadFilesManager; //多线程 下载任务管理器
        private IInstallerManager mInstallerManager;  //任务安装管理器
        private TaskInfoManager mTaskInfoManager; //任务数据管理器
        private TaskInfoDbManager mTaskInfoDbManager; //本地存储数据管理器
        private SilentTaskInfoManager mSilentTaskInfoManager;
        private string mHistoryTaskInfoFilePath;//本地历史数据文件
        private bool mIsMobileConnected;//手机是否连接

        public enum InstallModeEnum
        {
            FullyAutomatic,
            SemiAutomatic,
            NotAutomatic,
            Auto = FullyAutomatic,
            WaitTaskAdd = NotAutomatic
        }
        public InstallModeEnum InstallMode { get; set; }
        public string CustomPhoneNumber
        {
            get
            {
                return mInstallerManager.CustomPhoneNumber;
            }

            set
            {
                mInstallerManager.CustomPhoneNumber = value;
            }
        }

        #endregion

        #region 构造函数
        private TaskManager()
        {
            mIsMobileConnected = false;
            InstallMode = InstallModeEnum.FullyAutomatic;
            mDownloadFilesManager = new DownloadFilesManager();
            mSilentDownloadFilesManager = new DownloadFilesManager();
            mInstallerManager = InstallerManager.GetInstance();
            mTaskInfoManager = TaskInfoManager.GetInstance();
            mTaskInfoDbManager = TaskInfoDbManager.GetInstance();
            mSilentTaskInfoManager = SilentTaskInfoManager.GetInstance();

            // A task added to the downloader is listed as unfinished and saved at once, so it
            // survives a restart before its first progress event.
            mDownloadFilesManager
                .DownloadAddedTask += delegate(object sender, TaskArgs e)
                {
                    mTaskInfoManager.AddUnfinishedTask(e.Task);
                    mTaskInfoDbManager.InsertOrUpdateTaskInfoForAllTask(e.Task);
                };

            mDownloadFilesManager
                .DownloadWaiting += delegate(object sender, TaskArgs e)
                {
                    if(DownloadWaiting != null)
                        DownloadWaiting(this, e);

                    mTaskInfoDbManager.InsertOrUpdateTaskInfoForAllTask(e.Task);
                };

            // Every task in a progress batch is saved on each event, which keeps restored progress
            // current.
            mDownloadFilesManager
                .Downloading += delegate(object sender, TasksArgs e)
                {
                    if(Downloading != null)
                        Downloading(this, e);

                    foreach (NewTask task in e.Tasks)
                    {
                        mTaskInfoDbManager.InsertOrUpdateTaskInfoForAllTask(task);
                    }
                };

            // Order matters: the task leaves the unfinished list before listeners hear of success,
            // and is then written to both the all-task table and the downloaded table.
            mDownloadFilesManager
                .DownloadSucceeded += delegate(object sender, TaskArgs e)
                {
                    NewTask task = e.Task;
                    mTaskInfoManager.RemoveUnfinishedTask(e.Task.ID);
                    if(DownloadSucceeded != null)
                        DownloadSucceeded(this, e);

                    mTaskInfoDbManager.InsertOrUpdateTaskInfoForAllTask(e.Task);
                    mTaskInfoDbManager.InsertOrUpdateTaskInfoForDownloaded(e.Task);
                    // Only Normal tasks go to the installer. Fully automatic mode always queues
                    // them; semi-automatic mode queues them only while a phone is connected;
                    // NotAutomatic never does. Update and Install tasks are only recorded as
                    // downloaded and completed.
                    if(task.TaskType == NewTask.DownloadTaskType.Normal)
                    {
                        mTaskInfoManager.AddDownloadedTask(task);
                        mTaskInfoManager.AddCompletedTask(task);
                        if(InstallMode == InstallModeEnum.FullyAutomatic)
                        {
                            mInstallerManager.AddTask(task);
                        }
                        else if(InstallMode == InstallModeEnum.SemiAutomatic && mIsMobileConnected)
                        {
                            mInstallerManager.AddTask(task);
                        }
                    }
                    else if(task.TaskType == NewTask.DownloadTaskType.Update)
                    {
                        mTaskInfoManager.AddDownloadedTask(task);
                        mTaskInfoManager.AddCompletedTask(task);
                    }
                    else if(task.TaskType == NewTask.DownloadTaskType.Install)
                    {
                        mTaskInfoManager.AddDownloadedTask(task);
                        mTaskInfoManager.AddCompletedTask(task);
                    }
                };

            mDownloadFilesManager
                .DownloadFailed += delegate(object sender, TaskArgs e)
                {
                    if(DownloadFailed != null)
                        DownloadFailed(this, e);

                    mTaskInfoDbManager.InsertOrUpdateTaskInfoForAllTask(e.Task);

                    // Only Icon downloads retry here. The count is raised before the check, so a
                    // task is resumed after its 1st, 2nd and 3rd failures and left failed on the
                    // 4th.
                    if(e.Task.TaskType == NewTask.DownloadTaskType.Icon)
                    {
                        e.Task.ErrorCount++;
                        if(e.Task.ErrorCount < 4)
                        {
                            mDownloadFilesManager.ResumeTask(e.Task.ID);
                        }
                    }
                };

            mDownloadFilesManager
                .DownloadPaused += delegate(object sender, TaskArgs e)
                {
                    if(DownloadPaused != null)
                        DownloadPaused(this, e);

                    mTaskInfoDbManager.InsertOrUpdateTaskInfoForAllTask(e.Task);
                };

            mDownloadFilesManager
                .DownloadCancel += delegate(object sender, TaskArgs e)
                {
                };

            // The error count is reset so a later failure of the same task object gets the full
            // three retries again.
            mSilentDownloadFilesManager.DownloadSucceeded += delegate(object sender, TaskArgs e)
            {
                e.Task.ErrorCount = 0;
                mSilentTaskInfoManager.AddTask(e.Task);
                // A silent task with no Silent settings, or one marked download-only, is kept in
                // the silent list but never installed.
                if(e.Task.Silent != null && !e.Task.Silent.IsOnlyDownload)
                {
                    mInstallerManager.AddTask(e.Task);
                }
            };

            // Silent downloads retry on every failure type with the same limit as icons: resumed
            // after failures 1 to 3, dropped after the 4th.
            mSilentDownloadFilesManager.DownloadFailed += delegate(object sender, TaskArgs e)
            {
                e.Task.ErrorCount++;
                if(e.Task.ErrorCount < 4)
                    mSilentDownloadFilesManager.ResumeTask(e.Task.ID);
            };

            // A task also leaves the unfinished list when its install succeeds, because
            // InstallWaiting puts it back there.
            mInstallerManager
                .InstallSucceeded += delegate(object s, TaskArgs e)
                {
                    mTaskInfoManager.RemoveUnfinishedTask(e.Task.ID);
                    if(InstallSucceeded != null)
                        InstallSucceeded(this, e);
                };

            mInstallerManager
                .InstallWaiting += delegate(object s, TaskArgs e)
                {
                    mTaskInfoManager.AddUnfinishedTask(e.Task);
                    if(InstallWaiting != null)
                        InstallWaiting(this, e);
                };

            mInstallerManager
                .Installing += delegate(object s, TaskArgs e)
                {
                    if(Installing != null)
                        Installing(this, e);
                };

            mInstallerManager
                .InstallPaused += delegate(object s, TaskArgs e)
                {
                    if(InstallPaused != null)
                        InstallPaused(this, e);
                };
            mInstallerManager
                .InstallFailed += delegate(object s, TaskArgs e)
                {
                    if(InstallFailed != null)
                        InstallFailed(this, e);
                };
            mInstallerManager
                .InstallCancel += delegate(object s, TaskArgs e)
                {
                    if(InstallCancel != null)
                        InstallCancel(this, e);
                };
            mInstallerManager
                .BeforeStop += delegate(object s, EventArgs e)
                {
                    if(BeforeStopInstaller != null)
                        BeforeStopInstaller(this, EventArgs.Empty);
                };
            // A task the installer reports as illegal is taken out of the download queue without
            // deleting its file, has its static URL cleared, and is queued again so it downloads
            // from its other source.
            mInstallerManager.GeneralIllegalTask += delegate(object s, TaskArgs e)
            {
                mDownloadFilesManager.RemoveTask(e.Task.ID,false);
                // The URL is cleared here, before the task is queued again.
                e.Task.StaticUrl = "";
                mDownloadFilesManager.AddTask(e.Task);
            };
        }
        #endregion

        #region 公共方法
        public void AddTask(NewTask task, bool isCheckFileMd5 = true)
        {
            mDownloadFilesManager.AddTask(task, isCheckFileMd5);
        }

        public void AddTask(List<NewTask> tasks, bool isCheckFileMd5 = true)
        {
            mDownloadFilesManager.AddTask(tasks, isCheckFileMd5);
        }

        /// <summary>
        /// 加载本地历史记录 和 添加强制升级和推荐的预加载任务 时的任务
        /// 本不应该单独做方法,这个是唯一的使用地方,添加到TaskInfoMgr对列,是为了能完成本地缓存任务显示
        /// 不应该再有其他使用地方.
        /// </summary>
        /// <param name="task"></param>
        public void AddInitTask(NewTask task)
        {
            mTaskInfoManager.AddUnfinishedTask(task);
        }

        public void AddInitTask(List<NewTask> tasks)
        {
            mTaskInfoManager.AddUnfinishedTask(tasks);
        }

        public void AddSilentTask(NewTask task)
        {
            List<NewTask> tasks = new List<NewTask>();
            tasks.Add(task);
            this.AddSilentTask(tasks);
        }

        public void AddSilentTask(List<NewTask> tasks)
        {
            mSilentDownloadFilesManager.AddTask(tasks);
        }
        public void AddPackageId(string packageId)
        {
            mInstallerManager.AddPackageId(packageId);
        }

        public void AddDownloadedTask(NewTask task)
        {
            if(task != null)
                mTaskInfoManager.AddDownloadedTask(task);
        }

        /// <summary>
        /// Returns with resultTask left null when task is null; otherwise the task info manager
        /// decides the inserted task.
        /// </summary>
        public void InsertDownloadedTaskByExternalApp(int index, NewTask task, out NewTask resultTask)
        {
            resultTask = null;
            if(task != null)
                mTaskInfoManager.InsertDownloadedTaskByExternalApp(index, task, out resultTask);
        }

        /// <summary>
        /// If a downloaded task with the same MD5 already exists, that existing object is queued
        /// instead of the passed one, so the completed list and the installer share one instance.
        /// </summary>
        public void AddWaitingInstallTaskByExternalApp(NewTask task, out NewTask resultTask)
        {
            var downloadedTask = mTaskInfoManager.GetDownloadedTaskByExternalApp(task.MD5);
            if(downloadedTask != null)
            {
                task = downloadedTask;
            }
            
            mTaskInfoManager.AddCompletedTask(task);
            this.mInstallerManager.AddTaskByExternalApp(task, out resultTask);
        }

        public void ClearAllTasking()
        {
            mDownloadFilesManager.ClearAllTaskList();
            mTaskInfoManager.ClearAllTasking(false);
            mTaskInfoDbManager.TryClearTaskInfoForForAllTask();
            mInstallerManager.ClearAllGeneralTask();
        }
        public void ClearAllSilentTask()
        {
            mSilentTaskInfoManager.ClearAllTask();
        }

        /// <summary>
        /// Restores downloaded history first, then unfinished history. Each part is wrapped on its
        /// own, so an exception in one still lets the other load.
        /// </summary>
        public void LoadHistoryTask()
        {
            List<NewTask> taskInfos = null;
            List<NewTask> downloadedTaskInfo = null;
            mTaskInfoDbManager.LoadHistoryTask(out taskInfos, out downloadedTaskInfo);
            if(downloadedTaskInfo != null)
            {
                try
                {
                    List<string> deletedTaskIds = new List<string>();
                    foreach (NewTask task in downloadedTaskInfo)
                    {
                        // A record counts as downloaded only while its package file still exists.
                        // Records whose file is gone are collected and deleted from the downloaded
                        // table in one call after the loop.
                        if(task.IsTargetDownloadStatus(NewTask.DownloadTaskStatus.DOWNLOADED))
                        {
                            if(File.Exists(task.FilePath))
                            {
                                mTaskInfoManager.AddHistoryDownloadedTask(task);
                            }
                            else
                            {
                                deletedTaskIds.Add(task.ID);
                            }
                        }
                    }
                    mTaskInfoDbManager.TryDeleteTaskInfoForDownloaded(deletedTaskIds);
                }
                catch (Exception e)
                {
                    Logger.Logger.GetLogger(this).Error("加载固化历史异常。竟然还会有这样的问题？", e);
                }
            }
            
            if(taskInfos != null)
            {
                try
                {
                    foreach (NewTask task in taskInfos)
                    {
                        // Icon tasks are re-queued straight to the downloader without the MD5
                        // check and are not shown in the unfinished list.
                        if(task.TaskType == NewTask.DownloadTaskType.Icon)
                        {
                            mDownloadFilesManager.AddTask(task, false);
                        }
                        else if(task.IsTargetDownloadStatus(NewTask.DownloadTaskStatus.WAITING)
                            || task.IsTargetDownloadStatus(NewTask.DownloadTaskStatus.CONNECTING)
                            || task.IsTargetDownloadStatus(NewTask.DownloadTaskStatus.DOWNLOADING)
                            || task.IsTargetDownloadStatus(NewTask.DownloadTaskStatus.FAILED)
                            || task.IsTargetDownloadStatus(NewTask.DownloadTaskStatus.DOWNLOAD_PAUSE))
                        {
                            mTaskInfoManager.AddHistoryUnfinishedTask(task);
                            mDownloadFilesManager.AddPauseTask(task);
                        }
                        else if(task.IsTargetDownloadStatus(NewTask.DownloadTaskStatus.INVALID))
                        {
                            mTaskInfoManager.AddHistoryUnfinishedTask(task);
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.Logger.GetLogger(this).Error("加载固化历史异常。竟然还会有这样的问题？", e);
                }
            }
        }

        /// <summary>
        /// Removing a Normal task also removes its icon task, and both IDs are deleted from the
        /// all-task table in one call.
        /// </summary>
        public void RemoveTaskByDownloadManager(string taskId, bool isDeleteFile = false)
        {
            List<string> taskIds = new List<string>();
            taskIds.Add(taskId);
            NewTask oriTask = mDownloadFilesManager.RemoveTask(taskId, isDeleteFile);
            if (oriTask != null && oriTask.TaskType == NewTask.DownloadTaskType.Normal)
            {
                mDownloadFilesManager.RemoveTask(oriTask.IconTaskId, isDeleteFile);
                taskIds.Add(oriTask.IconTaskId);
            }
            mTaskInfoDbManager.TryDeleteTaskInfoForForAllTask(taskIds);
        }

        /// <summary>
        /// Installer entries and icon files are removed only when isDeleteFile is true and the task
        /// is Normal. Otherwise only the unfinished list changes.
        /// </summary>
        public void RemoveUnfinisedTask(string taskId, bool isDeleteFile = false)
        {
            NewTask task = mTaskInfoManager.RemoveUnfinishedTask(taskId, isDeleteFile);
            if (task != null)
            {
                if (task.TaskType == NewTask.DownloadTaskType.Normal)
                {
                    if (isDeleteFile)
                    {
                        mInstallerManager.RemoveTask(taskId);
                        deleteFile(task.IconFilePath);
                        if (task.IconTempFilePos != null)
                        {
                            deleteFile(task.IconTempFilePos.TmpFileInfoPath);
                            deleteFile(task.IconTempFilePos.TmpFilePath);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The downloaded record is always deleted from storage. The icon ID is added to that
        /// delete, and the installer entry and icon files are removed, only for a Normal task with
        /// isDeleteFile set.
        /// </summary>
        public void RemoveDownloadedTask(string taskId, bool isDeleteFile = false)
        {
            List<string> removeTaskIds = new List<string>();
            removeTaskIds.Add(taskId);
            NewTask task = mTaskInfoManager.RemoveDownloadedTask(taskId, isDeleteFile);
            if (isDeleteFile && task != null && task.TaskType == NewTask.DownloadTaskType.Normal)
            {
                removeTaskIds.Add(task.IconTaskId);
                mInstallerManager.RemoveTask(taskId);
                deleteFile(task.IconFilePath);
                if (task.IconTempFilePos != null)
                {
                    deleteFile(task.IconTempFilePos.TmpFileInfoPath);
                    deleteFile(task.IconTempFilePos.TmpFilePath);
                }
            }
            mTaskInfoDbManager.TryDeleteTaskInfoForDownloaded(removeTaskIds);
        }

        //测试方法
        public void RemoveInstallTask(string taskId)
        {
            mInstallerManager.RemoveTask(taskId);
        }

        /// <summary>
        /// A task found among downloaded tasks is in the install stage. Only a Normal task's
        /// install is paused, yet true is returned for every type, and the downloader is not
        /// consulted.
        /// </summary>
        public bool PauseTask(string taskId)
        {
            NewTask task = mTaskInfoManager.GetDownloadedTask(taskId);
            if(task != null)
            {
                if(task.TaskType == NewTask.DownloadTaskType.Normal)
                {
                    mInstallerManager.PauseTask(taskId);
                }
                return true;
            }

            return mDownloadFilesManager.PauseTask(taskId);
        }

        public void ResumeTask(string taskId)
        {
            // 这里传入参数task，是为了避免 _completed 这个集合里创建新的NT对象，导致的共享数据引用出现问题
            NewTask downloadedTask = mTaskInfoManager.GetDownloadedTask(taskId);
            // A downloaded task is never resumed in the downloader. Only a Normal task goes back
            // to the installer, and other types return without doing anything.
            if(downloadedTask != null)
            {
                if(downloadedTask.TaskType == NewTask.DownloadTaskType.Normal)
                {
                    mInstallerManager.ResumeTask(downloadedTask);
                }
                else if(downloadedTask.TaskType == NewTask.DownloadTaskType.Install)
                {
                    return;
                }
                return;
            }

            mDownloadFilesManager.ResumeTask(taskId);
        }

        /// <summary>
        /// Acts only on downloaded Normal tasks and imported app packages (File). A task still
        /// downloading is left as it is.
        /// </summary>
        public void RestartTask(string taskId)
        {
            NewTask downloadedTask = mTaskInfoManager.GetDownloadedTask(taskId);
            if(downloadedTask != null)
            {
                if(downloadedTask.TaskType == NewTask.DownloadTaskType.Normal || downloadedTask.TaskType == NewTask.DownloadTaskType.File)
                {
                    mInstallerManager.ResumeTask(downloadedTask);
                }
            }
        }

        /// <summary>
        /// Both downloaders and the installer are stopped before the database manager is destroyed,
        /// so late progress events do not write to closed storage.
        /// </summary>
        public void Destroy()
        {
            mDownloadFilesManager.Stop();
            mSilentDownloadFilesManager.Stop();
            StopInstaller();

            mTaskInfoDbManager.Destory();
        }


        //SINGLETON
        static public TaskManager CreateTaskManager()
        {
            if(sInstance == null)
            {
                lock(sInstanceLock)
                {
                    if(sInstance == null)
                    {
                        sInstance = new TaskManager();
                    }
                }
            }
            return sInstance;
        }

        public List<NewTask> GetAllDownloadTaskList()
        {
            return mTaskInfoManager.GetAllTaskForTasking();
        }

        /// <summary>
        /// 把下载完成的任务交给回调：(任务列表, 错误)，由回调决定如何处理
        /// </summary>
        public void InvokeWithReport(Action<List<NewTask>, object> report)
        {
            report(GetDownloadedTaskList(), null);
        }

        public List<NewTask> GetDownloadedTaskList()
        {
            return mTaskInfoManager.GetDownloadedTaskList();
        }

        public List<NewTask> GetAllTaskForTasking()
        {
            return mTaskInfoManager.GetAllTaskForTasking();
        }

        public List<NewTask> GetTaskCompletedList()
        {
            return mTaskInfoManager.GetTaskCompletedList();
        }

        #endregion

        /// <summary>
        /// The download manager starts before the database manager is initialised. Only the normal
        /// downloader is started here, and the silent one is never started in this class.
        /// </summary>
        public void Init(ClientTypeMode clientTypeMode, string historyTaskInfoFilePath)
        {
            mDownloadFilesManager.Start();
            mInstallerManager.Init(clientTypeMode);
            mTaskInfoDbManager.Init(historyTaskInfoFilePath);
            mHistoryTaskInfoFilePath = historyTaskInfoFilePath;
        }

        /// <summary>
        /// A null mobile means disconnected. The flag controls only semi-automatic install queuing
        /// for downloads that finish later. Tasks that finished while disconnected are not queued
        /// on connect.
        /// </summary>
        public void SetMobile(Mobile mobile)
        {
            mIsMobileConnected = (mobile != null);
            mInstallerManager.SetMobile(mobile);
        }

        public void SetInstalledString(String installedString)
        {
            mInstallerManager.SetInstalledString(installedString);
        }

        /// <summary>
        /// Silent tasks already downloaded are queued again each time the installer starts, since
        /// their success handler may have run while no phone was connected.
        /// </summary>
        public void StartInstaller()
        {
            mInstallerManager.Start();
            installSilentApp();
        }

        /// <summary>
        /// The installer is stopped before finished tasks are reset.
        /// </summary>
        public void StopInstaller()
        {
            Logger.Logger.GetLogger("remove").Info("TaskManger stop InstallManager");
            mInstallerManager.Stop();
            Logger.Logger.GetLogger("remove").Info("TaskManger stop TaskInfoManager");
            mTaskInfoManager.ResetFinishedTask();
            Logger.Logger.GetLogger("remove").Info("TaskManger StopInstaaller");
        }

        private void installSilentApp()
        {
            List<NewTask> allTasks = mSilentTaskInfoManager.GetAllTaskList();
            if(allTasks.Count != 0)
            {
                foreach(var item in allTasks)
                {
                    if(item.Silent != null && !item.Silent.IsOnlyDownload)
                        mInstallerManager.AddTask(item);
                }
            }
        }

        /// <summary>
        /// Returns true when the file is missing as well as when it was deleted. Any exception is
        /// logged and gives false instead of being thrown.
        /// </summary>
        private bool deleteFile(string filePath)
        {
            bool b = false;
            try
            {
                if(File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
                b = true;
            }
            catch(Exception e)
            {
                b = false;
                Logger.Logger.GetLogger(this).Error("删除文件时出错：" + filePath, e);
            }
            return b;
        }
    }
}
