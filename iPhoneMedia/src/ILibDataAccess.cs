/*
 * Groups connection control (Open, Close, Dispose), transaction control (BeginTransaction, Commit,
 * Rollback) and command execution over ADO.NET types. Each Execute family grows by overload: first
 * command text alone, then a CommandType, then DbParameter arrays. Callers pick the shortest form
 * that fits.
 */
namespace iPhoneMedia
{
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Xml;

    public interface ILibDataAccess : IDisposable
    {
        void BeginTransaction();
        /// <summary>
        /// Takes the string by reference, so an implementation can replace the caller's variable
        /// itself rather than only inspect it.
        /// </summary>
        void CheckUnlawful(ref string value);
        void Close();
        void Commit();
        /// <summary>
        /// Builds one DbParameter of the given DbType for the params arrays that the Execute
        /// overloads accept.
        /// </summary>
        DbParameter CreateParameter(string parameterName, DbType type, object value);
        DataSet ExecuteDataset(string commandText);
        DataSet ExecuteDataset(string commandText, CommandType commandType);
        DataSet ExecuteDataset(string commandText, CommandType commandType, params DbParameter[] commandParameters);
        DataTable ExecuteDataTable(string commandText);
        DataTable ExecuteDataTable(string commandText, CommandType commandType);
        DataTable ExecuteDataTable(string commandText, CommandType commandType, params DbParameter[] commandParameters);
        /// <summary>
        /// Fills a DataSet or DataTable the caller already holds, instead of returning a new one as
        /// ExecuteDataset and ExecuteDataTable do.
        /// </summary>
        void ExecuteFillData(DataSet dataSet, string commandText);
        void ExecuteFillData(DataTable dataTable, string commandText);
        void ExecuteFillData(DataSet dataSet, string commandText, CommandBehavior commandBehavior);
        void ExecuteFillData(DataTable dataTable, string commandText, CommandBehavior commandBehavior);
        int ExecuteNonQuery(string commandText);
        int ExecuteNonQuery(string commandText, CommandType commandType);
        int ExecuteNonQuery(string commandText, CommandType commandType, params DbParameter[] commandParameters);
        /// <summary>
        /// Returns a DbDataReader that, like any ADO.NET reader, the caller disposes. The
        /// CommandBehavior overloads let the caller request options such as closing the connection
        /// together with the reader.
        /// </summary>
        DbDataReader ExecuteReader(string commandText);
        DbDataReader ExecuteReader(string commandText, CommandBehavior commandBehavior);
        DbDataReader ExecuteReader(string commandText, CommandType commandType, params DbParameter[] commandParameters);
        DbDataReader ExecuteReader(string commandText, CommandType commandType, CommandBehavior commandBehavior);
        DbDataReader ExecuteReader(string commandText, CommandType commandType, CommandBehavior commandBehavior, params DbParameter[] commandParameters);
        object ExecuteScalar(string commandText);
        object ExecuteScalar(string commandText, CommandType commandType);
        object ExecuteScalar(string commandText, CommandType commandType, params DbParameter[] commandParameters);
        XmlReader ExecuteXmlReader(string commandText);
        XmlReader ExecuteXmlReader(string commandText, CommandType commandType);
        XmlReader ExecuteXmlReader(string commandText, CommandType commandType, params DbParameter[] commandParameters);
        DbConnection GetDbConnection(string databaseName);
        void Open();
        void Rollback();

        int CommandTimeout { get; set; }

        DbConnection Connection { get; }

        string DataBaseName { get; }
    }
}
