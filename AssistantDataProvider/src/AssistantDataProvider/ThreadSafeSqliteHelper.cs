/*
 * Wraps the static SQLiteUtil calls so that each one runs while holding a single per-instance
 * lock, which serialises database access through whichever instance callers share. getInstance
 * creates one shared instance on first use and returns it afterwards. The constructor is public,
 * so separately constructed instances have their own locks and do not exclude each other.
 */
using System;
using System.Data;
using System.Data.SQLite;

namespace AssistantDataProvider
{
    public class ThreadSafeSqliteHelper
    {
        public static ThreadSafeSqliteHelper sInstance = null;
        /// <summary>
        /// One lock is shared by every method of an instance, so only one call runs at a time per
        /// instance, whatever connection string is passed.
        /// </summary>
        private Object thisLock;

        public static ThreadSafeSqliteHelper getInstance()
        {
            if (sInstance == null)
            {
                sInstance = new ThreadSafeSqliteHelper();
            }
            return sInstance;
        }

        public ThreadSafeSqliteHelper()
        {
            thisLock = new Object();
        }

        /// <summary>
        /// Returns whatever SQLiteUtil reports, and the lock is released whether the call returns
        /// or throws.
        /// </summary>
        public Int32 TableIsExist(String connectionString, String tableName)
        {
            lock (thisLock)
            {
                return SQLiteUtil.TableIsExist(connectionString, tableName);
            }
        }

        public Int32 ExecuteNonQuery(String connectionString, SQLiteCommand cmd)
        {
            lock (thisLock)
            {
                return SQLiteUtil.ExecuteNonQuery(connectionString, cmd);
            }
        }

        public DataSet ExecuteDataSet(String connectionString, String commandText, CommandType commandType)
        {
            lock (thisLock)
            {
                return SQLiteUtil.ExecuteDataSet(connectionString, commandText, commandType);
            }
        }
        public Int32 ExecuteNonQuery(String connectionString, String commandText, CommandType commandType)
        {
            lock (thisLock)
            {
                return SQLiteUtil.ExecuteNonQuery(connectionString, commandText, commandType);
            }
        }

        public DataSet ExecuteDataSet(String connectionString, SQLiteCommand cmd)
        {
            lock (thisLock)
            {
                return SQLiteUtil.ExecuteDataSet(connectionString, cmd);
            }
        }

        public Object ExecuteScalar(String connectionString, SQLiteCommand cmd)
        {
            lock (thisLock)
            {
                return SQLiteUtil.ExecuteScalar(connectionString, cmd);
            }
        }
    }
}
