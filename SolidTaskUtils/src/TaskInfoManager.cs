/*
 * Keeps three in-memory task lists inside one process-wide instance: unfinished tasks, completed
 * install tasks and downloaded tasks, each guarded by its own reader-writer lock. The ID-based add
 * methods replace an existing entry with a case-insensitively equal ID, and the remove methods
 * return the removed task or null. The lookup methods return either one matching task or a
 * snapshot copy that callers can walk without holding a lock. When file deletion is requested, it
 * is queued on the thread pool rather than done inline. InsertDownloadedTaskByExternalApp is the
 * only method that holds two locks at once: it takes the completed-list lock while holding the
 * downloaded-list lock.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Tools;

namespace SolidTaskUtils
{
    class TaskInfoManager
    {
        /// <summary>
        /// Used only by GetInstance, to serialize creation of the single instance.
        /// </summary>
        static object sInstanceLock = new object();
        /// <summary>
        /// Set once by GetInstance; the private constructor means no other instance can exist.
        /// </summary>
        private static TaskInfoManager sInstance = null;

        /// <summary>
        /// 这个列表里的对象是所有任务的信息实体列表，一般情况下，
        /// 一旦某个项下载完成，就会移除
        ///
        /// 当任务下载完成时，将不会从这个列表里精准移除，因为下载完成时，任务中的信息变为下载的一条信息
        /// 如果这个任务不是一个查错任务，就有可能成为一个外部应用安装的下载
        ///
        /// 最后移除时，只会移除那些任务完成前的那些任务信息
        ///
        /// 修正全部任务的列表为，所有列表中未完成的任务，包括正在下载，及暂停等已经文件序列化未下载完成的任务
        /// </summary>
        private List<NewTask> mAllTaskList = new List<NewTask>();
        /// <summary>
        /// Every access to mAllTaskList goes through this locker, with write locks for mutation and
        /// read locks for copies; each is taken in a using block so it is released even if the body
        /// throws.
        /// </summary>
        private ReaderWriterObjectLocker mAllTaskListLock = new ReaderWriterObjectLocker();

        /// <summary>
        /// 这个列表中的对象是在电脑中下载完成必装软件任务的列表
        /// 可能之前安装失败的在这个列表中
        /// 
        /// 其中这个列表中不用外部应用安装的任务的下载地址的MD5是不能重复的
        /// </summary>
        private List<NewTask> mTaskCompletedList = new List<NewTask>();
        /// <summary>
        /// Guards mTaskCompletedList in the same way; it is also taken while the downloaded-list
        /// lock is held, inside InsertDownloadedTaskByExternalApp.
        /// </summary>
        private ReaderWriterObjectLocker mTaskCompletedListLock = new ReaderWriterObjectLocker();

        /// <summary>
        /// 这个列表中的对象是在手机已经下载完成或不用安装的任务的列表
        /// </summary>
        private List<NewTask> mDownloadedTaskList = new List<NewTask>();
        /// <summary>
        /// Guards mDownloadedTaskList; the per-ID lookups and GetDownloadedTaskList take it as a
        /// read lock, and all changes take it as a write lock.
        /// </summary>
        private ReaderWriterObjectLocker mDownloadedTaskListLock = new ReaderWriterObjectLocker();

        #region 构造方法

        /// <summary>
        /// Private so that callers must obtain the shared instance through GetInstance.
        /// </summary>
        private TaskInfoManager()
        {
        }

        #endregion

        /// <summary>
        /// 添加已下载完的任务项
        /// 主要때下载管理类手机任务列表中的相应的已下载完的任务
        /// </summary>
        /// <param name="task"></param>
        public void AddDownloadedTask(NewTask task)
        {
            // Goes through the history path, so a task whose ID is already present replaces the
            // old entry instead of being added twice.
            AddHistoryDownloadedTask(task);
        }

        /// <summary>
        /// 添加完成任务对象列表
        /// </summary>
        /// <param name="task"></param>
        public void AddCompletedTask(NewTask task)
        {
            using (mTaskCompletedListLock.WriteLock())
            {
                // task.ID must be non-null, because Equals is called on it; the ordinal
                // case-insensitive match treats "Ab" and "AB" as the same task.
                NewTask tmpTask = mTaskCompletedList.Find(delegate(NewTask tmpTask1)
                {
                    return task.ID.Equals(tmpTask1.ID, StringComparison.OrdinalIgnoreCase);
                });
                // A replaced entry is removed and the new one is appended, so it moves to the end:
                // with [A, B, C], adding a new B gives [A, C, B].
                if (tmpTask != null)
                {
                    mTaskCompletedList.Remove(tmpTask);
                    mTaskCompletedList.Add(task);
                    return;
                }
                mTaskCompletedList.Add(task);
            }
        }

        /// <summary>
        /// 由于用户启动外部应用安装后，由于外部应用可能有闪退或卡顿的现象，此时用户可以重新启动应用安装
        /// </summary>
        /// <param name="index"></param>
        /// <param name="task"></param>
        public void InsertDownloadedTaskByExternalApp(int index, NewTask task, out NewTask resultTask)
        {
            using (mDownloadedTaskListLock.WriteLock())
            {
                // Matches by MD5 only among entries whose AppIdForOrder is empty, so entries tied
                // to an order never block or satisfy an external-app insert.
                NewTask tmpTask = mDownloadedTaskList.Find(delegate(NewTask tmpTask1)
                {
                    return task.MD5.Equals(tmpTask1.MD5, StringComparison.OrdinalIgnoreCase) && string.IsNullOrEmpty(tmpTask1.AppIdForOrder);
                });
                // For a new file, the task is also recorded in the completed list before it is
                // inserted at index, which must be between 0 and the current Count inclusive.
                if (tmpTask == null)
                {
                    resultTask = task;
                    AddCompletedTask(task);
                    mDownloadedTaskList.Insert(index, task);
                }
                else
                {
                    // An existing match is returned through resultTask and the list is left
                    // unchanged, so relaunching an install reuses the earlier task object.
                    resultTask = tmpTask;
                }
            }
        }

        /// <summary>
        /// 添加未完成的任务
        /// </summary>
        /// <param name="task"></param>
        public void AddUnfinishedTask(NewTask task)
        {
            // Wraps the single task so that it shares the list overload's handling.
            List<NewTask> taskList = new List<NewTask>();
            taskList.Add(task);
            AddUnfinishedTask(taskList);
        }

        /// <summary>
        /// 添加未完成的任务
        /// </summary>
        /// <param name="taskList"></param>
        public void AddUnfinishedTask(List<NewTask> taskList)
        {
            // Each task is added separately under the ID-replace rule, so duplicates in the input
            // collapse to the last one: two tasks with ID "x" leave only the second in the list.
            foreach (NewTask task in taskList)
            {
                AddHistoryUnfinishedTask(task);
            }
        }

        /// <summary>
        /// 添加历史已完成的任务列表项，
        /// 主要是用于管理PC程序重新启动时恢复下载或安装的任务列表项
        /// 同时负责检测添加重复项的情况出现
        /// </summary>
        /// <param name="task"></param>
        public void AddHistoryDownloadedTask(NewTask task)
        {
            using (mDownloadedTaskListLock.WriteLock())
            {
                // The same remove-then-append replacement as the completed list, keyed on task.ID,
                // which must be non-null.
                NewTask tmpTask = mDownloadedTaskList.Find(delegate(NewTask tmpTask1)
                {
                    return task.ID.Equals(tmpTask1.ID, StringComparison.OrdinalIgnoreCase);
                });
                if (tmpTask != null)
                {
                    mDownloadedTaskList.Remove(tmpTask);
                    mDownloadedTaskList.Add(task);
                    return;
                }
                mDownloadedTaskList.Add(task);
            }
        }

        /// <summary>
        /// 移除一个指定ID的已安装列表中的项
        /// </summary>
        /// <param name="taskId"></param>
        public NewTask RemoveCompletedTask(string taskId)
        {
            NewTask task = null;
            using (mTaskCompletedListLock.WriteLock())
            {
                // Matches with InvariantCultureIgnoreCase, while adds use OrdinalIgnoreCase;
                // taskId must be non-null. The first match is removed and returned, or null if
                // none is found.
                task = mTaskCompletedList.Find(delegate(NewTask tmpTask)
                {
                    return taskId.Equals(tmpTask.ID, StringComparison.InvariantCultureIgnoreCase);
                });
                if (task != null)
                {
                    mTaskCompletedList.Remove(task);
                }
            }
            return task;
        }

        /// <summary>
        /// 添加历史未完成的任务
        /// 主要是用于管理PC程序重新启动时恢复下载或安装的任务列表项
        /// 同时负责检测添加重复项的情况出现
        /// </summary>
        /// <param name="task"></param>
        public void AddHistoryUnfinishedTask(NewTask task)
        {
            //历史未完成的任务应该是正在下载的，待安装的其他未知状态的任务
            //需要进行下载队列的合并
            using (mAllTaskListLock.WriteLock())
            {
                // Same ID-replace rule as the other lists: a matching entry is dropped and the new
                // task is appended at the end.
                NewTask tmpTask = mAllTaskList.Find(delegate(NewTask tmpTask1)
                {
                    return task.ID.Equals(tmpTask1.ID, StringComparison.OrdinalIgnoreCase);
                });
                if (tmpTask != null)
                {
                    mAllTaskList.Remove(tmpTask);
                    mAllTaskList.Add(task);
                    return;
                }
                mAllTaskList.Add(task);
            }
        }


        /// <summary>
        /// 移除一个指定ID的已下载列表中的项
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="isDeleteFile">是否要删除文件,如果指定为true,将自动删除</param>
        public NewTask RemoveDownloadedTask(string taskId, bool isDeleteFile = false)
        {
            NewTask task = null;
            using (mDownloadedTaskListLock.WriteLock())
            {
                task = mDownloadedTaskList.Find(delegate(NewTask tmpTask)
                {
                    return taskId.Equals(tmpTask.ID, StringComparison.InvariantCultureIgnoreCase);
                });
                if (task != null)
                {
                    mDownloadedTaskList.Remove(task);

                    // The deletion is only queued while the lock is held and runs later on a pool
                    // thread, so the method can return before the files are gone.
                    if (isDeleteFile)
                    {
                        deleteTaskFile(task);
                    }
                }
            }
            return task;
        }

        /// <summary>
        /// 移除一个指定ID的所有任务列表中的项
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="isDeleteFile">是否要删除文件,如果指定为true,将自动删除</param>
        public NewTask RemoveUnfinishedTask(string taskId, bool isDeleteFile = false)
        {
            NewTask task = null;
            //历史未完成的任务应该是正在下载的，待安装的其他未知状态的任务
            //需要进行下载队列的合并
            using (mAllTaskListLock.WriteLock())
            {
                // Returns the first ID match, or null; the task's files are deleted only when
                // isDeleteFile is true.
                task = mAllTaskList.Find(delegate(NewTask tmpTask)
                {
                    return taskId.Equals(tmpTask.ID, StringComparison.InvariantCultureIgnoreCase);
                });
                if (task != null)
                {
                    mAllTaskList.Remove(task);
                    if (isDeleteFile)
                    {
                        deleteTaskFile(task);
                    }
                }
            }
            return task;
        }

        /// <summary>
        /// 清除所有
        /// </summary>
        /// <param name="isDeleteFile">是否要删除文件,如果指定为true,将自动删除</param>
        public void ClearAllTask(bool isDeleteFile = false)
        {
            // Clears the unfinished list first and then the downloaded list, each under its own
            // lock, so another thread can briefly see one list emptied and the other not; the
            // completed list is left untouched.
            ClearAllTasking(isDeleteFile);
            ClearDownloadedTask(isDeleteFile);
        }

        public void ClearAllTasking(bool isDeleteFile = false)
        {
            using (mAllTaskListLock.WriteLock())
            {
                // Deletions are queued for every task before the list is cleared, while the lock
                // is still held.
                if (isDeleteFile)
                {
                    foreach (NewTask task in mAllTaskList)
                    {
                        deleteTaskFile(task);
                    }
                }
                mAllTaskList.Clear();
            }
        }

        public void ClearDownloadedTask(bool isDeleteFile = false)
        {
            using (mDownloadedTaskListLock.WriteLock())
            {
                if (isDeleteFile)
                {
                    foreach (NewTask task in mDownloadedTaskList)
                    {
                        deleteTaskFile(task);
                    }
                }
                mDownloadedTaskList.Clear();
            }
        }

        /// <summary>
        /// 获取一个指定ID的项
        /// </summary>
        /// <param name="taskId"></param>
        /// <returns></returns>
        public NewTask GetDownloadedTask(string taskId)
        {
            NewTask task = null;
            // Under the read lock, other readers can look up tasks at the same time; the loop
            // returns the first case-insensitive ID match, or null.
            using (mDownloadedTaskListLock.ReadLock())
            {
                foreach (NewTask tmpTask in mDownloadedTaskList)
                {
                    if (tmpTask.ID.Equals(taskId, StringComparison.OrdinalIgnoreCase))
                    {
                        task = tmpTask;
                        break;
                    }
                }
            }
            return task;
        }

        /// <summary>
        /// 通过MD5查找
        /// 得到下载列表中相位的项，而不是完成列表中的项
        /// 新手机没有ID号，通过MD5查找好
        /// </summary>
        public NewTask GetDownloadedTaskByExternalApp(string md5)
        {
            NewTask task = null;
            using (mDownloadedTaskListLock.ReadLock())
            {
                // Uses the same predicate as InsertDownloadedTaskByExternalApp, so it finds the
                // entry that method would reuse.
                foreach (NewTask tmpTask in mDownloadedTaskList)
                {
                    if (tmpTask.MD5.Equals(md5, StringComparison.OrdinalIgnoreCase) && string.IsNullOrEmpty(tmpTask.AppIdForOrder))
                    {
                        task = tmpTask;
                        break;
                    }
                }
            }
            return task;
        }

        /// <summary>
        /// 获取一个已经下载的列表供一个静态的查看列表查看
        /// </summary>
        /// <returns></returns>
        public List<NewTask> GetDownloadedTaskList()
        {
            List<NewTask> resultList;
            using (mDownloadedTaskListLock.ReadLock())
            {
                // The copy lets callers iterate after the lock is released; the NewTask objects
                // are shared, so changes made to them are seen by both sides.
                resultList = new List<NewTask>(mDownloadedTaskList);
            }
            return resultList;
        }

        /// <summary>
        /// 获取全部任务列表
        /// </summary>
        /// <returns></returns>
        public List<NewTask> GetAllTaskForTasking()
        {
            List<NewTask> resultList;
            using (mAllTaskListLock.ReadLock())
            {
                resultList = new List<NewTask>(mAllTaskList);
            }
            return resultList;
        }

        /// <summary>
        /// 得到完成的列表
        /// </summary>
        /// <returns></returns>
        public List<NewTask> GetTaskCompletedList()
        {
            List<NewTask> resultList;
            using (mTaskCompletedListLock.ReadLock())
            {
                resultList = new List<NewTask>(mTaskCompletedList);
            }
            return resultList;
        }

        /// <summary>
        /// Double-checked creation: the outer check skips the lock once the instance exists, and
        /// the inner check stops two threads that both passed the outer check from each
        /// constructing one.
        /// </summary>
        public static TaskInfoManager GetInstance()
        {
            if (sInstance == null)
            {
                lock (sInstanceLock)
                {
                    if (sInstance == null)
                    {
                        sInstance = new TaskInfoManager();
                    }
                }
            }
            return sInstance;
        }

        /// <summary>
        /// 重置已经下载的任务为未完成
        /// </summary>
        public void ResetFinishedTask()
        {
            // A write lock is taken because task states are changed; only InstallSoftware tasks
            // that have not reached InstallSuccess go back to None, and other task types are not
            // touched.
            using (mDownloadedTaskListLock.WriteLock())
            {
                foreach (NewTask task in mDownloadedTaskList)
                {
                    if (task.TaskType == NewTask.DownloadTaskType.InstallSoftware && task.InstallStatus != NewTask.InstallTaskStatus.InstallSuccess)
                    {
                        task.SetInstallStatus(NewTask.InstallTaskStatus.None);
                    }
                }
            }
        }

        /// <summary>
        /// 删除不同类型文件
        /// </summary>
        /// <param name="task"></param>
        private void deleteTaskFile(NewTask task)
        {
            // The callback reads FilePath and the TempFilePos paths when it runs on the pool
            // thread, not when it is queued.
            WaitCallback waitCallback = new WaitCallback(delegate(object o)
            {
                deleteFile(task.FilePath);//删除文件
                deleteFile(task.TempFilePos.TmpFileInfoPath);//删除记录的文件
                deleteFile(task.TempFilePos.TmpFilePath);//删除临时文件
            });
            //因为远程安装软件时,创建临时文件的线程未关闭,导致文件删除失败,更改为新的线程删除
            ThreadPool.QueueUserWorkItem(waitCallback);
        }

        /// <summary>
        /// 删除指定的文件
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private bool deleteFile(String filePath)
        {
            bool result = false;
            try
            {
                // A missing file counts as success, so true means the file is gone or never
                // existed; any exception is logged with the path, and false is returned.
                if (System.IO.File.Exists(filePath))
                {
                    System.IO.File.Delete(filePath);
                }
                result = true;
            }
            catch (Exception)
            {
                result = false;
                Logger.Logger.GetLogger(this).Error("删除文件时出错：" + filePath);
            }
            return result;
        }
    }
}
