using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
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

        /// <summary>
        /// Bundles and the app list show the apps whose files are cached: each bundle app with its
        /// own seat and show flag, and a template stored without a download count with 0.
        /// </summary>
        [Fact]
        public void BundlesAndAppListShowTheCachedApps()
        {
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "t003_offline_lists");
            if (Directory.Exists(dir))
            {
                Directory.Delete(dir, true);
            }
            Directory.CreateDirectory(dir);
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + Path.Combine(dir, "app.db")))
            {
                connection.Open();
                new SQLiteCommand("create table AppTemplate(ID int, TemplateId int, AppName text, AppDesc text, AppDlTime int, AppStateDate text, AppIcon text);"
                    + "create table App(ModelId text, TemplateId int, AppSize int, AppLocalPath text, PackageName text);"
                    + "create table recPackApp(CateId text, PackId int, name text, dlTime int, capacity text, date text);"
                    + "create table recPackAppTemplate(PackId int, templateId int, seat int, show text);"
                    + "insert into AppTemplate values(1, 7, 'Seven', null, null, '', '7.png'), (2, 8, 'Eight', null, 56000, '', '8.png');"
                    + "insert into App values('303', 7, 1000, 'seven.apk', 'com.seven'), ('303', 8, 1000, 'eight.apk', 'com.eight');"
                    + "insert into recPackApp values('PACKINST', 1, 'Pack', '', '', '');"
                    + "insert into recPackAppTemplate values(1, 8, 0, '1'), (1, 7, 1, '0');", connection).ExecuteNonQuery();
            }
            File.WriteAllText(Path.Combine(dir, "seven.apk"), "seven");
            File.WriteAllText(Path.Combine(dir, "eight.apk"), "eight");
            OfflineAppUtils utils = OfflineAppUtils.GetInstance();
            utils.Init(dir);

            OfflineAppUtils.PackResultRec pack = Assert.Single(((OfflineAppUtils.ResultBeanRec)utils.GetOfflineAppList("303", "PACKINST", "10", "0", "default")).list);
            Assert.Equal(new[] { "8:0:1", "7:1:0" }, pack.list.Select(a => a.id + ":" + a.seat + ":" + a.show));
            OfflineAppUtils.ResultBean apps = (OfflineAppUtils.ResultBean)utils.GetOfflineAppList("303", "0", "10", "0", "hot");
            Assert.Equal(new[] { "Seven:0", "Eight:5.6万" }, apps.list.Select(a => a.name + ":" + a.dlTime));
        }
    }
}
