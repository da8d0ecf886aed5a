using System;
using System.Data;
using System.Data.Common;
using System.Xml;

namespace iPhoneMedia
{
    /// <summary>
    /// The base of the data accesses: one connection (opened on first use) and its transaction; the
    /// shorter Execute forms lead to the full ones the database kind gives.
    /// </summary>
    public abstract class DataAccessBase : ILibDataAccess
    {
        private DbConnection mConnection;

        private DbTransaction mTransaction;

        protected DataAccessBase(string dbFileName)
        {
            DataBaseName = dbFileName;
            CommandTimeout = 30;
        }

        public string DataBaseName { get; private set; }

        public int CommandTimeout { get; set; }

        public DbConnection Connection
        {
            get
            {
                if (mConnection == null)
                {
                    mConnection = DoBuildConnection();
                }
                return mConnection;
            }
        }

        public abstract DbCommand Command { get; }

        public abstract DbParameter CreateParameter(string parameterName, DbType type, object value);

        protected abstract DbConnection DoBuildConnection();

        protected abstract DbDataAdapter DoBuildDbDataAdapter();

        protected abstract DbConnection DoGetDbConnection(string databaseName);

        protected abstract string GetConnectionString(string databaseName);

        public abstract DataSet ExecuteDataset(string commandText, CommandType commandType, params DbParameter[] commandParameters);

        public abstract DataTable ExecuteDataTable(string commandText, CommandType commandType, params DbParameter[] commandParameters);

        public abstract int ExecuteNonQuery(string commandText, CommandType commandType, params DbParameter[] commandParameters);

        public abstract DbDataReader ExecuteReader(string commandText, CommandType commandType, CommandBehavior commandBehavior, params DbParameter[] commandParameters);

        public abstract object ExecuteScalar(string commandText, CommandType commandType, params DbParameter[] commandParameters);

        public abstract XmlReader ExecuteXmlReader(string commandText, CommandType commandType, params DbParameter[] commandParameters);

        /// <summary>
        /// Sets a command's text, kind, parameters, time-out and the open transaction.
        /// </summary>
        protected void PrepareCommand(DbCommand command, CommandType commandType, string commandText, DbParameter[] commandParameters)
        {
            command.CommandText = commandText;
            command.CommandType = commandType;
            command.CommandTimeout = CommandTimeout;
            command.Transaction = mTransaction;
            command.Parameters.Clear();
            if (commandParameters != null)
            {
                command.Parameters.AddRange(commandParameters);
            }
        }

        public void Open()
        {
            if (Connection.State != ConnectionState.Open)
            {
                Connection.Open();
            }
        }

        public void Close()
        {
            if (mConnection != null)
            {
                mConnection.Close();
            }
        }

        public void BeginTransaction()
        {
            mTransaction = Connection.BeginTransaction();
        }

        public void Commit()
        {
            mTransaction.Commit();
            mTransaction = null;
        }

        public void Rollback()
        {
            mTransaction.Rollback();
            mTransaction = null;
        }

        /// <summary>
        /// Doubles the single quotes of a value put into SQL text.
        /// </summary>
        public void CheckUnlawful(ref string value)
        {
            if (value != null)
            {
                value = value.Replace("'", "''");
            }
        }

        public DbConnection GetDbConnection(string databaseName)
        {
            return DoGetDbConnection(databaseName);
        }

        public DataSet ExecuteDataset(string commandText)
        {
            return ExecuteDataset(commandText, CommandType.Text);
        }

        public DataSet ExecuteDataset(string commandText, CommandType commandType)
        {
            return ExecuteDataset(commandText, commandType, null);
        }

        public DataTable ExecuteDataTable(string commandText)
        {
            return ExecuteDataTable(commandText, CommandType.Text);
        }

        public DataTable ExecuteDataTable(string commandText, CommandType commandType)
        {
            return ExecuteDataTable(commandText, commandType, null);
        }

        public void ExecuteFillData(DataSet dataSet, string commandText)
        {
            ExecuteFillData(dataSet, commandText, CommandBehavior.Default);
        }

        public void ExecuteFillData(DataTable dataTable, string commandText)
        {
            ExecuteFillData(dataTable, commandText, CommandBehavior.Default);
        }

        public void ExecuteFillData(DataSet dataSet, string commandText, CommandBehavior commandBehavior)
        {
            using (DbDataReader reader = ExecuteReader(commandText, commandBehavior))
            {
                new LibDataAdapter().FillFromReader(dataSet, reader);
            }
        }

        public void ExecuteFillData(DataTable dataTable, string commandText, CommandBehavior commandBehavior)
        {
            using (DbDataReader reader = ExecuteReader(commandText, commandBehavior))
            {
                new LibDataAdapter().FillFromReader(dataTable, reader);
            }
        }

        public int ExecuteNonQuery(string commandText)
        {
            return ExecuteNonQuery(commandText, CommandType.Text);
        }

        public int ExecuteNonQuery(string commandText, CommandType commandType)
        {
            return ExecuteNonQuery(commandText, commandType, null);
        }

        public DbDataReader ExecuteReader(string commandText)
        {
            return ExecuteReader(commandText, CommandBehavior.Default);
        }

        public DbDataReader ExecuteReader(string commandText, CommandBehavior commandBehavior)
        {
            return ExecuteReader(commandText, CommandType.Text, commandBehavior);
        }

        public DbDataReader ExecuteReader(string commandText, CommandType commandType, params DbParameter[] commandParameters)
        {
            return ExecuteReader(commandText, commandType, CommandBehavior.Default, commandParameters);
        }

        public DbDataReader ExecuteReader(string commandText, CommandType commandType, CommandBehavior commandBehavior)
        {
            return ExecuteReader(commandText, commandType, commandBehavior, null);
        }

        public object ExecuteScalar(string commandText)
        {
            return ExecuteScalar(commandText, CommandType.Text);
        }

        public object ExecuteScalar(string commandText, CommandType commandType)
        {
            return ExecuteScalar(commandText, commandType, null);
        }

        public XmlReader ExecuteXmlReader(string commandText)
        {
            return ExecuteXmlReader(commandText, CommandType.Text);
        }

        public XmlReader ExecuteXmlReader(string commandText, CommandType commandType)
        {
            return ExecuteXmlReader(commandText, commandType, null);
        }

        /// <summary>
        /// Closes the connection; a transaction still open is rolled back.
        /// </summary>
        public virtual void Dispose()
        {
            if (mTransaction != null)
            {
                mTransaction.Rollback();
                mTransaction = null;
            }
            if (mConnection != null)
            {
                mConnection.Dispose();
                mConnection = null;
            }
        }
    }

    /// <summary>
    /// A data adapter that fills a data set or table from an open reader.
    /// </summary>
    public class LibDataAdapter : DbDataAdapter
    {
        public int FillFromReader(DataSet dataSet, DbDataReader reader)
        {
            return Fill(dataSet, "Table", reader, 0, 0);
        }

        public int FillFromReader(DataTable dataTable, DbDataReader reader)
        {
            return Fill(dataTable, reader);
        }
    }
}
