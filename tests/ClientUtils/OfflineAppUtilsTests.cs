using System;
using System.Data.SQLite;
using System.IO;
using ClientUtils;
using Tools;
using Xunit;

namespace Tests.ClientUtils
{
    /// <summary>
    /// The offline app catalogue (app.db) as an older client left it, protected with its password.
    /// </summary>
    public class OfflineAppUtilsTests
    {
        [Fact]
        public void CatalogueWithItsPasswordIsOpenedWithoutOneAndListsItsApps()
        {
            // In the program's folder and emptied at the next run: Init leaves its steps running.
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "t003_offline");
            if (Directory.Exists(dir))
            {
                Directory.Delete(dir, true);
            }
            Directory.CreateDirectory(dir);
            string db = Path.Combine(dir, "app.db");
            using (SQLiteConnection connection = new SQLiteDBHelper(db, "<DB_PASSWORD>").CreateSQLiteConnection())
            {
                connection.Open();
                new SQLiteCommand("create table AppTemplate(TemplateId, AppName)", connection).ExecuteNonQuery();
                SQLiteCommand insert = new SQLiteCommand("insert into AppTemplate(TemplateId, AppName) values(@templateId, @appName)", connection);
                insert.Parameters.AddWithValue("@templateId", "7");
                insert.Parameters.AddWithValue("@appName", "Seven");
                insert.ExecuteNonQuery();
            }

            OfflineAppUtils.GetInstance().Init(dir);

            Assert.False(SQLiteDBHelper.HasPwd(db, "<DB_PASSWORD>"));
            Assert.Equal("Seven", Assert.Single(OfflineAppUtils.GetInstance().GetLocalApps()).appName);
        }
    }
}
