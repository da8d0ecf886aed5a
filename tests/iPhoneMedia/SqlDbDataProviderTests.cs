using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using iPhoneMedia;
using Xunit;

namespace Tests.iPhoneMedia
{
    public class SqlDbDataProviderTests
    {
        /// <summary>
        /// The messages of an iOS 6+ sms.db copy, with the sender's number from the handle
        /// table, the send time and whether each was sent, received or failed; a message without a
        /// handle is left out.
        /// </summary>
        [Fact]
        public void ReadsMessagesFromSmsDatabase()
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".db");
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + file))
                {
                    connection.Open();
                    foreach (string sql in new[]
                    {
                        "CREATE TABLE handle (ROWID INTEGER PRIMARY KEY, id TEXT)",
                        "CREATE TABLE message (ROWID INTEGER PRIMARY KEY, handle_id INTEGER, date TEXT, error INTEGER, text TEXT, is_read INTEGER, is_sent INTEGER)",
                        "INSERT INTO handle VALUES (1, '+8613800138000')",
                        "INSERT INTO message VALUES (1, 1, '20140305123000', 0, 'sent', 1, 1), (2, 1, '20140304080000', 4, 'failed', 1, 1),"
                            + " (3, 1, '20140303090000', 0, 'received', 1, 0), (4, 0, '20140302100000', 0, 'no handle', 1, 0)"
                    })
                    {
                        using (SQLiteCommand command = new SQLiteCommand(sql, connection))
                        {
                            command.ExecuteNonQuery();
                        }
                    }
                }
                SQLiteConnection.ClearAllPools();

                List<SmsInfo> messages = new SqlDbDataProvider(file).SmsSelect();

                Assert.Equal(new[] { "sent", "failed", "received" }, messages.ConvertAll(m => m.SmsContent).ToArray());
                Assert.All(messages, m => Assert.Equal("+8613800138000", m.MobilePhoneNumber));
                Assert.Equal(new DateTime(2014, 3, 5, 12, 30, 0), messages[0].SendTime);
                Assert.Equal(new[] { SmsType.TheSender, SmsType.failure, SmsType.receipt }, messages.ConvertAll(m => m.SendSmsType).ToArray());
                Assert.True(messages[2].Isread);
            }
            finally
            {
                SQLiteConnection.ClearAllPools();
                File.Delete(file);
            }
        }
    }
}
