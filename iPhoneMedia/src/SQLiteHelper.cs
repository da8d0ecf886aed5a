using System.Data;
using System.Data.SQLite;

namespace iPhoneMedia
{
    /// <summary>
    /// One-off SQLite queries on a connection string.
    /// </summary>
    public static class SQLiteHelper
    {
        public static DataSet ExecuteDataSet(string connectionString, string sql, params SQLiteParameter[] parameters)
        {
            using (SQLiteConnection connection = new SQLiteConnection(connectionString))
            using (SQLiteCommand command = Command(connection, sql, parameters))
            using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(command))
            {
                DataSet dataSet = new DataSet();
                adapter.Fill(dataSet);
                return dataSet;
            }
        }

        public static object ExecuteScalar(string connectionString, string sql, params SQLiteParameter[] parameters)
        {
            using (SQLiteConnection connection = new SQLiteConnection(connectionString))
            using (SQLiteCommand command = Command(connection, sql, parameters))
            {
                connection.Open();
                return command.ExecuteScalar();
            }
        }

        private static SQLiteCommand Command(SQLiteConnection connection, string sql, SQLiteParameter[] parameters)
        {
            SQLiteCommand command = new SQLiteCommand(sql, connection);
            if (parameters != null)
            {
                command.Parameters.AddRange(parameters);
            }
            return command;
        }
    }

    /// <summary>
    /// Whether a message was received, sent, or failed to send.
    /// </summary>
    public enum SmsType
    {
        receipt,
        TheSender,
        failure
    }

    /// <summary>
    /// One text message of the phone.
    /// </summary>
    public class SmsInfo
    {
        public string MobilePhoneNumber { get; set; }

        public string SmsContent { get; set; }

        public System.DateTime SendTime { get; set; }

        public SmsType SendSmsType { get; set; }

        public bool Isread { get; set; }
    }
}
