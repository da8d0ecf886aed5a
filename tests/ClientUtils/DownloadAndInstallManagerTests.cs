using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using AssistantDataProvider;
using ClientUtils;
using Tests.Adb;
using Tests.MobileUtil2;
using Tools;
using WebDataType;
using Xunit;

namespace Tests.ClientUtils
{
    /// <summary>
    /// The download-and-install session: an app from the web server stand-in installed on the adb
    /// stand-in's phone, and the order of the session in the outbox.
    /// </summary>
    [Collection("AdbServer")]
    public class DownloadAndInstallManagerTests
    {
        private const string PACKAGE = "com.velrinix.demo";

        [Fact]
        public void AppIsDownloadedInstalledOnThePhoneAndOrdered()
        {
            string root = Path.Combine(Path.GetTempPath(), "t003_" + Guid.NewGuid().ToString("N"));
            string apk = Path.Combine(root, "data", "files", "apps", "demo.apk");
            Directory.CreateDirectory(Path.GetDirectoryName(apk));
            using (ZipArchive zip = new ZipArchive(File.Create(apk), ZipArchiveMode.Create))
            using (StreamWriter writer = new StreamWriter(zip.CreateEntry("AndroidManifest.txt").Open()))
            {
                writer.Write("package=" + PACKAGE + "\nversionName=1.0\n");
            }
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            WebServer.Server server = WebServer.Server.Start(port, Path.Combine(root, "data"));
            DownloadAndInstallManager manager = DownloadAndInstallManager.GetInstance();
            List<string> statuses = new List<string>();
            DownloadAndInstallManager.StatusChangedEventHandler onStatus = (sender, tasks, count) =>
            {
                lock (statuses)
                {
                    tasks.ForEach(t => statuses.Add(t.TemplateId + " " + t.TaskStatus));
                }
            };
            manager.StatusChanged += onStatus;
            try
            {
                using (AdbPhone phone = new AdbPhone())
                {
                    // The legacy adb connector hands over no phone model; the wizard's connector
                    // would have looked it up in the local phone data.
                    phone.Mobile.PhoneInfo = new PhoneInfo { mobileInfo = new MobilePhone { MODEL_ID = "303" } };
                    ServerAppInfo app = new ServerAppInfo
                    {
                        AppId = "T7", AppIdForOrder = "701", AppName = "Demo", PackageName = PACKAGE, Version = "1.0", IsMatch = true,
                        MD5 = MD5Helper.GetMd5OfFile(apk), Size = new FileInfo(apk).Length.ToString(),
                        URL = server.BaseUrl + "files/apps/demo.apk", RelativePath = "/apps/demo.apk",
                    };
                    manager.SavePath = Path.Combine(root, "app");
                    manager.Init(ClientTypeMode.SEARCH);
                    manager.SetMobile(phone.Mobile);
                    manager.Start();

                    manager.AddTask(new Dictionary<ServerAppInfo, string> { { app, "{}" } });

                    Assert.True(TestPhone.WaitFor(() => { lock (statuses) return statuses.Contains("T7 InstallSucceeded"); }));
                    Assert.Contains(PACKAGE + " ", File.ReadAllText(Path.Combine(phone.Phone.Dir, "packages.txt")));
                    Assert.True(File.Exists(Path.Combine(root, "app", "apps", app.MD5 + ".apk")));
                    Assert.True(statuses.IndexOf("T7 Downloading") < statuses.IndexOf("T7 WaitingInstall"));

                    string outboxDir = Path.Combine(Environment.CurrentDirectory, "OrderOutbox");
                    Directory.CreateDirectory(outboxDir);
                    List<string> before = new List<string>(Directory.GetFiles(outboxDir));
                    manager.Stop();

                    string orderFile = Assert.Single(Directory.GetFiles(outboxDir), f => !before.Contains(f));
                    LocalOrder order;
                    using (FileStream stream = File.OpenRead(orderFile))
                    {
                        order = (LocalOrder)new BinaryFormatter().Deserialize(stream);
                    }
                    File.Delete(orderFile);
                    Assert.Equal("701", order.DOWNLOAD_APPS);
                    Assert.Equal("701", order.SUCCEE_APPS);
                    Assert.Null(order.FAIL_APPS);
                    Assert.Equal(OrderInfo.APP_SERVICE_ID.ToString(), order.SERVICE_ID);
                    Assert.Equal("303", order.MODEL_ID);
                    Assert.Equal("861234567890123", order.IMEI);
                    Assert.Equal("0", order.CLIENT_TYPE);
                    Assert.False(order.OrderExtend.IsSilentOrder);
                }
            }
            finally
            {
                manager.Stop();
                manager.StatusChanged -= onStatus;
                server.Stop();
                Directory.Delete(root, true);
            }
        }
    }
}
