/*
 * Keeps an in-memory list of tasks, one per ID compared case-insensitively, behind a reader/writer
 * locker; the single instance comes from GetInstance, adds and clears take the write lock and
 * reads return a copy taken under the read lock.
 */
using System;
using System.Collections.Generic;
using Tools;

namespace SolidTaskUtils
{
    /// <summary>
    /// 安静任务管理器。
    /// </summary>
    internal class SilentTaskInfoManager
    {
        private static SilentTaskInfoManager sInstance;

        private List<NewTask> mDownloadedTaskList = new List<NewTask>();
        private ReaderWriterObjectLocker mDownloadedTaskListLock = new ReaderWriterObjectLocker();

        private SilentTaskInfoManager() { }

        #region Methods for DownloadedTask

        /// <summary>
        /// If a task with the same ID in any letter case is already listed, the new one is dropped
        /// and the earlier instance stays, so adding "AB" and then "ab" leaves one entry, the "AB"
        /// object.
        /// </summary>
        public void AddTask(NewTask task)
        {
            using (mDownloadedTaskListLock.WriteLock())
            {
                NewTask oldTask = mDownloadedTaskList.Find((NewTask tmpTask) =>
                {
                    return task.ID.Equals(tmpTask.ID, StringComparison.OrdinalIgnoreCase);
                });

                // 如果列表里没有实例，就加进去吧
                if (oldTask == null)
                {
                    mDownloadedTaskList.Add(task);
                }
            }
        }

        /// <summary>
        /// Returns a new list filled under the read lock, so callers may iterate or change it while
        /// other threads add or clear.
        /// </summary>
        public List<NewTask> GetAllTaskList()
        {
            List<NewTask> allDownloadedTaskList = new List<NewTask>();
            using (mDownloadedTaskListLock.ReadLock())
            {
                foreach (NewTask task in mDownloadedTaskList)
                {
                    allDownloadedTaskList.Add(task);
                }
            }

            return allDownloadedTaskList;
        }

        public void ClearAllTask()
        {
            using (mDownloadedTaskListLock.WriteLock())
            {
                mDownloadedTaskList.Clear();
            }
        }
        #endregion

        // Singleton
        public static SilentTaskInfoManager GetInstance()
        {
            if (sInstance == null)
            {
                lock (sInstanceLock)
                {
                    if (sInstance == null)
                    {
                        sInstance = new SilentTaskInfoManager();
                    }
                }
            }
            return sInstance;
        }

        private static Object sInstanceLock = new object();
    }
}
