/*
 * Hands out ILibDataAccess objects by database name, optionally with a LibDatabaseKind. It drops
 * connections either for one database, given by full name, or for all databases.
 */
namespace iPhoneMedia
{
    public interface ILibDatabaseService : ILibRuntimeBusService, ILibBusServiceBase, ILibServiceDescBase
    {
        ILibDataAccess CreateNewDataAccess(LibDatabaseKind dbKind, string dbName);
        ILibDataAccess GetDataAccess(string dbName);
        ILibDataAccess GetDataAccess(LibDatabaseKind dbKind, string dbName);
        void RemoveAllConnections();
        void RemoveDatabaseConnections(string databaseFullName);
    }
}
