using System;
using System.Collections.Generic;
using Tools;

namespace SilentUtils
{
    /// <summary>
    /// Process-wide list of finished downloads, kept so they can be installed or moved when a phone
    /// connects later.
    /// </summary>
    class SilentTaskInfoManager
    {
        private List<NewTask> mDownloadedTaskList = new List<NewTask>();
        private ReaderWriterObjectLocker mDownloadedTaskListLocker = new ReaderWriterObjectLocker();

        #region 单实例

        private static SilentTaskInfoManager sInstance;
        private static object sInstanceLock = new object();

        private SilentTaskInfoManager()
        {

        }

        #endregion

        public void AddTask(NewTask task)
        {
            using (mDownloadedTaskListLocker.WriteLock())
            {
                // Ids are compared ignoring case, so ids that differ only in case count as one
                // task, and the first one added is kept.
                NewTask nt = mDownloadedTaskList.Find(tmpTask => task.ID.Equals(tmpTask.ID, StringComparison.OrdinalIgnoreCase));
                if (nt == null)
                {
                    mDownloadedTaskList.Add(task);
                }
            }
        }

        public List<NewTask> GetAllTaskList()
        {
            // Returns a copy, so callers can iterate without holding the lock while other threads
            // add tasks.
            List<NewTask> list = new List<NewTask>();
            using (mDownloadedTaskListLocker.ReadLock())
            {
                foreach (var task in mDownloadedTaskList)
                {
                    list.Add(task);
                }
            }

            return list;
        }

        public void ClearAllTask()
        {
            using (mDownloadedTaskListLocker.WriteLock())
            {
                mDownloadedTaskList.Clear();
            }
        }

        public static SilentTaskInfoManager GetInstance()
        {
            if (sInstance == null)
            {
                lock (sInstanceLock)
                {
                    if (sInstance == null)
                        sInstance = new SilentTaskInfoManager();
                }
            }

            return sInstance;
        }
    }
}
