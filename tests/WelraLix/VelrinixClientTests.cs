using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Threading;
using MobileUtil2;
using SolidTaskUtils;
using Tests.Adb;
using Tests.AssistantDataProvider;
using Tools;
using USB;
using WelraLix;
using WindowsDevices;
using Xunit;

namespace Tests.WelraLix
{
    /// <summary>
    /// The client's jobs: a phone plugged into the adb and Windows device stand-ins while the client
    /// runs, its apps, installs where the page says, its unplug, the client's end; and the update of
    /// the phone helper app's settings from the web server stand-in. The connected phone is looked
    /// up in the local phone data of the AssistantDataProvider fixture.
    /// </summary>
    [Collection("AssistantDataProvider")]
    public class VelrinixClientTests
    {
        private const string DAEMON_FILE = @".\NewDaemonSetting\AndroidDaemon.pem";

        private const string OLD_SETTINGS = "<AndroidDaemonConfig2><Package>com.velrinix.daemon</Package><VersionCode>1</VersionCode></AndroidDaemonConfig2>";

        private readonly ServerFixture mServer;

        public VelrinixClientTests(ServerFixture server)
        {
            mServer = server;
        }

        [Fact]
        public void PluggedPhoneIsAnnouncedInstalledOnAndTakenAwayUntilTheClientEnds()
        {
            ClientDomain.Run(PluggedPhone, mServer.Server.BaseUrl, mServer.Server.DataDir);
        }

        [Fact]
        public void DaemonSettingsOfAHigherVersionAreDownloadedAndWritten()
        {
            ClientDomain.Run(DaemonSettings, mServer.Server.BaseUrl, mServer.Server.DataDir);
        }

        [Fact]
        public void DaemonSettingsThatAreNotSettingsAreDeletedWithTheConfig()
        {
            ClientDomain.Run(BadDaemonSettings, mServer.Server.BaseUrl, mServer.Server.DataDir);
        }

        private static void PluggedPhone(string serverUrl, string serverDataDir)
        {
            using (TestPhone phone = new TestPhone("none"))
            {
                VelrinixClient client = ClientDomain.MakeClient(phone, Path.Combine(phone.Dir, "tasks.db"));
                MobileArgs added = null;
                MobileArgs removed = null;
                client.OnMobileAdd += (sender, e) => added = e;
                client.OnMobileRemove += (sender, e) => removed = e;
                List<string> installed = new List<string>();
                client.GetTaskManager().InstallSucceeded += (sender, e) => installed.Add(e.Task.ID);
                try
                {
                    PluggedPhones.Dirs = new List<string> { phone.Dir };
                    phone.SetState("device");
                    USBClient.GetInstance().update();

                    Assert.True(TestPhone.WaitFor(() => added != null));
                    Assert.Same(client.CurMobileInfo, added.MobileInfo);
                    Assert.Equal(VelrinixMobileInfo.OsTypes.ANDROIDMOBILE, added.MobileInfo.OsType);
                    Assert.Equal("Velrinix V1", added.MobileInfo.ModelName);
                    Assert.Equal("861234567890123", added.MobileInfo.Imei);

                    string json = null;
                    client.GetPackageNameJson(j => json = j);
                    Assert.True(TestPhone.WaitFor(() => json != null));
                    Assert.Equal("{\"list\":[{\"packageName\":\"com.example.notes\"}]}", json);

                    // The page chose the SD card: an app downloaded now is installed there.
                    client.SetApkInstallLocation(ApkInstallLocationMode.SDCARD);
                    client.GetTaskManager().AddTask(Serve(serverUrl, serverDataDir, "t05sd", "com.velrinix.t05"));
                    Assert.True(TestPhone.WaitFor(() => installed.Contains("t05sd")));
                    Assert.Contains("com.velrinix.t05 /mnt/asec/com.velrinix.t05-1/pkg.apk user 2.0", File.ReadAllText(Path.Combine(phone.Dir, "packages.txt")));

                    phone.SetState("none");
                    USBClient.GetInstance().update();

                    Assert.True(TestPhone.WaitFor(() => removed != null));
                    Assert.Equal(VelrinixMobileInfo.ConnectStatus.WAITINGFORCONNECTION, removed.MobileInfo.Connectstatu);
                    // The client lets go of the phone after telling of it.
                    Assert.True(TestPhone.WaitFor(() => client.RefreshStorageInfo() == null));

                    // Once the client is destroyed, a phone plugged in again is not announced.
                    client.Destroy();
                    added = null;
                    phone.SetState("device");
                    USBClient.GetInstance().update();
                    Thread.Sleep(3000);
                    Assert.Null(added);
                }
                finally
                {
                    AndroidMobileManager.getInstance().SetMoibleSentry(MOBILE_SENTRY.DonothingAndExit);
                    PluggedPhones.Dirs = new List<string>();
                }
            }
        }

        private static void DaemonSettings(string serverUrl, string serverDataDir)
        {
            using (TestPhone phone = new TestPhone("none"))
            {
                VelrinixClient client = ClientDomain.MakeClient(phone, Path.Combine(phone.Dir, "tasks.db"));
                File.WriteAllText("AndroidDaemon.xml", OLD_SETTINGS);
                string file = ServeFile(serverDataDir, "AndroidDaemon5.pem", "<AndroidDaemonConfig2><Package>com.velrinix.daemon</Package><VersionCode>5</VersionCode></AndroidDaemonConfig2>");
                try
                {
                    client.UpdateDaemon("com.velrinix.daemon2", "Main", "Second", "s1", MD5Helper.GetMd5OfFile(file), serverUrl + "files/daemon/AndroidDaemon5.pem", "5");

                    // Watched by its size: reading it while the client writes it would get in the way.
                    ServerFixture.WaitUntil(() => new FileInfo("AndroidDaemon.xml").Length > OLD_SETTINGS.Length);
                    string xml = null;
                    ServerFixture.WaitUntil(() => (xml = TryRead("AndroidDaemon.xml")) != null);
                    Assert.Contains("<Activity>Main5</Activity>", xml);
                    Assert.Contains("<Server>s1</Server>", xml);
                    Assert.Contains("<VersionCode>5</VersionCode>", xml);
                    Assert.True(File.Exists(DAEMON_FILE));
                    // The Android connection broadcasts to the package written there.
                    Assert.Equal("com.velrinix.daemon2", AndroidDaemonConfig.GetBroadcastTarget());
                }
                finally
                {
                    client.Destroy();
                    File.Delete("AndroidDaemon.xml");
                    File.Delete(DAEMON_FILE);
                }
            }
        }

        private static void BadDaemonSettings(string serverUrl, string serverDataDir)
        {
            using (TestPhone phone = new TestPhone("none"))
            {
                VelrinixClient client = ClientDomain.MakeClient(phone, Path.Combine(phone.Dir, "tasks.db"));
                File.WriteAllText("AndroidDaemon.xml", OLD_SETTINGS);
                string file = ServeFile(serverDataDir, "AndroidDaemonBad.pem", "-----BEGIN CERTIFICATE-----");
                try
                {
                    client.UpdateDaemon("com.velrinix.daemon2", "Main", "Second", "s1", MD5Helper.GetMd5OfFile(file), serverUrl + "files/daemon/AndroidDaemonBad.pem", "2");

                    ServerFixture.WaitUntil(() => !File.Exists("AndroidDaemon.xml") && !File.Exists(DAEMON_FILE));
                }
                finally
                {
                    client.Destroy();
                    File.Delete("AndroidDaemon.xml");
                    File.Delete(DAEMON_FILE);
                }
            }
        }

        private static string TryRead(string path)
        {
            try
            {
                return File.ReadAllText(path);
            }
            catch (IOException)
            {
                return null;
            }
        }

        /// <summary>
        /// A file served by the web server stand-in at files/daemon/name: its path.
        /// </summary>
        private static string ServeFile(string serverDataDir, string name, string text)
        {
            string path = Path.Combine(serverDataDir, "files", "daemon", name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// An app of the adb stand-in's kind (a zip holding AndroidManifest.txt) served by the web
        /// server stand-in, as the task the page's download makes.
        /// </summary>
        private static NewTask Serve(string serverUrl, string serverDataDir, string id, string package)
        {
            string path = Path.Combine(serverDataDir, "files", "apps", id + ".apk");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (ZipArchive zip = new ZipArchive(File.Create(path), ZipArchiveMode.Create))
            using (StreamWriter writer = new StreamWriter(zip.CreateEntry("AndroidManifest.txt").Open()))
            {
                writer.Write("package=" + package + "\nversionName=2.0\n");
            }
            return new NewTask(id, MD5Helper.GetMd5OfFile(path), serverUrl + "files/apps/" + id + ".apk",
                Path.Combine(Environment.CurrentDirectory, "app", id + ".apk"), false, NewTask.DownloadTaskType.Normal);
        }
    }
}
