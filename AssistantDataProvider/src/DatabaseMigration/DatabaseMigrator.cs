/*
 * Opens a SQLite database, reads a stored schema version and applies numbered upgrade steps in
 * order until the step count is reached. FindDatabasePassword tries each candidate password in
 * turn and accepts the first one that opens the database and runs a command. When a candidate
 * other than the first one matches, it rekeys the database to the first. MigrateDatabase returns
 * at once when a resource-file check passes; otherwise it checks for a stored version, reads it if
 * present and hands the open connection to RunMigrations. Each step runs in its own transaction,
 * so a failed step rolls back only its own changes and stops the sequence.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Data;
using Logger;
using AssistantDataProvider;

namespace DatabaseMigration
{
    class DatabaseMigrator
    {
        /// <summary>
        /// Number of upgrade steps: RunMigrations loops from the stored version up to but not
        /// including this value, so adding a step needs both a higher count and a matching case.
        /// </summary>
        static Int64 migrationCount = 3;
        static String loggerName = ResourceLookup.ErrorMessages.Byte2String(110104);

        public static String FindDatabasePassword(String databasePath)
        {
            List<String> candidates = new List<String>();
            candidates.Add(ResourceLookup.ErrorMessages.Byte2String(107840));
            candidates.Add(ResourceLookup.ErrorMessages.Byte2String(107874));
            // passwords is the same list as candidates, so its first entry is the standard
            // password that the loop may switch to.
            List<String> passwords = candidates;
            String foundPassword = null;

            String standardPassword = passwords[0];
            foreach (String password in passwords)
            {
                // Any failure while opening or querying with this candidate, such as a wrong
                // password, is swallowed and the next candidate is tried; if none works the result
                // stays null.
                try
                {
                    String connectionString = String.Format(ResourceLookup.ErrorMessages.Byte2String(107896), databasePath);
                    using (SQLiteConnection connection = new SQLiteConnection(connectionString))
                    {
                        // The password is set before Open so the connection can read the encrypted
                        // file.
                        connection.SetPassword(password);
                        connection.Open();
                        using (SQLiteCommand command = new SQLiteCommand(connection))
                        {
                            // A command is run after Open so the password is proven by real access
                            // to the database, not just by the open succeeding.
                            command.CommandText = ResourceLookup.ErrorMessages.Byte2String(107930);
                            command.ExecuteNonQuery();
                        }
                        foundPassword = password;
                        //如果用的是备份的密码，则修改为标准的加密密码
                        if (!password.Equals(standardPassword, StringComparison.OrdinalIgnoreCase))
                        {
                            // Rekeys the file in place so later opens need only the standard
                            // password, and foundPassword is updated so the caller receives the
                            // new key.
                            connection.ChangePassword(standardPassword);
                            foundPassword = standardPassword;
                        }
                        // Stops at the first working password, so later candidates are never
                        // tried.
                        break;
                    }
                }
                catch (Exception) { }
            }
            return foundPassword;
        }

        public static void MigrateDatabase(string connectionString)
        {
            // When the file check passes, migration is skipped without opening the database.
            if (ResourceLookup.ErrorMessages.FileExists(204))
            {
                return;
            }
            using (SQLiteConnection connection = new SQLiteConnection())
            {
                connection.ConnectionString = connectionString;
                connection.Open();
                // Stays 0 when no version is stored, so a fresh database runs every step from the
                // first.
                Int64 currentVersion = 0;
                bool hasVersion = false;
                using (SQLiteCommand checkCommand = new SQLiteCommand(connection))
                {
                    checkCommand.CommandText = ResourceLookup.ErrorMessages.Byte2String(107998);
                    using (SQLiteDataReader checkReader = checkCommand.ExecuteReader())
                    {
                        // Only whether a row comes back matters here; its contents are not read.
                        if (checkReader.Read())
                        {
                            hasVersion = true;
                        }
                    }
                }
                if (hasVersion)
                {
                    using (SQLiteCommand versionCommand = new SQLiteCommand(connection))
                    {
                        versionCommand.CommandText = ResourceLookup.ErrorMessages.Byte2String(108108);
                        using (SQLiteDataReader versionReader = versionCommand.ExecuteReader())
                        {
                            // If the version query returns no row, currentVersion stays 0 and
                            // every step runs.
                            if (versionReader.Read())
                            {
                                currentVersion = versionReader.GetInt64(0);
                            }
                        }
                    }
                }

                // The result of RunMigrations is not used here, so a failed step shows only
                // through the logged error.
                RunMigrations(connection, currentVersion);
            }
        }

        /// <summary>
        /// Returns true only when version ends exactly at migrationCount. Example: startVersion 1
        /// runs steps 1 and 2; if step 2 returns false, the loop breaks with version 2, that number
        /// is logged and the result is false. A startVersion of 3 runs nothing and returns true,
        /// while a startVersion of 5 runs nothing and returns false.
        /// </summary>
        private static bool RunMigrations(SQLiteConnection connection, Int64 startVersion)
        {
            bool succeeded = false;
            Int64 version = startVersion;
            try
            {
                for (; version < migrationCount; ++version)
                {
                    bool stepResult = false;
                    // A version below the count with no case, such as a negative stored value,
                    // leaves stepResult false and ends the loop as a failure.
                    switch (version)
                    {
                        case 0:
                            {
                                stepResult = UpgradeStep0(connection);
                                break;
                            }
                        case 1:
                            {
                                stepResult = UpgradeStep1(connection);
                                break;
                            }
                        case 2:
                            {
                                stepResult = UpgradeStep2(connection);
                                break;
                            }
                    }
                    if (false == stepResult)
                    {
                        Logger.Logger.GetLogger(loggerName).Error(ResourceLookup.ErrorMessages.Byte2String(108180) + version.ToString());
                        break;
                    }
                }
                // After a break, version still holds the failed step number, so it differs from
                // migrationCount.
                succeeded = version == migrationCount;
                return (succeeded);
            }
            catch (Exception)
            {
                // An exception from any step ends migration with false and is not logged here.
                return (false);
            }
        }


        /// <summary>
        /// Runs eight statements in one transaction. The errors returned by the first five are
        /// ignored, so they do not stop the step. An error from any of the last three rolls the
        /// whole transaction back and returns false.
        /// </summary>
        private static bool UpgradeStep0(SQLiteConnection connection)
        {
            using (SQLiteTransaction transaction = connection.BeginTransaction())
            {
                SQLiteException error = null;

                SQLiteUtil.ExecuteSQLiteCmd(connection, ResourceLookup.ErrorMessages.Byte2String(108234));

                SQLiteUtil.ExecuteSQLiteCmd(connection, ResourceLookup.ErrorMessages.Byte2String(108336));

                SQLiteUtil.ExecuteSQLiteCmd(connection, ResourceLookup.ErrorMessages.Byte2String(108436));

                SQLiteUtil.ExecuteSQLiteCmd(connection, ResourceLookup.ErrorMessages.Byte2String(108548));

                SQLiteUtil.ExecuteSQLiteCmd(connection, ResourceLookup.ErrorMessages.Byte2String(108662));

                error = SQLiteUtil.ExecuteSQLiteCmd(connection, ResourceLookup.ErrorMessages.Byte2String(108776));
                if (null != error)
                {
                    Logger.Logger.GetLogger(loggerName).Error(ResourceLookup.ErrorMessages.Byte2String(109224), error);
                    transaction.Rollback();
                    return (false);
                }

                error = SQLiteUtil.ExecuteSQLiteCmd(connection, ResourceLookup.ErrorMessages.Byte2String(109270));
                if (null != error)
                {
                    Logger.Logger.GetLogger(loggerName).Error(ResourceLookup.ErrorMessages.Byte2String(109402), error);
                    transaction.Rollback();
                    return (false);
                }
                error = SQLiteUtil.ExecuteSQLiteCmd(connection, ResourceLookup.ErrorMessages.Byte2String(109438));
                if (null != error)
                {
                    Logger.Logger.GetLogger(loggerName).Error(ResourceLookup.ErrorMessages.Byte2String(109526), error);
                    transaction.Rollback();
                    return (false);
                }
                // Commit happens only after all checked statements succeed; an exception leaving
                // the using block disposes the uncommitted transaction instead.
                transaction.Commit();
                return (true);
            }
        }

        /// <summary>
        /// Two statements in one transaction: the first statement's returned error is ignored, and
        /// the second statement's result decides between rollback and commit.
        /// </summary>
        private static bool UpgradeStep1(SQLiteConnection connection)
        {
            using (SQLiteTransaction transaction = connection.BeginTransaction())
            {
                SQLiteException error = null;

                SQLiteUtil.ExecuteSQLiteCmd(connection, ResourceLookup.ErrorMessages.Byte2String(109582));

                error = SQLiteUtil.ExecuteSQLiteCmd(connection, ResourceLookup.ErrorMessages.Byte2String(109714));
                if (null != error)
                {
                    Logger.Logger.GetLogger(loggerName).Error(ResourceLookup.ErrorMessages.Byte2String(109818), error);
                    transaction.Rollback();
                    return (false);
                }

                transaction.Commit();
                return (true);
            }
        }

        /// <summary>
        /// Same two-statement shape as UpgradeStep1, with its own statements and error message.
        /// </summary>
        private static bool UpgradeStep2(SQLiteConnection connection)
        {
            using (SQLiteTransaction transaction = connection.BeginTransaction())
            {
                SQLiteException error = null;

                SQLiteUtil.ExecuteSQLiteCmd(connection, ResourceLookup.ErrorMessages.Byte2String(109864));

                error = SQLiteUtil.ExecuteSQLiteCmd(connection, ResourceLookup.ErrorMessages.Byte2String(109954));
                if (null != error)
                {
                    Logger.Logger.GetLogger(loggerName).Error(ResourceLookup.ErrorMessages.Byte2String(110058), error);
                    transaction.Rollback();
                    return (false);
                }

                transaction.Commit();
                return (true);
            }
        }
    }
}
