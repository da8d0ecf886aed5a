/*
 * Wraps a SQLite database file behind DataAccessBase so callers run SQL without touching provider
 * types. Connections are opened as soon as they are built, from a "Data Source=...;Version=3"
 * string. Every Execute method runs through one lazily created command on Connection, which
 * PrepareCommand loads with the text, type and parameters before each run. DataSet and DataTable
 * results are filled from a reader that is then closed, and XML results are built from that
 * DataSet.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.Xml;

namespace iPhoneMedia
{
  /// <summary>
  /// SQLite 数据库访问
  /// </summary>
  public class SQLiteDataAccess : DataAccessBase, ILibSQLiteDataAccess
  {
    /// <summary>
    /// Shared by every Execute method, so each call's PrepareCommand overwrites the text and
    /// parameters left by the call before.
    /// </summary>
    private DbCommand _command;
    public SQLiteDataAccess(string dbFileName)
      : base(dbFileName)
    {
      _command = null;
    }

    public override DbParameter CreateParameter(string parameterName, DbType type, object value)
    {
      // The DbType goes in through the constructor; the name and value are set afterwards.
      SQLiteParameter param = new SQLiteParameter(type);
      param.ParameterName = parameterName;
      param.Value = value;
      return param;
    }

    protected override DbConnection DoBuildConnection()
    {
      DbConnection result = new SQLiteConnection(GetConnectionString(DataBaseName));
      // Callers get the connection already open, with no separate Open step.
      result.Open();
      return result;
    }

    protected override DbDataAdapter DoBuildDbDataAdapter()
    {
      // 这里提供数据库实现类型
      SQLiteDataAdapter d_a = new SQLiteDataAdapter("", (SQLiteConnection)Connection);
      // Constructing the builder binds it to the adapter, so it can derive insert, update and
      // delete commands from the adapter's select text, which is empty here.
      SQLiteCommandBuilder cmdBld = new SQLiteCommandBuilder(d_a);
      return d_a;
    }

    protected override DbConnection DoGetDbConnection(string databaseName)
    {
      // Unlike DoBuildConnection, which always uses DataBaseName, this opens whatever database
      // name is passed in.
      DbConnection result = new SQLiteConnection(GetConnectionString(databaseName));
      result.Open();
      return result;
    }

    public override DataSet ExecuteDataset(string commandText, CommandType commandType, params DbParameter[] commandParameters)
    {
      // 执行一个 SQL 并返回 DataSet 结果集
      DataSet result;
      DbDataReader reader = ExecuteReader(commandText, commandType, commandParameters);
      try
      {
        result = new DataSet();
        LibDataAdapter adapter = new LibDataAdapter();
        adapter.FillFromReader(result, reader);
      }
      finally
      {
        // Closing in finally frees the shared command even when filling throws.
        reader.Close();
      }
      return result;
    }

    public override DataTable ExecuteDataTable(string commandText, CommandType commandType, params DbParameter[] commandParameters)
    {
      // 执行一个 SQL 并返回 DataTable 结果集
      DataTable result;
      DbDataReader reader = ExecuteReader(commandText, commandType, commandParameters);
      try
      {
        result = new DataTable();
        LibDataAdapter adapter = new LibDataAdapter();
        adapter.FillFromReader(result, reader);
      }
      finally
      {
        // Same close-on-failure rule as ExecuteDataset.
        reader.Close();
      }
      return result;
    }

    public override int ExecuteNonQuery(string commandText, CommandType commandType, params DbParameter[] commandParameters)
    {
      PrepareCommand(Command, commandType, commandText, commandParameters);
      // Returns the count of rows affected as the provider reports it.
      return Command.ExecuteNonQuery();
    }

    public override DbDataReader ExecuteReader(string commandText, CommandType commandType,
      CommandBehavior commandBehavior, params DbParameter[] commandParameters)
    {
      PrepareCommand(Command, commandType, commandText, commandParameters);
      return Command.ExecuteReader(commandBehavior);
    }

    public override object ExecuteScalar(string commandText, CommandType commandType, params DbParameter[] commandParameters)
    {
      PrepareCommand(Command, commandType, commandText, commandParameters);
      return Command.ExecuteScalar();
    }

    public override XmlReader ExecuteXmlReader(string commandText, CommandType commandType, params DbParameter[] commandParameters)
    {
      // 执行一个 SQL 并返回一个 XmlReader 对象
      // 这里通过 DataSet 生成 XML
      DataSet ds = ExecuteDataset(commandText, commandType, commandParameters);
      // GetXml turns the whole DataSet into one string, so the entire result sits in memory before
      // the reader returns.
      return XmlReader.Create(new System.IO.StringReader(ds.GetXml()));
    }

    /// <summary>
    /// For example, "media.db" becomes "Data Source=media.db;Version=3".
    /// </summary>
    protected override string GetConnectionString(string databaseName)
    {
      // 使用 SQLite 驱动连接数据库
      return string.Format("Data Source={0};Version=3", databaseName);
    }

    /// <summary>
    /// 注册 SQLite 函数
    /// </summary>
    public void RegisterFunction<T>() where T : SQLiteFunction
    {
      RegisterFunction(typeof(T));
    }

    public void RegisterFunction(Type functionType)
    {
      // Registration goes through SQLiteFunction's static method, so it is not tied to this
      // instance or its connection.
      SQLiteFunction.RegisterFunction(functionType);
    }

    #region "属性"

    public override DbCommand Command
    {
      get
      {
        if (_command == null)
        {
          // Built on first access from Connection, then kept for later calls.
          _command = Connection.CreateCommand();
        }
        return _command;
      }
    }
    #endregion

  }
}
