/*
 * Database kinds. SQLite is the only member and therefore also the default value 0.
 */
namespace iPhoneMedia
{
    public enum LibDatabaseKind
    {
        SQLite
    }
}
