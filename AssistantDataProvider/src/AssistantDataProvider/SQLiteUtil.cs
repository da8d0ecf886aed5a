using System;
using System.Data;
using System.Data.SQLite;

namespace AssistantDataProvider
{
    /// <summary>
    /// SQLite helpers: each call opens its own connection from the connection string and closes it.
    /// The data version is kept in the one-row table DB_VERSION.
    /// </summary>
    public static class SQLiteUtil
    {
        public static int ExecuteNonQuery(string connectionString, string commandText, CommandType commandType)
        {
            using (SQLiteCommand cmd = new SQLiteCommand(commandText))
            {
                cmd.CommandType = commandType;
                return ExecuteNonQuery(connectionString, cmd);
            }
        }

        public static int ExecuteNonQuery(string connectionString, SQLiteCommand cmd)
        {
            using (SQLiteConnection connection = new SQLiteConnection(connectionString))
            {
                connection.Open();
                cmd.Connection = connection;
                return cmd.ExecuteNonQuery();
            }
        }

        public static DataSet ExecuteDataSet(string connectionString, string commandText, CommandType commandType)
        {
            using (SQLiteCommand cmd = new SQLiteCommand(commandText))
            {
                cmd.CommandType = commandType;
                return ExecuteDataSet(connectionString, cmd);
            }
        }

        public static DataSet ExecuteDataSet(string connectionString, SQLiteCommand cmd)
        {
            using (SQLiteConnection connection = new SQLiteConnection(connectionString))
            {
                connection.Open();
                cmd.Connection = connection;
                DataSet dataSet = new DataSet();
                using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(cmd))
                {
                    adapter.Fill(dataSet);
                }
                return dataSet;
            }
        }

        public static object ExecuteScalar(string connectionString, SQLiteCommand cmd)
        {
            using (SQLiteConnection connection = new SQLiteConnection(connectionString))
            {
                connection.Open();
                cmd.Connection = connection;
                return cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// Runs one statement on an open connection; gives the error, or null on success.
        /// </summary>
        public static SQLiteException ExecuteSQLiteCmd(SQLiteConnection connection, string sql)
        {
            try
            {
                using (SQLiteCommand cmd = new SQLiteCommand(sql, connection))
                {
                    cmd.ExecuteNonQuery();
                }
                return null;
            }
            catch (SQLiteException e)
            {
                return e;
            }
        }

        /// <summary>
        /// 1 when the table exists, otherwise 0.
        /// </summary>
        public static int TableIsExist(string connectionString, string tableName)
        {
            using (SQLiteCommand cmd = new SQLiteCommand("SELECT count(*) FROM sqlite_master WHERE type = 'table' AND name = @name"))
            {
                cmd.Parameters.AddWithValue("@name", tableName);
                return Convert.ToInt32(ExecuteScalar(connectionString, cmd)) > 0 ? 1 : 0;
            }
        }

        /// <summary>
        /// The stored data version, or an empty string when none was stored.
        /// </summary>
        public static string getVerison(string connectionString)
        {
            if (TableIsExist(connectionString, "DB_VERSION") != 1)
            {
                return string.Empty;
            }
            using (SQLiteCommand cmd = new SQLiteCommand("SELECT VERSION FROM DB_VERSION"))
            {
                object version = ExecuteScalar(connectionString, cmd);
                return version == null || version is DBNull ? string.Empty : version.ToString();
            }
        }

        /// <summary>
        /// Replaces the stored data version.
        /// </summary>
        public static bool setVerison(string connectionString, string version)
        {
            using (SQLiteConnection connection = new SQLiteConnection(connectionString))
            {
                connection.Open();
                using (SQLiteTransaction transaction = connection.BeginTransaction())
                using (SQLiteCommand cmd = new SQLiteCommand(connection))
                {
                    cmd.CommandText = "CREATE TABLE IF NOT EXISTS DB_VERSION ([VERSION] TEXT)";
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = "DELETE FROM DB_VERSION";
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = "INSERT INTO DB_VERSION ([VERSION]) VALUES (@version)";
                    cmd.Parameters.AddWithValue("@version", version);
                    int rows = cmd.ExecuteNonQuery();
                    transaction.Commit();
                    return rows == 1;
                }
            }
        }
    }
}
