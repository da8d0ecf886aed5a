using System;
using System.Data;
using System.Data.SQLite;
using System.IO;

namespace Tools
{
    /// <summary>
    /// SQLite 数据库连接（可带密码）
    /// </summary>
    public class SQLiteDBHelper
    {
        private readonly string mConnectionString;

        public SQLiteDBHelper(string dbPath, string password)
        {
            mConnectionString = GetConnectionString(dbPath, password);
        }

        /// <summary>
        /// 新建（未打开的）连接
        /// </summary>
        public SQLiteConnection CreateSQLiteConnection()
        {
            return new SQLiteConnection(mConnectionString);
        }

        /// <summary>
        /// 执行一条不返回结果的语句，返回受影响的行数
        /// </summary>
        public int ExecuteNonQuery(string sql)
        {
            using (SQLiteConnection connection = CreateSQLiteConnection())
            {
                connection.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(sql, connection))
                {
                    return cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// 执行查询；返回的 reader 拥有自己的连接，关闭 reader 时连接一并关闭
        /// </summary>
        public SQLiteDataReader ExecuteReader(string sql)
        {
            SQLiteConnection connection = CreateSQLiteConnection();
            try
            {
                connection.Open();
                SQLiteCommand cmd = new SQLiteCommand(sql, connection);
                return cmd.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch
            {
                connection.Dispose();
                throw;
            }
        }

        /// <summary>
        /// 数据库是否用此密码加密：不带密码打不开、带此密码能打开
        /// </summary>
        public static bool HasPwd(string dbPath, string pwd)
        {
            return !CanRead(GetConnectionString(dbPath, null)) && CanRead(GetConnectionString(dbPath, pwd));
        }

        /// <summary>
        /// 修改密码；新密码为空时去掉密码
        /// </summary>
        public static void ChangePassword(string dbPath, string oldPwd, string newPwd)
        {
            using (SQLiteConnection connection = new SQLiteConnection(GetConnectionString(dbPath, oldPwd)))
            {
                connection.Open();
                if (!string.IsNullOrEmpty(newPwd))
                {
                    connection.ChangePassword(newPwd);
                    return;
                }
                // SQLCipher 不能用 rekey 去掉密码，只能导出到一个不带密码的新文件再替换
                using (SQLiteCommand cmd = new SQLiteCommand("ATTACH DATABASE @plain AS plain KEY ''; SELECT sqlcipher_export('plain'); DETACH DATABASE plain", connection))
                {
                    cmd.Parameters.AddWithValue("@plain", dbPath + ".plain");
                    cmd.ExecuteNonQuery();
                }
            }
            File.Delete(dbPath);
            File.Move(dbPath + ".plain", dbPath);
        }

        private static string GetConnectionString(string dbPath, string password)
        {
            SQLiteConnectionStringBuilder builder = new SQLiteConnectionStringBuilder();
            builder.DataSource = dbPath;
            if (!string.IsNullOrEmpty(password))
            {
                builder.Password = password;
            }
            return builder.ToString();
        }

        private static bool CanRead(string connectionString)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(connectionString))
                {
                    connection.Open();
                    using (SQLiteCommand cmd = new SQLiteCommand("SELECT count(*) FROM sqlite_master", connection))
                    {
                        cmd.ExecuteScalar();
                    }
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
