using System;
using System.Collections.Generic;
using System.Data.SQLite;

namespace iPhoneMedia
{
    /// <summary>
    /// Reaches the database service.
    /// </summary>
    public static class DataServiceHelper
    {
        private static readonly ILibDatabaseService sDatabaseService = new LibDatabaseService();

        public static ILibDatabaseService DatabaseService
        {
            get { return sDatabaseService; }
        }
    }

    /// <summary>
    /// Hands out data accesses to database files and closes them again per file.
    /// </summary>
    public class LibDatabaseService : ILibDatabaseService
    {
        private readonly List<ILibDataAccess> mAccesses = new List<ILibDataAccess>();

        public event EventHandler Started;

        public string DisplayName { get; set; }

        public string Name { get; set; }

        public string Remark { get; set; }

        public ILibBusServiceGroupBase ServiceGroup
        {
            get { return null; }
        }

        public LibRuntimeServiceState State { get; private set; }

        public bool RegistTimeStart()
        {
            return true;
        }

        public void SetRuntime(bool isSet)
        {
        }

        public void Start()
        {
            State = LibRuntimeServiceState.Started;
            if (Started != null)
            {
                Started(this, EventArgs.Empty);
            }
        }

        public void Stop()
        {
            RemoveAllConnections();
            State = LibRuntimeServiceState.Stopped;
        }

        /// <summary>
        /// A new data access to a database file of the given kind.
        /// </summary>
        public ILibDataAccess CreateNewDataAccess(LibDatabaseKind dbKind, string dbName)
        {
            ILibDataAccess access = new SQLiteDataAccess(dbName);
            lock (mAccesses)
            {
                mAccesses.Add(access);
            }
            return access;
        }

        public ILibDataAccess GetDataAccess(string dbName)
        {
            return GetDataAccess(LibDatabaseKind.SQLite, dbName);
        }

        public ILibDataAccess GetDataAccess(LibDatabaseKind dbKind, string dbName)
        {
            return CreateNewDataAccess(dbKind, dbName);
        }

        public void RemoveAllConnections()
        {
            RemoveWhere(access => true);
        }

        /// <summary>
        /// Closes the accesses to a database file, so the file can be moved or replaced.
        /// </summary>
        public void RemoveDatabaseConnections(string databaseFullName)
        {
            RemoveWhere(access => string.Equals(access.DataBaseName, databaseFullName, StringComparison.OrdinalIgnoreCase));
        }

        private void RemoveWhere(Predicate<ILibDataAccess> match)
        {
            List<ILibDataAccess> removed;
            lock (mAccesses)
            {
                removed = mAccesses.FindAll(match);
                mAccesses.RemoveAll(match);
            }
            foreach (ILibDataAccess access in removed)
            {
                access.Dispose();
            }
            SQLiteConnection.ClearAllPools();
        }
    }

    /// <summary>
    /// A group of services.
    /// </summary>
    public interface ILibBusServiceGroupBase
    {
    }
}
