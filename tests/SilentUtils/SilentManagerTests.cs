using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using InstallerManagerUtils;
using SilentTaskUtils;
using SilentUtils;
using Tests.Adb;
using Tests.MobileUtil2;
using Tools;
using Xunit;

namespace Tests.SilentUtils
{
    /// <summary>
    /// Silent tasks from the page's json: one downloaded from the web server stand-in and installed
    /// on the adb stand-in's phone, one downloaded and copied to the phone's SD card; the encrypted
    /// install history skips the installed app when the phone is plugged in again.
    /// </summary>
    [Collection("AdbServer")]
    public class SilentManagerTests
    {
        [Fact]
        public void SilentAppIsInstalledOnceAndADownloadOnlyAppIsCopiedToTheSdCard()
        {
            string root = Path.Combine(Path.GetTempPath(), "t020_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "data", "files", "silent"));
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            WebServer.Server server = WebServer.Server.Start(port, Path.Combine(root, "data"));
            // A first start creates the install history SHistory.db and encrypts it with its password.
            string history = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SHistory.db");
            File.Delete(history);
            SilentManager manager = SilentManager.GetInstance();
            Assert.True(SQLiteDBHelper.HasPwd(history, "DB_PASSWORD_PLACEHOLDER"));
            SQLiteDBHelper historyDb = new SQLiteDBHelper(history, "DB_PASSWORD_PLACEHOLDER");
            int queued = 0;
            EventHandler<TaskArgs> onQueued = (sender, e) => queued++;
            InstallerManager.GetInstance().InstallWaiting += onQueued;
            List<UpdatedOrderResultEventArgs> orders = new List<UpdatedOrderResultEventArgs>();
            EventHandler<UpdatedOrderResultEventArgs> onOrder = (sender, e) => { lock (orders) orders.Add(e); };
            manager.SilentOrderResult += onOrder;
            string outbox = Path.Combine(Environment.CurrentDirectory, "OrderOutbox");
            Directory.CreateDirectory(outbox);
            List<string> before = Directory.GetFiles(outbox).ToList();
            try
            {
                using (AdbPhone phone = new AdbPhone())
                {
                    string installed = Path.Combine(root, "data", "files", "silent", "a.apk");
                    string copied = Path.Combine(root, "data", "files", "silent", "b.apk");
                    File.Copy(phone.MakeApk("com.velrinix.silent"), installed);
                    File.WriteAllText(copied, "download only");
                    string json = "{\"dlAppInfo\":["
                        + "{\"taskId\":\"s20a\",\"id\":\"T20A\",\"appid\":\"901\",\"md5\":\"" + MD5Helper.GetMd5OfFile(installed) + "\",\"url\":\"files/silent/a.apk\","
                        + "\"path\":\"/silent/a.apk\",\"appIdmark\":\"com.velrinix.silent\",\"phoneType\":\"android\",\"isInstall\":\"1\",\"isSubmitOrder\":\"1\"},"
                        + "{\"taskId\":\"s20b\",\"id\":\"T20B\",\"md5\":\"" + MD5Helper.GetMd5OfFile(copied) + "\",\"url\":\"files/silent/b.apk\","
                        + "\"path\":\"/silent/b.apk\",\"phoneType\":\"android\",\"isOnlyDownload\":\"1\"}]}";
                    // As the client does: the silent manager started, the phone plugged in, the page's json.
                    manager.Init(ClientTypeMode.SEARCH);
                    manager.Start(phone.Mobile);
                    NewSilentAppJsonConverter.Init(server.BaseUrl, Path.Combine(root, "app"));
                    string error = null;
                    List<SilentTask> tasks = NewSilentAppJsonConverter.Parse(json, ref error);
                    Assert.Null(error);

                    manager.AddSilentTask(tasks);

                    string sdCopy = Path.Combine(phone.Phone.Dir, "fs", "sdcard", "MyApk", tasks[1].MD5 + ".apk");
                    Assert.True(TestPhone.WaitFor(() => { lock (orders) return orders.Count == 1 && File.Exists(sdCopy); }));
                    Assert.Contains("com.velrinix.silent ", File.ReadAllText(Path.Combine(phone.Phone.Dir, "packages.txt")));
                    Assert.Equal("download only", File.ReadAllText(sdCopy));
                    Assert.Equal("901", orders[0].Order.SUCCEE_APPS);
                    Assert.True(orders[0].Order.OrderExtend.IsSilentOrder);

                    // The install is recorded in the history; plugged in again, Start finds the
                    // phone's app there and does not queue it for install again.
                    Assert.True(TestPhone.WaitFor(() => CountInstalled(historyDb) == 1));
                    manager.Stop();
                    manager.Start(phone.Mobile);
                    Assert.Equal(1, queued);
                }
            }
            finally
            {
                manager.Stop();
                manager.SilentOrderResult -= onOrder;
                InstallerManager.GetInstance().InstallWaiting -= onQueued;
                Directory.GetFiles(outbox).Where(f => !before.Contains(f)).ToList().ForEach(File.Delete);
                server.Stop();
                Directory.Delete(root, true);
            }
        }

        private static long CountInstalled(SQLiteDBHelper historyDb)
        {
            using (SQLiteDataReader reader = historyDb.ExecuteReader("select count(*) from InstalledHistory"))
            {
                reader.Read();
                return reader.GetInt64(0);
            }
        }
    }
}
