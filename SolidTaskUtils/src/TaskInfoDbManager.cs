/*
 * Persists task objects as JSON text in two SQLite tables, one for all tasks and one for
 * downloaded tasks, plus a version table used for a one-time format upgrade. Init must run first:
 * it creates the tables and, when no version 1 row exists, rewrites stored rows from the older
 * serializer format to JSON. Inserts and updates are only queued in memory; a single pool thread
 * drains both queues in batches and upserts each batch in one transaction. Deletes and clears run
 * at once against the database, and LoadHistoryTask reads every row back, dropping rows that no
 * longer deserialize.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Tools;

namespace SolidTaskUtils
{
    /**
     * 内部类，任务信息数据库管理.负责存取数据库
     * 
     */
    internal class TaskInfoDbManager
    {
        private static TaskInfoDbManager sInstance;
        private static object sInstanceLock = new object();

        private string mHistoryTaskDbPath;
        private SQLiteDBHelper mTaskInfoDBHelper;

        /// <summary>
        /// 0 while no writer loop runs, 1 while one is queued or running; swapped atomically so at
        /// most one writer loop is started at a time.
        /// </summary>
        private int mOperateThreadState = 0;

        /// <summary>
        /// Checked at the top of each writer pass; once Destory clears it, the loop stops and
        /// anything still queued is not written.
        /// </summary>
        private bool mIsWorking = false;

        /// <summary>
        /// Serializes database access: deletes, clears and the writer batch take its write lock,
        /// LoadHistoryTask its read lock.
        /// </summary>
        private ReaderWriterObjectLocker mTaskInfoDBHelperLocker = new ReaderWriterObjectLocker();

        /// <summary>
        /// Pending upserts for AllTaskInfoTable, filled by InsertOrUpdateTaskInfoForAllTask and
        /// emptied by the writer loop.
        /// </summary>
        private List<NewTask> mWaitingForAllTask = new List<NewTask>();

        /// <summary>
        /// Pending upserts for DownloadedTaskInfoTable, filled by
        /// InsertOrUpdateTaskInfoForDownloaded and emptied by the writer loop.
        /// </summary>
        private List<NewTask> mWaitingForDownloadedTask = new List<NewTask>();

        /// <summary>
        /// Guards both pending lists, which callers fill and the writer loop takes and clears.
        /// </summary>
        private ReaderWriterObjectLocker mTaskListLocker = new ReaderWriterObjectLocker();

        private TaskInfoDbManager()
        {
            mIsWorking = true;
        }

        // Singleton
        public static TaskInfoDbManager GetInstance()
        {
            // Double-checked creation: the outer test avoids the lock once the instance exists,
            // the inner test stops two threads that both saw null from creating two instances.
            if (sInstance == null)
            {
                lock (sInstanceLock)
                {
                    if (sInstance == null)
                    {
                        sInstance = new TaskInfoDbManager();
                    }
                }
            }
            return sInstance;
        }

        // 初始化数据库
        public void Init(string historyTaskDbPath)
        {
            // Must be called before any other database method, since every later call goes through
            // the helper created here.
            mHistoryTaskDbPath = historyTaskDbPath;
            mTaskInfoDBHelper = new SQLiteDBHelper(historyTaskDbPath, null);
            try
            {
                // Stays 0 when the Version table is empty, which marks a database that has not yet
                // been upgraded; only the first row is read.
                long currVersion = 0;
                using (SQLiteConnection connection = mTaskInfoDBHelper.CreateSQLiteConnection())
                {
                    connection.Open();

                    using (SQLiteCommand cmd = new SQLiteCommand(connection))
                    {
                        // 创建AllTask数据库
                        cmd.CommandText = "CREATE TABLE IF NOT EXISTS [AllTaskInfoTable] ([TaskId] text PRIMARY KEY NOT NULL,[TaskObjectContent] text NOT NULL)";
                        // IF NOT EXISTS lets Init run against an existing file without error; both
                        // task tables key rows by TaskId and keep the serialized task as text.
                        cmd.ExecuteNonQuery();
                    }

                    using (SQLiteCommand cmd = new SQLiteCommand(connection))
                    {
                        // 创建DownloadedTask数据库
                        cmd.CommandText = "CREATE TABLE IF NOT EXISTS [DownloadedTaskInfoTable] ([TaskId] text PRIMARY KEY NOT NULL,[TaskObjectContent] text NOT NULL)";
                        cmd.ExecuteNonQuery();
                    }

                    using (SQLiteCommand cmd = new SQLiteCommand(connection))
                    {
                        // 创建版本数据库
                        cmd.CommandText = "CREATE TABLE IF NOT EXISTS [Version] (version interger NOT NULL)";
                        cmd.ExecuteNonQuery();
                    }

                    using (SQLiteCommand cmd = new SQLiteCommand(connection))
                    {
                        // 查询版本
                        cmd.CommandText = "SELECT * FROM [Version]";
                        using (SQLiteDataReader dataReader = cmd.ExecuteReader())
                        {
                            if (dataReader.Read())
                            {
                                currVersion = dataReader.GetInt64(0);
                            }
                        }
                    }
                }

                // Runs the upgrade only while the stored version is below 1; after a successful
                // upgrade the inserted row makes later Init calls skip it.
                if (currVersion < 1)
                {
                    upgradeDatabase0To1();
                }
            }
            catch (SQLiteException ex)
            {
                // Only SQLite errors are caught and logged here; other exception types from table
                // creation or the upgrade propagate to the caller.
                Logger.Logger.GetLogger(this).Info("初始化任务数据库时出现严重错误", ex);
            }
        }

        /// <summary>
        /// Converts every stored row of both task tables from the ObjectSerializer format to
        /// Newtonsoft JSON inside one transaction, deleting rows that cannot be converted; the
        /// version row is written only after the commit, so a rolled-back run leaves the version at
        /// 0 and the next Init tries again.
        /// </summary>
        private void upgradeDatabase0To1()
        {
            using (SQLiteConnection connection = mTaskInfoDBHelper.CreateSQLiteConnection())
            {
                connection.Open();
                IDbTransaction transaction = null;
                try
                {
                    transaction = connection.BeginTransaction();

                    // 1、把AllTask，旧任务数据格式转换到新的格式
                    using (DataTable tmpTable = new DataTable())
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand(connection))
                        {
                            cmd.CommandText = "select * from AllTaskInfoTable";
                            using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(cmd))
                            {
                                // Loading all rows into a DataTable first lets the loop below
                                // update and delete rows of the same table without an open reader
                                // on it.
                                adapter.Fill(tmpTable);
                            }
                        }
                        using (SQLiteCommand cmd = new SQLiteCommand(connection))
                        {
                            // 逐条取出来，转换成一个临时值，然后再塞进去
                            foreach (DataRow dataRow in tmpTable.Rows)
                            {
                                string taskId = dataRow["TaskId"].ToString();
                                string taskObjectContent = dataRow["TaskObjectContent"].ToString();
                                try
                                {
                                    // Deserializes with the old serializer and re-serializes with
                                    // JsonConvert, the format LoadHistoryTask and the writer loop
                                    // use.
                                    NewTask task = ObjectSerializer.DeserializeObject<NewTask>(taskObjectContent);
                                    string taskObjectContentFor548 = JsonConvert.SerializeObject(task);
                                    cmd.Parameters.Clear();
                                    cmd.CommandText = "update AllTaskInfoTable set TaskObjectContent=@TaskObjectContent where TaskId=@TaskId";
                                    cmd.Parameters.AddWithValue("@TaskObjectContent", taskObjectContentFor548);
                                    cmd.Parameters.AddWithValue("@TaskId", taskId);
                                    cmd.ExecuteNonQuery();
                                }
                                catch (Exception ex)
                                {
                                    // A row whose content fails to convert is deleted rather than
                                    // kept, and the loop goes on with the next row in the same
                                    // transaction.
                                    cmd.Parameters.Clear();
                                    cmd.CommandText = "delete from AllTaskInfoTable where TaskId=@TaskId";
                                    cmd.Parameters.AddWithValue("@TaskId", taskId);
                                    cmd.ExecuteNonQuery();
                                    Logger.Logger.GetLogger(this).Error("任务数据转换失败(AllTaskInfoTable)", ex);
                                }
                            }
                        }
                    }

                    // 2、把DownloadedTask，旧任务数据格式转换到新的格式
                    using (DataTable tmpTable = new DataTable())
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand(connection))
                        {
                            cmd.CommandText = "select * from DownloadedTaskInfoTable";
                            using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(cmd))
                            {
                                adapter.Fill(tmpTable);
                            }
                        }
                        using (SQLiteCommand cmd = new SQLiteCommand(connection))
                        {
                            // 逐条取出来，转换成一个临时值，然后再塞进去
                            foreach (DataRow dataRow in tmpTable.Rows)
                            {
                                string taskId = dataRow["TaskId"].ToString();
                                string taskObjectContent = dataRow["TaskObjectContent"].ToString();
                                try
                                {
                                    NewTask task = ObjectSerializer.DeserializeObject<NewTask>(taskObjectContent);
                                    string taskObjectContentFor548 = JsonConvert.SerializeObject(task);
                                    cmd.Parameters.Clear();
                                    cmd.CommandText = "update DownloadedTaskInfoTable set TaskObjectContent=@TaskObjectContent where TaskId=@TaskId";
                                    cmd.Parameters.AddWithValue("@TaskObjectContent", taskObjectContentFor548);
                                    cmd.Parameters.AddWithValue("@TaskId", taskId);
                                    cmd.ExecuteNonQuery();
                                }
                                catch (Exception ex)
                                {
                                    cmd.Parameters.Clear();
                                    cmd.CommandText = "delete from DownloadedTaskInfoTable where TaskId=@TaskId";
                                    cmd.Parameters.AddWithValue("@TaskId", taskId);
                                    cmd.ExecuteNonQuery();
                                    Logger.Logger.GetLogger(this).Error("任务数据转换失败(DownloadedTaskInfoTable)", ex);
                                }
                            }
                        }
                    }
                    // Commits both table conversions together; an exception escaping either loop,
                    // such as from a failed delete, rolls back both.
                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    // transaction is still null if BeginTransaction itself threw, in which case
                    // there is nothing to roll back.
                    if (transaction != null)
                    {
                        transaction.Rollback();
                        transaction = null;
                    }
                    Logger.Logger.GetLogger(this).Error("任务数据转换失败", ex);
                    return;
                }
                // 最后把版本号写进去
                using (SQLiteCommand cmd = new SQLiteCommand(connection))
                {
                    // Runs outside the transaction after the commit; an exception here is not
                    // caught by this method and reaches Init, which logs it only if it is a
                    // SQLiteException.
                    cmd.CommandText = "INSERT INTO [Version] (version) VALUES (1)";
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Only stops the writer loop from starting another pass; it does not close the database or
        /// wait for a running batch.
        /// </summary>
        public void Destory()
        {
            mIsWorking = false;
        }

        // 安静的任务添加
        public void InsertOrUpdateTaskInfoForDownloaded(NewTask task)
        {
            // Null tasks are ignored, and no writer loop is started for them.
            if (task != null)
            {
                using (mTaskListLocker.WriteLock())
                {
                    // Finds the first queued task whose ID ends with the new ID, ignoring case;
                    // that entry is removed and the new task appended, so queueing "Abc" after
                    // "abc" leaves only the later object.
                    int taskIndex = mWaitingForDownloadedTask.FindIndex((NewTask tmp) => { return tmp.ID.EndsWith(task.ID, StringComparison.InvariantCultureIgnoreCase); });

                    if (taskIndex != -1)
                    {
                        mWaitingForDownloadedTask.RemoveAt(taskIndex);
                    }
                    mWaitingForDownloadedTask.Add(task);
                }
                // Called after the list lock is released, so a newly started writer loop can take
                // the list right away.
                checkAndStartOperateThread();
            }
        }

        /// <summary>
        /// Deletes the listed IDs from DownloadedTaskInfoTable in one statement right away, not
        /// through the writer queue; a null or empty list does nothing and any error is logged, not
        /// thrown.
        /// </summary>
        public void TryDeleteTaskInfoForDownloaded(List<string> deleteTaskIdList)
        {
            try
            {
                if (deleteTaskIdList != null && deleteTaskIdList.Count != 0)
                {
                    // Builds an OR list of literals with single quotes doubled and null IDs taken
                    // as empty: for "a" and "b'c" the condition is " TaskId='a'  OR  TaskId='b''c'
                    // ".
                    StringBuilder condition = new StringBuilder();
                    foreach (string deleteTaskId in deleteTaskIdList)
                    {
                        if (condition.Length != 0)
                        {
                            condition.Append(" OR ");
                        }
                        condition.Append(" TaskId='");
                        condition.Append((deleteTaskId ?? string.Empty).Replace("'", "''"));
                        condition.Append("' ");
                    }
                    string sqlText = "delete from DownloadedTaskInfoTable where " + condition.ToString();
                    // Taken as a write lock so the delete does not interleave with a writer batch
                    // or a LoadHistoryTask read.
                    using (mTaskInfoDBHelperLocker.WriteLock())
                    {
                        mTaskInfoDBHelper.ExecuteNonQuery(sqlText);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Logger.GetLogger(this).Error("插入或更新历史任务信息时出错（DownloadedTaskInfoTable）", e);
            }
        }

        /// <summary>
        /// Removes every row of DownloadedTaskInfoTable at once; tasks still waiting in the writer
        /// queue are not touched and can be written back afterwards.
        /// </summary>
        public void TryClearTaskInfoForForDownloaded()
        {
            try
            {
                string sqlText = "delete from DownloadedTaskInfoTable";
                using (mTaskInfoDBHelperLocker.WriteLock())
                {
                    mTaskInfoDBHelper.ExecuteNonQuery(sqlText);
                }
            }
            catch (Exception e)
            {
                Logger.Logger.GetLogger(this).Error("清空历史任务信息时出错（DownloadedTaskInfoTable）", e);
            }
        }

        /// <summary>
        /// Same queueing as InsertOrUpdateTaskInfoForDownloaded, but for the AllTaskInfoTable
        /// queue.
        /// </summary>
        public void InsertOrUpdateTaskInfoForAllTask(NewTask task)
        {
            if (task != null)
            {
                using (mTaskListLocker.WriteLock())
                {
                    int taskIndex = mWaitingForAllTask.FindIndex((NewTask tmp) => { return tmp.ID.EndsWith(task.ID, StringComparison.InvariantCultureIgnoreCase); });

                    if (taskIndex != -1)
                    {
                        mWaitingForAllTask.RemoveAt(taskIndex);
                    }
                    mWaitingForAllTask.Add(task);
                }
                checkAndStartOperateThread();
            }
        }

        /// <summary>
        /// Same immediate OR-list delete as TryDeleteTaskInfoForDownloaded, run against
        /// AllTaskInfoTable.
        /// </summary>
        public void TryDeleteTaskInfoForForAllTask(List<string> deleteTaskIdList)
        {
            try
            {
                if (deleteTaskIdList != null && deleteTaskIdList.Count != 0)
                {
                    StringBuilder condition = new StringBuilder();
                    foreach (string deleteTaskId in deleteTaskIdList)
                    {
                        if (condition.Length != 0)
                        {
                            condition.Append(" OR ");
                        }
                        condition.Append(" TaskId='");
                        condition.Append((deleteTaskId ?? string.Empty).Replace("'", "''"));
                        condition.Append("' ");
                    }
                    string sqlText = "delete from AllTaskInfoTable where " + condition.ToString();
                    using (mTaskInfoDBHelperLocker.WriteLock())
                    {
                        mTaskInfoDBHelper.ExecuteNonQuery(sqlText);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Logger.GetLogger(this).Error("插入或更新历史任务信息时出错（AllTaskInfoTable）", e);
            }
        }

        /// <summary>
        /// Empties AllTaskInfoTable at once; queued tasks are not touched.
        /// </summary>
        public void TryClearTaskInfoForForAllTask()
        {
            try
            {
                string sqlText = "delete from AllTaskInfoTable";
                using (mTaskInfoDBHelperLocker.WriteLock())
                {
                    mTaskInfoDBHelper.ExecuteNonQuery(sqlText);
                }
            }
            catch (Exception e)
            {
                Logger.Logger.GetLogger(this).Error("清空历史任务信息时出错（AllTaskInfoTable）", e);
            }
        }


        /// <summary>
        /// Starts the writer loop on a pool thread unless one is already running; the loop
        /// repeatedly takes everything queued and writes it, and ends when both queues are found
        /// empty.
        /// </summary>
        private void checkAndStartOperateThread()
        {
            // Exchange returns the old state: only the caller that flips it from 0 to 1 queues a
            // work item, later callers see 1 and rely on the running loop to pick up their tasks.
            if (Interlocked.Exchange(ref mOperateThreadState, 1) == 0)
            {
                ThreadPool.QueueUserWorkItem((object _) =>
                {
                    // Each pass handles one snapshot of the queues; the loop exits through the
                    // empty-queue check below or when mIsWorking is false, in which case the state
                    // stays 1 and later calls start no new loop.
                    while (mIsWorking)
                    {
                        // 先get 出数据来
                        List<NewTask> tmpAllTaskList = null;
                        List<NewTask> tmpDonwloadedTaskList = null;
                        using (mTaskListLocker.ReadLock())
                        {
                            if (mWaitingForAllTask.Count == 0 && mWaitingForDownloadedTask.Count == 0)
                            {
                                // The state goes back to 0 while the list lock is still held, so a
                                // task added after the lock is released sees 0 and starts a new
                                // loop instead of being left in the queue.
                                Interlocked.Exchange(ref mOperateThreadState, 0);
                                // 锁释放之后，break
                                break;
                            }
                            // Copies and clears both queues in one step, so tasks queued while
                            // this batch is written go into the next pass.
                            tmpAllTaskList = new List<NewTask>(mWaitingForAllTask);
                            mWaitingForAllTask.Clear();

                            tmpDonwloadedTaskList = new List<NewTask>(mWaitingForDownloadedTask);
                            mWaitingForDownloadedTask.Clear();
                        }

                        try
                        {
                            // Holds the database write lock for the whole batch, so deletes,
                            // clears and LoadHistoryTask wait until the batch ends.
                            using (mTaskInfoDBHelperLocker.WriteLock())
                            {
                                using (SQLiteConnection connection = mTaskInfoDBHelper.CreateSQLiteConnection())
                                {
                                    connection.Open();
                                    // One transaction per batch is committed after both lists are
                                    // written; if an exception escapes before the commit, the
                                    // outer catch logs it and the batch's tasks are not put back
                                    // into the queues.
                                    IDbTransaction transaction = connection.BeginTransaction();
                                    using (SQLiteCommand cmd = new SQLiteCommand(connection))
                                    {
                                        foreach (NewTask task in tmpAllTaskList)
                                        {
                                            try
                                            {
                                                // Upserts by counting rows with the task's ID: 0
                                                // selects an insert, any other count an update; the
                                                // @TaskId parameter added for the count stays in
                                                // place for the second statement, which only adds
                                                // @TaskObjectContent.
                                                int count = 0;
                                                cmd.Parameters.Clear();
                                                cmd.CommandText = "select count(*) as c from AllTaskInfoTable where TaskId=@TaskId";
                                                cmd.Parameters.AddWithValue("@TaskId", task.ID);
                                                using (SQLiteDataReader dataReader = cmd.ExecuteReader())
                                                {
                                                    if (dataReader.Read())
                                                    {
                                                        count = dataReader.GetInt32(0);
                                                    }
                                                }
                                                string sqlText = null;
                                                string taskObjectContent = JsonConvert.SerializeObject(task);
                                                if (count != 0)
                                                {
                                                    sqlText = "update AllTaskInfoTable set TaskObjectContent=@TaskObjectContent where TaskId=@TaskId";
                                                }
                                                else
                                                {
                                                    sqlText = "insert into AllTaskInfoTable(TaskId,TaskObjectContent) values(@TaskId,@TaskObjectContent)";
                                                }
                                                cmd.CommandText = sqlText;
                                                cmd.Parameters.AddWithValue("@TaskObjectContent", taskObjectContent);
                                                cmd.ExecuteNonQuery();
                                            }
                                            catch (Exception e)
                                            {
                                                // A failure for one task is logged with its name and
                                                // the loop moves on; the others still commit with
                                                // the batch.
                                                Logger.Logger.GetLogger(this).Error("插入、更新数据库应用列表信息出错（所有任务数据），TaskName=" + task.Name, e);
                                            }
                                        }
                                        // Same upsert as above, against DownloadedTaskInfoTable.
                                        foreach (NewTask task in tmpDonwloadedTaskList)
                                        {
                                            try
                                            {
                                                int count = 0;
                                                cmd.Parameters.Clear();
                                                cmd.CommandText = "select count(*) as c from DownloadedTaskInfoTable where TaskId=@TaskId";
                                                cmd.Parameters.AddWithValue("@TaskId", task.ID);
                                                using (SQLiteDataReader dataReader = cmd.ExecuteReader())
                                                {
                                                    if (dataReader.Read())
                                                    {
                                                        count = dataReader.GetInt32(0);
                                                    }
                                                }
                                                string sqlText = null;
                                                string taskObjectContent = JsonConvert.SerializeObject(task);
                                                if (count != 0)
                                                {
                                                    sqlText = "update DownloadedTaskInfoTable set TaskObjectContent=@TaskObjectContent where TaskId=@TaskId";
                                                }
                                                else
                                                {
                                                    sqlText = "insert into DownloadedTaskInfoTable(TaskId,TaskObjectContent) values(@TaskId,@TaskObjectContent)";
                                                }
                                                cmd.CommandText = sqlText;
                                                cmd.Parameters.AddWithValue("@TaskObjectContent", taskObjectContent);
                                                cmd.ExecuteNonQuery();
                                            }
                                            catch (Exception e)
                                            {
                                                Logger.Logger.GetLogger(this).Error("插入、更新数据库应用列表信息出错（已下载任务数据），TaskName=" + task.Name, e);
                                            }
                                        }
                                    }
                                    transaction.Commit();
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            Logger.Logger.GetLogger(this).Error("插入、更新数据库应用列表信息出错(整体异常)", e);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Reads both tables into new lists, skipping rows whose JSON does not yield a task and
        /// deleting those rows afterwards; on an error outside a single row the lists hold whatever
        /// was read before it, possibly nothing.
        /// </summary>
        public void LoadHistoryTask(out List<NewTask> allDownloadTaskList, out List<NewTask> downloadedTaskList)
        {
            allDownloadTaskList = new List<NewTask>();
            downloadedTaskList = new List<NewTask>();
            try
            {
                List<string> deleteFromAllTask = new List<string>();
                List<string> deleteFromDownloadedTask = new List<string>();
                // Read lock only, so the writer batch and deletes wait while both tables are read.
                using (mTaskInfoDBHelperLocker.ReadLock())
                {
                    using (SQLiteDataReader dataReader = mTaskInfoDBHelper.ExecuteReader("select * from AllTaskInfoTable"))
                    {
                        while (dataReader.Read())
                        {
                            NewTask task = null;
                            string taskId = (string)dataReader["TaskId"];
                            string taskObjectContent = (string)dataReader["TaskObjectContent"];
                            try
                            {
                                // Both a row that throws here and one that yields null end up in
                                // the delete list; only the throwing case is logged.
                                task = JsonConvert.DeserializeObject<NewTask>(taskObjectContent);
                            }
                            catch (Exception tse)
                            {
                                task = null;
                                Logger.Logger.GetLogger(this).Error("转换历史列表数据失败（所有任务数据）。taskId=" + taskId, tse);
                            }

                            if (task != null)
                            {
                                allDownloadTaskList.Add(task);
                            }
                            else
                            {
                                deleteFromAllTask.Add(taskId);
                            }
                        }
                    }

                    using (SQLiteDataReader dataReader = mTaskInfoDBHelper.ExecuteReader("select * from DownloadedTaskInfoTable"))
                    {
                        while (dataReader.Read())
                        {
                            NewTask task = null;
                            string taskId = (string)dataReader["TaskId"];
                            string taskObjectContent = (string)dataReader["TaskObjectContent"];
                            try
                            {
                                task = JsonConvert.DeserializeObject<NewTask>(taskObjectContent);
                            }
                            catch (Exception tse)
                            {
                                task = null;
                                Logger.Logger.GetLogger(this).Error("转换历史列表数据失败（已下载任务数据）。taskId=" + taskId, tse);
                            }

                            if (task != null)
                            {
                                downloadedTaskList.Add(task);
                            }
                            else
                            {
                                deleteFromDownloadedTask.Add(taskId);
                            }
                        }
                    }
                }

                // Deletes run after the read lock is released, as these methods take the write
                // lock of the same locker; each does nothing for an empty list.
                TryDeleteTaskInfoForForAllTask(deleteFromAllTask);
                TryDeleteTaskInfoForDownloaded(deleteFromDownloadedTask);
            }
            catch (Exception ex)
            {
                // Covers failures such as the table read itself; the out lists are still non-null
                // since they were created before the try.
                Logger.Logger.GetLogger(this).Error("转换历史列表数据异常（一点数据也拿不到了）", ex);
            }
        }
    }
}
