/*
 * Holds a single shared instance that queues file-move tasks and pushes each file to an Android
 * phone on thread-pool threads, reporting progress through StatusChanged. Callers must call
 * SetMoblie, then Start, then AddTask; AddTask does nothing while not working. AddTask merges new
 * tasks into the shared list by case-insensitive id and calls startMoveMusic, which queues at most
 * MAX_MOVEING_THREAD_COUNT moveFile workers. Each worker claims waiting tasks through getNextTask
 * until none turn up for a while, Stop is called, or a later Start sets a new mCurStartTime.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using MobileUtil2;


namespace TransferFilesManagerUtils
{
    public class TransferFilesManager
    {
        /// <summary>
        /// Caps concurrent moveFile workers; with 1, files are pushed one at a time in list order.
        /// </summary>
        private const int MAX_MOVEING_THREAD_COUNT = 1;

        /// <summary>
        /// Handlers get the tasks that just changed or were just added, plus the success count at
        /// the moment of raising.
        /// </summary>
        public delegate void StatusChangedEventHandler(object sender, List<MoveTask> taskStatusList, int moveSucceededCount);
        public event StatusChangedEventHandler StatusChanged;

        private static object sInstanceLock = new object();
        private object mIsWorkingLock = new object();

        /// <summary>
        /// Read without a lock by AddTask and the workers, so volatile makes changes from Start and
        /// Stop visible; writes happen under mIsWorkingLock.
        /// </summary>
        private volatile bool mIsWorking;

        // 用来正在移动文件的任务列表
        private List<MoveTask> mAllTaskList = new List<MoveTask>();
        /// <summary>
        /// Guards mAllTaskList: adding, clearing and claiming tasks use the write lock, while
        /// lookups and counting use the read lock.
        /// </summary>
        private Tools.ReaderWriterObjectLocker mAllTaskListLocker = new Tools.ReaderWriterObjectLocker();

        // 移动文件工作使用的手机对象
        private Mobile mMobile;

        /// <summary>
        /// Keeps the check-and-increment in startMoveMusic and the decrement in moveFile from
        /// interleaving.
        /// </summary>
        private object mCurMoveingThreadCountLock = new object();
        // 当前正在移动文件的线程总数
        private int mCurMoveingThreadCount;
        // 当前移动文件成功的总数
        private int mMoveSucceededCount;
        // 当前工作开始的时间
        private DateTime mCurStartTime;

        private static TransferFilesManager sInstance; 

        /// <summary>
        /// Private, so instances come only from GetInstance.
        /// </summary>
        private TransferFilesManager()
        {
            mIsWorking = false;
        }

        /// <summary>
        /// Wraps one task in a list so both overloads share the same path.
        /// </summary>
        public void AddTask(MoveTask task)
        {
            List<MoveTask> taskList = new List<MoveTask>();
            taskList.Add(task);

            this.AddTask(taskList);
        }

        public void AddTask(List<MoveTask> taskList)
        {
            // Works only while working and with a non-null list; the merge runs on a pool thread,
            // so this returns before the tasks are in the list.
            if (mIsWorking)
            {
                if (taskList != null)
                {
                    System.Threading.ThreadPool.QueueUserWorkItem(state =>
                    {
                        // Checked again because Stop may have run between queueing and running.
                        if (mIsWorking)
                        {
                            List<MoveTask> addedTaskList = new List<MoveTask>();
                            MoveTask existsTask;
                            foreach (MoveTask task in taskList)
                            {
                                // The lock is taken per task. A task whose id matches an existing
                                // one, ignoring case, is dropped even if the existing task
                                // finished or failed; for example, adding "A1" while "a1" exists
                                // adds nothing.
                                using (mAllTaskListLocker.WriteLock())
                                {
                                    existsTask = mAllTaskList.Find(tmpTask =>
                                    {
                                        return task.TaskId.Equals(tmpTask.TaskId,StringComparison.InvariantCultureIgnoreCase);
                                    });
                                    if (existsTask == null)
                                    {
                                        mAllTaskList.Add(task);
                                        addedTaskList.Add(task);
                                    }
                                }
                            }
                            // Reports only the newly added tasks, which is an empty list when all
                            // were duplicates.
                            this.OnStatusChanged(addedTaskList, mMoveSucceededCount);

                            // 等待让其它线程插话
                            System.Threading.Thread.Sleep(100);

                            Logger.Logger.GetLogger(this).Debug("开始添加任务到线程池");
                            //添加任务
                            this.startMoveMusic();
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Only a task still in WaitingMove can be cancelled; Moving, finished or failed tasks and
        /// unknown ids are left alone, and no event fires for them.
        /// </summary>
        public void CancelTask(string id)
        {
            bool result = false;
            MoveTask task = null;
            using (mAllTaskListLocker.ReadLock())
            {
                task = mAllTaskList.Find(tmpTask =>
                {
                    return id.Equals(tmpTask.TaskId,StringComparison.InvariantCultureIgnoreCase);
                });
                if (task != null)
                {
                    result = task.SetMoveStatus(MoveTask.MoveAllStatus.WaitingMove, MoveTask.MoveAllStatus.CancelMove);
                }
            }

            if (result == true)
            {
                this.OnStatusChanged(task, mMoveSucceededCount);
            }
        }

        /// <summary>
        /// Double-checked locking: the outer check skips the lock once the instance exists, and the
        /// inner check stops two threads that both saw null from each building one.
        /// </summary>
        public static TransferFilesManager GetInstance()
        {
            if (sInstance == null)
            {
                lock (sInstanceLock)
                {
                    if (sInstance == null)
                    {
                        sInstance = new TransferFilesManager();
                    }
                }
            }

            return sInstance;
        }

        // 续传音乐
        public void ResumeMoveMusic(string id)
        {
            // Returns a failed or cancelled task to WaitingMove, trying MoveFailed first and then
            // CancelMove. On success it reports the task and calls startMoveMusic, which adds a
            // worker only if fewer than the cap are running.
            bool result = false;
            MoveTask task = null;
            using (mAllTaskListLocker.ReadLock())
            {
                task = mAllTaskList.Find(tmpTask =>
                {
                    return id.Equals(tmpTask.TaskId,StringComparison.InvariantCultureIgnoreCase);
                });
                if (task != null)
                {
                    result = task.SetMoveStatus(MoveTask.MoveAllStatus.MoveFailed, MoveTask.MoveAllStatus.WaitingMove)
                    || task.SetMoveStatus(MoveTask.MoveAllStatus.CancelMove, MoveTask.MoveAllStatus.WaitingMove);
                }
            }

            if (result == true)
            {
                this.OnStatusChanged(task, mMoveSucceededCount);

                this.startMoveMusic();
            }
        }

        /// <summary>
        /// Claims the first WaitingMove task in list order by setting it to Moving, so two workers
        /// can't get the same task; returns null when none is waiting.
        /// </summary>
        private MoveTask getNextTask()
        {
            MoveTask nextTask = null;
            bool result;
            using (mAllTaskListLocker.WriteLock())
            {
                foreach (MoveTask task in mAllTaskList)
                {
                    result = task.SetMoveStatus(MoveTask.MoveAllStatus.WaitingMove, MoveTask.MoveAllStatus.Moving);
                    if (result == true)
                    {
                        nextTask = task;
                        break;
                    }
                }
            }

            return nextTask;
        }

        protected void OnStatusChanged(MoveTask task, int moveSucceededCount)
        {
            List<MoveTask> taskList = new List<MoveTask>();
            taskList.Add(task);
            this.OnStatusChanged(taskList, moveSucceededCount);
        }
       
        protected void OnStatusChanged(List<MoveTask> taskList, int moveSucceededCount)
        {
            // Does nothing without subscribers; handlers run on the raising thread, which is often
            // a pool thread.
            if (this.StatusChanged != null)
            {
                this.StatusChanged(this, taskList, moveSucceededCount);
            }
        }

        private void startMoveMusic()
        {
            // Stops as soon as the running count reaches the cap; for example, with the cap of 1
            // and one worker already counted, nothing is queued. Each worker gets the current
            // mCurStartTime as its round marker.
            for (int i = 1; i <= MAX_MOVEING_THREAD_COUNT; i++)
            {
                WaitCallback task;
                lock (mCurMoveingThreadCountLock)
                {
                    if (mCurMoveingThreadCount >= MAX_MOVEING_THREAD_COUNT)
                    {
                        break;
                    }

                    task = new WaitCallback(moveFile);
                    ThreadPool.QueueUserWorkItem(task, mCurStartTime);

                    // The worker is counted when queued, not when it starts running, so a second
                    // call before it starts still sees the cap reached.
                    mCurMoveingThreadCount++;
                }
            }
        }

        private void moveFile(object state)
        {
            Logger.Logger.GetLogger(this).Debug("传输文件线程开始" + Thread.CurrentThread.ManagedThreadId);
            // This is the round marker. After a later Start sets a new mCurStartTime, this worker
            // leaves its loop and no longer raises events or changes the count.
            DateTime tmpCurStartTime = (DateTime)state;

            // On an empty poll the worker sleeps and retries. It exits on the sixth poll in a row
            // that finds nothing, after five 200 ms sleeps (about 1 s); each claimed task resets
            // the streak.
            int maxEmptyCount = 5;
            int emptyCount = 0;
            MoveTask task;
            string errorMsg;
            while (mIsWorking && tmpCurStartTime == mCurStartTime)
            {
                task = this.getNextTask();
                if (task == null)
                {
                    emptyCount++;
                    if (emptyCount > maxEmptyCount)
                    {
                        break;
                    }

                    Thread.Sleep(200);
                    continue;
                }
                else
                {
                    Logger.Logger.GetLogger(this).Debug("拿到任务，要传输的文件所在路径为“" + task.SourceFilePath + "”");
                    emptyCount = 0;
                    // The first event reports the task as Moving.
                    if (tmpCurStartTime == mCurStartTime)
                    {
                        OnStatusChanged(task, mMoveSucceededCount);
                    }

                    errorMsg = null;
                    // 拷贝文件到手机
                    this.moveFileToMoble(task.SourceFilePath, task.TargetFilePath, out errorMsg);
                    // moveFileToMoble nulls errorMsg first, so an empty or null message after the
                    // call counts as success.
                    if (string.IsNullOrEmpty(errorMsg))
                    {
                        // 拷贝文件到手机成功
                        task.SetMoveStatus(MoveTask.MoveAllStatus.MoveSucceeded);
                        // Recounts every MoveSucceeded task in the list instead of incrementing,
                        // so the value stays consistent when several workers finish.
                        this.mMoveSucceededCount = getMoveSucceededCount();
                    }
                    else
                    {
                        // 拷贝文件到手机失败
                        task.SetMoveStatus(MoveTask.MoveAllStatus.MoveFailed);
                        // The error text stays on the task for event handlers; ResumeMoveMusic
                        // changes only the status and leaves this text.
                        task.ErrorInfo = errorMsg;
                        Logger.Logger.GetLogger(this).Error("传输文件到手机失败：" + errorMsg
                            + "。传送的源路径：" + task.SourceFilePath + "。传送的目标路径：" + task.TargetFilePath);
                    }

                    if (tmpCurStartTime == mCurStartTime)
                    {
                        OnStatusChanged(task, mMoveSucceededCount);
                    }
                }
            }

            // Only a worker of the current round decrements, because Start resets the count to 0
            // for a new round.
            if(tmpCurStartTime == mCurStartTime)
            {
                // 当前这轮的这个线程，移动文件的工作已经结束
                lock (mCurMoveingThreadCountLock)
                {
                    mCurMoveingThreadCount--;
                }
            }

            Logger.Logger.GetLogger(this).Debug("传输文件线程结束" + Thread.CurrentThread.ManagedThreadId);
        }

        /// <summary>
        /// Only an AndroidMobile can receive files; any other Mobile, or no phone at all, yields
        /// error text instead of an exception, and moveFile treats that as a failure.
        /// </summary>
        private void moveFileToMoble(string sourceFilePath, string targetFilePath, out string errorMsg)
        {
            errorMsg = null;
            if (this.mMobile != null)
            {
                if (this.mMobile is AndroidMobile)
                {
                    AndroidMobile tmpMoblie = (AndroidMobile)this.mMobile;
                    tmpMoblie.pushMedia(sourceFilePath, targetFilePath, out errorMsg);
                }
                else
                {
                    errorMsg = "出错:非安卓机子！";
                }
            }
            else
            {
                errorMsg = "手机对象为NULL";
            }
        }

        public void Start()
        {
            // Throws before any state changes when no phone is set.
            if (this.mMobile == null)
            {
                throw new Exception("必须先调用SetMoblie(Mobile mobile)方法，设置手机对象！");
            }

            // A second Start while working returns without effect.
            lock (mIsWorkingLock)
            {
                if (mIsWorking)
                {
                    return;
                }

                mIsWorking = true;
            }

            // Start queues no workers itself; they begin when AddTask or ResumeMoveMusic calls
            // startMoveMusic. The new start time marks older workers as stale.
            mCurMoveingThreadCount = 0;
            mMoveSucceededCount = 0;
            mCurStartTime = DateTime.Now;
        }

        public void Stop()
        {
            lock (mIsWorkingLock)
            {
                if (!mIsWorking)
                {
                    return;
                }

                mIsWorking = false;
            }

            // Drops every task, including finished ones. Workers see mIsWorking as false at their
            // next loop check, and one already transferring finishes its current file first.
            using (mAllTaskListLocker.WriteLock())
            {
                mAllTaskList.Clear();
            }
        }

        /// <summary>
        /// Each status read also takes that task's own lock while the list's read lock is held.
        /// </summary>
        private int getMoveSucceededCount()
        {
            int count = 0;
            using (mAllTaskListLocker.ReadLock())
            {
                foreach (MoveTask task in mAllTaskList)
                {
                    if (task.MoveStatus == MoveTask.MoveAllStatus.MoveSucceeded)
                    {
                        count++;
                    }

                }
            }

            return count;
        }

        /// <summary>
        /// The field is read again for each file, so replacing the phone affects transfers that
        /// start after the call.
        /// </summary>
        public void SetMoblie(Mobile mobile)
        {
            this.mMobile = mobile;
        }
    }
}
