using System;
using System.Threading;

using Tools;

using System.Data.SQLite;
using System.IO;

namespace SilentUtils
{
    /// <summary>
    /// Keeps one row per imei and templateId pair recording the md5 last installed on that device,
    /// so an unchanged package is not installed twice.
    /// </summary>
    class SilentHistoryManager
    {
        public SilentHistoryManager(string dbPath, string password = null)
        {
            mSQLiteDBHelper = new SQLiteDBHelper(dbPath, password);

            // The table is only created when the file is missing; an existing file is taken to
            // already hold it.
            if (!File.Exists(dbPath))
            {
                try
                {
                    // The helper's connection carries the password, so SQLCipher encrypts the new
                    // file from its first page (its ChangePassword leaves an unencrypted file as
                    // it is); later connections from the helper supply that same password.
                    using (SQLiteConnection con = mSQLiteDBHelper.CreateSQLiteConnection())
                    {
                        con.Open();

                        string sql = "CREATE TABLE IF NOT EXISTS [InstalledHistory] ( " +
                                                                    "[imei] ntext, " +
                                                                    "[templateId] ntext, " +
                                                                    "[md5] ntext, " +
                                                                    "[createTime] ntext" +
                                                               ")";
                        using (SQLiteCommand cmd = new SQLiteCommand(sql, con))
                        {
                            cmd.ExecuteNonQuery();
                        }

                        if (!string.IsNullOrEmpty(password))
                        {
                            con.ChangePassword(password);
                        }
                    }
                }
                catch (SQLiteException ex)
                {
                    // A failure here is only logged, so the object still gets built and later
                    // queries fail inside their own catch blocks.
                    Logger.Logger.GetLogger(this).Error("创建静默历史数据库失败", ex);
                }
            }
        }

        private SQLiteDBHelper mSQLiteDBHelper;
        private ReaderWriterObjectLocker mSQLiteDBHelperLocker = new ReaderWriterObjectLocker();

        /// <summary>
        /// Null arguments are matched as empty strings, the same value the writer stores for nulls.
        /// The md5 must match too, so a newer package for the same template counts as not
        /// installed.
        /// </summary>
        public bool IsInstalledApp(string imei, string templateId, string md5 = "")
        {
            try
            {
                // Reads share the lock, but they wait while a queued write holds it.
                using (mSQLiteDBHelperLocker.ReadLock())
                {
                    string strSqlSelectUser = "select count(*) as c from [InstalledHistory] where imei = @imei and templateId = @templateId and md5 = @md5";
                    using (SQLiteConnection conn = mSQLiteDBHelper.CreateSQLiteConnection())
                    {
                        conn.Open();

                        using (SQLiteCommand cmd = new SQLiteCommand(strSqlSelectUser, conn))
                        {
                            cmd.Parameters.AddWithValue("@imei", imei ?? string.Empty);
                            cmd.Parameters.AddWithValue("@templateId", templateId ?? string.Empty);
                            cmd.Parameters.AddWithValue("@md5", md5 ?? string.Empty);

                            using (SQLiteDataReader reader = cmd.ExecuteReader())
                            {
                                reader.Read();
                                // count(*) comes back as a 64-bit integer, so the cast is to long,
                                // not int.
                                long c = (long)reader[0];
                                return c != 0;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Logger.GetLogger(this).Error("IsInstalledApp异常", ex);
            }

            // A database error is reported as "not installed", so on failure the app is offered
            // for install again.
            return false;
        }

        /// <summary>
        /// Returns at once, and the row is written later on a pool thread. A check made straight
        /// after this call may still see the old state.
        /// </summary>
        public void AddInstalledApp(string imei, string templateId, string md5 = "")
        {
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    // The time is taken before the lock is acquired, so it records when the call
                    // ran rather than when the write finally ran.
                    DateTime cDateTime = DateTime.Now;

                    // The write lock keeps the existence check and the following insert or update
                    // together, so two writes for the same pair cannot both insert.
                    using (mSQLiteDBHelperLocker.WriteLock())
                    {
                        using (SQLiteConnection conn = mSQLiteDBHelper.CreateSQLiteConnection())
                        {
                            conn.Open();
                            //判断这条数据是否存在            
                            bool isExist = false;
                            // Unlike the read check, md5 is left out here, so a new md5 replaces
                            // the old row instead of adding a second one.
                            string strSqlSelectUser = "select count(*) as c from [InstalledHistory] where imei = @imei and templateId = @templateId";
                            using (SQLiteCommand cmd = new SQLiteCommand(strSqlSelectUser, conn))
                            {
                                cmd.Parameters.AddWithValue("@imei", imei ?? string.Empty);
                                cmd.Parameters.AddWithValue("@templateId", templateId ?? string.Empty);

                                using (SQLiteDataReader reader = cmd.ExecuteReader())
                                {
                                    reader.Read();
                                    long c = (long)reader[0];
                                    isExist = c != 0;
                                }
                            }

                            string strSql = string.Empty;
                            if (isExist)
                            {
                                strSql = "update [InstalledHistory] " +
                                         "set md5 = @md5," +
                                         "createTime =datetime(@createTime) " +
                                         "where imei = @imei and templateId = @templateId";
                            }
                            else
                            {
                                strSql = "insert into [InstalledHistory](imei,templateId,md5,createTime) " +
                                                        "values(@imei, @templateId, @md5, datetime(@createTime))";
                            }
                            
                            using (SQLiteCommand cmd = new SQLiteCommand(strSql, conn))
                            {
                                cmd.Parameters.AddWithValue("@imei", imei ?? string.Empty);
                                cmd.Parameters.AddWithValue("@templateId", templateId ?? string.Empty);
                                cmd.Parameters.AddWithValue("@md5", md5 ?? string.Empty);
                                // Using this fixed format lets SQLite's datetime() parse the
                                // value; other formats give NULL.
                                cmd.Parameters.AddWithValue("@createTime", cDateTime.ToString("yyyy-MM-dd HH:mm:ss"));
                                cmd.ExecuteNonQuery();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Logger.GetLogger(this).Error("AddInstalledApp异常", ex);
                }
            });
        }
    }
}
