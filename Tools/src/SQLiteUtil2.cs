using System.Data;
using System.Data.SQLite;

namespace Tools
{
    /// <summary>
    /// 用现成的命令执行 SQL：先换上本次的参数再执行，同一命令可换 SQL 和参数反复使用
    /// </summary>
    public static class SQLiteUtil2
    {
        /// <summary>
        /// 执行查询，结果读入 DataTable
        /// </summary>
        public static DataTable ExecuteDataTable(SQLiteCommand cmd, params SQLiteParameter[] parameters)
        {
            setParameters(cmd, parameters);
            DataTable table = new DataTable();
            using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(cmd))
            {
                adapter.Fill(table);
            }
            return table;
        }

        /// <summary>
        /// 执行更新，返回受影响的行数
        /// </summary>
        public static int ExecuteNonQuery(SQLiteCommand cmd, params SQLiteParameter[] parameters)
        {
            setParameters(cmd, parameters);
            return cmd.ExecuteNonQuery();
        }

        private static void setParameters(SQLiteCommand cmd, SQLiteParameter[] parameters)
        {
            cmd.Parameters.Clear();
            if (parameters != null)
            {
                foreach (SQLiteParameter parameter in parameters)
                {
                    cmd.Parameters.Add(parameter);
                }
            }
        }
    }
}
