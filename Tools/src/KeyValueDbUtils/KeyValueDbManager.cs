using System;
using System.Data.SQLite;

namespace Tools.KeyValueDbUtils
{
    /// <summary>
    /// 键值数据库（SQLite 表 KeyValue(key, value)）
    /// </summary>
    public class KeyValueDbManager
    {
        private readonly SQLiteDBHelper mDBHelper;

        /// <summary>
        /// 打开（不存在时创建）dbPath 处的数据库
        /// </summary>
        public KeyValueDbManager(string dbPath)
        {
            mDBHelper = new SQLiteDBHelper(dbPath, null);
            mDBHelper.ExecuteNonQuery("CREATE TABLE IF NOT EXISTS KeyValue (key TEXT PRIMARY KEY, value TEXT)");
        }

        /// <summary>
        /// 取得键的值，没有时返回null
        /// </summary>
        public string GetValue(string key)
        {
            using (SQLiteConnection connection = mDBHelper.CreateSQLiteConnection())
            {
                connection.Open();
                using (SQLiteCommand command = new SQLiteCommand("SELECT value FROM KeyValue WHERE key = @key", connection))
                {
                    command.Parameters.AddWithValue("@key", key);
                    object value = command.ExecuteScalar();
                    return value == null || value is DBNull ? null : (string)value;
                }
            }
        }

        /// <summary>
        /// 插入或更新键的值
        /// </summary>
        public void InsertOrUpdateKeyValue(string key, string value)
        {
            using (SQLiteConnection connection = mDBHelper.CreateSQLiteConnection())
            {
                connection.Open();
                using (SQLiteCommand command = new SQLiteCommand("INSERT OR REPLACE INTO KeyValue (key, value) VALUES (@key, @value)", connection))
                {
                    command.Parameters.AddWithValue("@key", key);
                    command.Parameters.AddWithValue("@value", value);
                    command.ExecuteNonQuery();
                }
            }
        }
    }
}
