using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Text;

namespace AssistantDataProvider.seltetroDataSetTableAdapters
{
    /// <summary>
    /// Keeps the table "Order" of seltetroDataSet in the SQLite file seltetro.db in the current
    /// directory; the table is created when missing.
    /// </summary>
    public partial class OrderTableAdapter
    {
        private readonly string mConnectionString;

        public OrderTableAdapter()
        {
            this.mConnectionString = "Data Source=" + Path.Combine(Environment.CurrentDirectory, "seltetro.db");
            SQLiteUtil.ExecuteNonQuery(this.mConnectionString, "CREATE TABLE IF NOT EXISTS [Order] ("
                + string.Join(", ", Array.ConvertAll(seltetroDataSet.OrderDataTable.COLUMNS, c => "[" + c + "] TEXT")) + ")", CommandType.Text);
        }

        /// <summary>
        /// Loads every stored row into the table.
        /// </summary>
        public virtual int Fill(seltetroDataSet.OrderDataTable dataTable)
        {
            using (SQLiteConnection connection = new SQLiteConnection(this.mConnectionString))
            using (SQLiteDataAdapter adapter = new SQLiteDataAdapter("SELECT * FROM [Order]", connection))
            {
                return adapter.Fill(dataTable);
            }
        }

        /// <summary>
        /// Writes one added or changed row and accepts its changes.
        /// </summary>
        public virtual int Update(seltetroDataSet.OrderRow dataRow)
        {
            string[] columns = seltetroDataSet.OrderDataTable.COLUMNS;
            int result = 0;
            if (dataRow.RowState == DataRowState.Added)
            {
                using (SQLiteCommand cmd = new SQLiteCommand("INSERT INTO [Order] ([" + string.Join("], [", columns) + "]) VALUES (@"
                    + string.Join(", @", columns) + ")"))
                {
                    foreach (string column in columns)
                    {
                        cmd.Parameters.AddWithValue("@" + column, dataRow[column]);
                    }
                    result = SQLiteUtil.ExecuteNonQuery(this.mConnectionString, cmd);
                }
            }
            else if (dataRow.RowState == DataRowState.Modified)
            {
                string[] values = new string[columns.Length * 2];
                for (int i = 0; i < columns.Length; i++)
                {
                    values[i] = dataRow.IsNull(columns[i]) ? null : (string)dataRow[columns[i]];
                    values[columns.Length + i] = dataRow.IsNull(dataRow.Table.Columns[columns[i]], DataRowVersion.Original)
                        ? null : (string)dataRow[columns[i], DataRowVersion.Original];
                }
                result = this.Update(values);
            }
            dataRow.AcceptChanges();
            return result;
        }

        /// <summary>
        /// Sets every column of the stored row whose columns all equal the original values.
        /// </summary>
        public virtual int Update(string ID, string USER_ID, string ACTIVATE_STATUS, string CLIENT_OS_BITS, string CLIENT_OS_NAME, string CLIENT_OS_VERSION, string TIMESTAMP, string CREATE_USER_ID, string FLAG, string IMEI, string IMSI, string INSTALL_STATE, string MAC, string MM_VERSION, string MOBILE_BRAND, string MOBILE_TYPE, string PACKAGE_ID, string PACKAGE_VERSION, string PHONE, string REINSTALL, string RESOURCE_ID, string RESOURCE_NAME, string RESOURCE_PACKAGE_NAME, string RESOURCE_VERSION, string MARK_STATE, string F0, string F1, string F2, string F3, string F4, string Original_ID, string Original_USER_ID, string Original_ACTIVATE_STATUS, string Original_CLIENT_OS_BITS, string Original_CLIENT_OS_NAME, string Original_CLIENT_OS_VERSION, string Original_TIMESTAMP, string Original_CREATE_USER_ID, string Original_FLAG, string Original_IMEI, string Original_IMSI, string Original_INSTALL_STATE, string Original_MAC, string Original_MM_VERSION, string Original_MOBILE_BRAND, string Original_MOBILE_TYPE, string Original_PACKAGE_ID, string Original_PACKAGE_VERSION, string Original_PHONE, string Original_REINSTALL, string Original_RESOURCE_ID, string Original_RESOURCE_NAME, string Original_RESOURCE_PACKAGE_NAME, string Original_RESOURCE_VERSION, string Original_MARK_STATE, string Original_F0, string Original_F1, string Original_F2, string Original_F3, string Original_F4)
        {
            return this.Update(new string[] { ID, USER_ID, ACTIVATE_STATUS, CLIENT_OS_BITS, CLIENT_OS_NAME, CLIENT_OS_VERSION, TIMESTAMP, CREATE_USER_ID, FLAG, IMEI, IMSI, INSTALL_STATE, MAC, MM_VERSION, MOBILE_BRAND, MOBILE_TYPE, PACKAGE_ID, PACKAGE_VERSION, PHONE, REINSTALL, RESOURCE_ID, RESOURCE_NAME, RESOURCE_PACKAGE_NAME, RESOURCE_VERSION, MARK_STATE, F0, F1, F2, F3, F4, Original_ID, Original_USER_ID, Original_ACTIVATE_STATUS, Original_CLIENT_OS_BITS, Original_CLIENT_OS_NAME, Original_CLIENT_OS_VERSION, Original_TIMESTAMP, Original_CREATE_USER_ID, Original_FLAG, Original_IMEI, Original_IMSI, Original_INSTALL_STATE, Original_MAC, Original_MM_VERSION, Original_MOBILE_BRAND, Original_MOBILE_TYPE, Original_PACKAGE_ID, Original_PACKAGE_VERSION, Original_PHONE, Original_REINSTALL, Original_RESOURCE_ID, Original_RESOURCE_NAME, Original_RESOURCE_PACKAGE_NAME, Original_RESOURCE_VERSION, Original_MARK_STATE, Original_F0, Original_F1, Original_F2, Original_F3, Original_F4 });
        }

        private int Update(string[] values)
        {
            string[] columns = seltetroDataSet.OrderDataTable.COLUMNS;
            StringBuilder sql = new StringBuilder("UPDATE [Order] SET ");
            using (SQLiteCommand cmd = new SQLiteCommand())
            {
                for (int i = 0; i < columns.Length; i++)
                {
                    sql.Append(i == 0 ? "" : ", ").Append("[" + columns[i] + "] = @" + columns[i]);
                    cmd.Parameters.AddWithValue("@" + columns[i], (object)values[i] ?? DBNull.Value);
                }
                for (int i = 0; i < columns.Length; i++)
                {
                    sql.Append(i == 0 ? " WHERE " : " AND ").Append("[" + columns[i] + "] IS @Original_" + columns[i]);
                    cmd.Parameters.AddWithValue("@Original_" + columns[i], (object)values[columns.Length + i] ?? DBNull.Value);
                }
                cmd.CommandText = sql.ToString();
                return SQLiteUtil.ExecuteNonQuery(this.mConnectionString, cmd);
            }
        }
    }
}
