/*
 * Adds registration of SQLite custom functions, given either as a SQLiteFunction subclass type
 * argument or as a runtime Type.
 */
namespace iPhoneMedia
{
    using System;
    using System.Data.SQLite;

    public interface ILibSQLiteDataAccess : ILibDataAccess, IDisposable
    {
        void RegisterFunction<T>() where T: SQLiteFunction;
        void RegisterFunction(Type functionType);
    }
}
