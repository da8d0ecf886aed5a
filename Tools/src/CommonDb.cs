using System;
using System.Data.SQLite;

namespace Tools
{
    /// <summary>
    /// 数据库的种类
    /// </summary>
    public enum CommonDbTypeMode
    {
        SQLiteMode
    }

    /// <summary>
    /// 按 section/key 保存字符串的数据库
    /// </summary>
    public interface ICommonDb
    {
        void Put(string section, string key, string value);

        string Get(string section, string key);

        bool Clear(string section);
    }

    /// <summary>
    /// 创建 ICommonDb
    /// </summary>
    public static class CommonDbFactory
    {
        /// <summary>
        /// 打开（不存在时创建）path 处的数据库
        /// </summary>
        public static ICommonDb Create(string path, CommonDbTypeMode mode)
        {
            return new SQLiteCommonDb(path);
        }

        /// <summary>
        /// 保存在 SQLite 表 CommonData(section, key, value) 中
        /// </summary>
        private class SQLiteCommonDb : ICommonDb
        {
            private readonly SQLiteDBHelper mDBHelper;

            public SQLiteCommonDb(string path)
            {
                mDBHelper = new SQLiteDBHelper(path, null);
                mDBHelper.ExecuteNonQuery("CREATE TABLE IF NOT EXISTS CommonData (section TEXT NOT NULL, key TEXT NOT NULL, value TEXT, PRIMARY KEY (section, key))");
            }

            public void Put(string section, string key, string value)
            {
                Execute("INSERT OR REPLACE INTO CommonData (section, key, value) VALUES (@section, @key, @value)", section, key, value);
            }

            public string Get(string section, string key)
            {
                using (SQLiteConnection connection = mDBHelper.CreateSQLiteConnection())
                {
                    connection.Open();
                    using (SQLiteCommand command = new SQLiteCommand("SELECT value FROM CommonData WHERE section = @section AND key = @key", connection))
                    {
                        command.Parameters.AddWithValue("@section", section);
                        command.Parameters.AddWithValue("@key", key);
                        object value = command.ExecuteScalar();
                        return value == null || value is DBNull ? string.Empty : (string)value;
                    }
                }
            }

            public bool Clear(string section)
            {
                Execute("DELETE FROM CommonData WHERE section = @section", section, null, null);
                return true;
            }

            private void Execute(string sql, string section, string key, string value)
            {
                using (SQLiteConnection connection = mDBHelper.CreateSQLiteConnection())
                {
                    connection.Open();
                    using (SQLiteCommand command = new SQLiteCommand(sql, connection))
                    {
                        command.Parameters.AddWithValue("@section", section);
                        command.Parameters.AddWithValue("@key", key);
                        command.Parameters.AddWithValue("@value", value);
                        command.ExecuteNonQuery();
                    }
                }
            }
        }
    }
}
