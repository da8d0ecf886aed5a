using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using AssistantDataProvider;
using SolidTaskUtils;
using Tests.Adb;
using Tests.MobileUtil2;
using Tools;
using Xunit;

namespace Tests.SolidTaskUtils
{
    /// <summary>
    /// The download and install queue: apps from the web server stand-in installed on the adb
    /// stand-in's phone, and the task history database read at the next start.
    /// </summary>
    [Collection("AdbServer")]
    public class TaskManagerTests : IDisposable
    {
        private readonly string mRoot = Path.Combine(Path.GetTempPath(), "t021_" + Guid.NewGuid().ToString("N"));

        private readonly WebServer.Server mServer;

        private readonly TaskManager mManager = TaskManager.CreateTaskManager();

        /// <summary>
        /// "event id" lines in the order the task manager raised them.
        /// </summary>
        private readonly List<string> mEvents = new List<string>();

        public TaskManagerTests()
        {
            Directory.CreateDirectory(Path.Combine(mRoot, "data", "files"));
            mServer = WebServer.Server.Start(FreePort(), Path.Combine(mRoot, "data"));
            mManager.DownloadWaiting += OnDownloadWaiting;
            mManager.DownloadSucceeded += OnDownloadSucceeded;
            mManager.DownloadPaused += OnDownloadPaused;
            mManager.InstallWaiting += OnInstallWaiting;
            mManager.Installing += OnInstalling;
            mManager.InstallSucceeded += OnInstallSucceeded;
            mManager.InstallFailed += OnInstallFailed;
            mManager.Init(ClientTypeMode.SEARCH, Path.Combine(mRoot, "tasks.db"));
        }

        public void Dispose()
        {
            mManager.DownloadWaiting -= OnDownloadWaiting;
            mManager.DownloadSucceeded -= OnDownloadSucceeded;
            mManager.DownloadPaused -= OnDownloadPaused;
            mManager.InstallWaiting -= OnInstallWaiting;
            mManager.Installing -= OnInstalling;
            mManager.InstallSucceeded -= OnInstallSucceeded;
            mManager.InstallFailed -= OnInstallFailed;
            mManager.InstallMode = TaskManager.InstallModeEnum.FullyAutomatic;
            mServer.Stop();
        }

        [Fact]
        public void DownloadedAppsAreInstalledOnThePhoneAndOrdered()
        {
            using (AdbPhone phone = new AdbPhone())
            {
                // The phone holds the app signed by another certificate: it is removed and installed again.
                File.AppendAllText(Path.Combine(phone.Phone.Dir, "packages.txt"), "com.velrinix.t21 /data/app/com.velrinix.t21-1/base.apk user 1.0 other\n");
                NewTask app = Serve("t21app", "801", File.ReadAllBytes(phone.MakeApk("com.velrinix.t21")));
                NewTask broken = Serve("t21bad", "802", new byte[] { 1, 2, 3 });
                // As the client does on plugging in: the phone, the installer, the installed apps.
                mManager.SetMobile(phone.Mobile);
                mManager.StartInstaller();
                mManager.SetInstalledString(phone.Mobile.GetInstalledAppPackage());

                mManager.AddTask(new List<NewTask> { app, broken });

                Assert.True(TestPhone.WaitFor(() => Has("InstallSucceeded t21app") && Has("InstallFailed t21bad")));
                Assert.Equal(new[] { "DownloadWaiting", "DownloadSucceeded", "InstallWaiting", "Installing", "InstallSucceeded" },
                    Events("t21app").Distinct());
                Assert.Contains("com.velrinix.t21 /data/app/com.velrinix.t21-1/base.apk user 2.0\n", File.ReadAllText(Path.Combine(phone.Phone.Dir, "packages.txt")));
                Assert.Equal(NewTask.InstallTaskStatus.INSTALL_FAILED, broken.InstallStatus);
                Assert.Contains("NOT_APK", broken.ErrorInfo);
                Assert.Contains(app, mManager.GetDownloadedTaskList());
                Assert.DoesNotContain(app, mManager.GetAllDownloadTaskList());

                // Unplugging ends the session: its order goes to the outbox.
                string outbox = Path.Combine(Environment.CurrentDirectory, "OrderOutbox");
                Directory.CreateDirectory(outbox);
                List<string> before = Directory.GetFiles(outbox).ToList();
                mManager.StopInstaller();
                mManager.SetMobile(null);
                string orderFile = Assert.Single(Directory.GetFiles(outbox), f => !before.Contains(f));
                LocalOrder order;
                using (FileStream stream = File.OpenRead(orderFile))
                {
                    order = (LocalOrder)new BinaryFormatter().Deserialize(stream);
                }
                File.Delete(orderFile);
                Assert.Equal(new[] { "801", "802" }, order.DOWNLOAD_APPS.Split(':').OrderBy(id => id));
                Assert.Equal("801", order.SUCCEE_APPS);
                Assert.Equal("802", order.FAIL_APPS);
                Assert.Equal(":801:", order.REPEAT_APPS);
            }
        }

        [Fact]
        public void PausedAndDownloadedTasksComeBackAtTheNextStart()
        {
            // A server that takes the connection and never answers keeps its downloads running.
            TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            List<TcpClient> held = new List<TcpClient>();
            silent.BeginAcceptTcpClient(Hold, Tuple.Create(silent, held));
            string hangingUrl = "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/files/";
            mManager.InstallMode = TaskManager.InstallModeEnum.NotAutomatic;
            NewTask downloaded = Serve("t21done", null, new byte[] { 5 });
            NewTask gone = Serve("t21gone", null, new byte[] { 6 });
            NewTask paused = new NewTask("t21paused", "", hangingUrl + "p.apk", Path.Combine(mRoot, "app", "p.apk"), false, NewTask.DownloadTaskType.Normal);
            NewTask deleted = new NewTask("t21deleted", "", hangingUrl + "d.apk", Path.Combine(mRoot, "app", "d.apk"), false, NewTask.DownloadTaskType.Normal);
            try
            {
                mManager.AddTask(new List<NewTask> { downloaded, gone, paused, deleted });
                Assert.True(TestPhone.WaitFor(() => Has("DownloadSucceeded t21done") && Has("DownloadSucceeded t21gone")
                    && paused.IsTargetDownloadStatus(NewTask.DownloadTaskStatus.DOWNLOADING) && deleted.IsTargetDownloadStatus(NewTask.DownloadTaskStatus.DOWNLOADING)));

                Assert.True(mManager.PauseTask("t21paused"));
                Assert.True(TestPhone.WaitFor(() => Has("DownloadPaused t21paused")));
                // The page's delete: out of the download queue and out of the unfinished list.
                mManager.RemoveTaskByDownloadManager("t21deleted", true);
                mManager.RemoveUnfinisedTask("t21deleted", true);
                File.Delete(gone.FilePath);

                // Paused comes back paused; a downloaded task comes back only while its file is there.
                string[] expected = { "unfinished t21paused DOWNLOAD_PAUSE", "downloaded t21done" };
                string[] loaded = null;
                Assert.True(TestPhone.WaitFor(() => (loaded = NextStart.Load(Path.Combine(mRoot, "tasks.db"))).SequenceEqual(expected)), string.Join(", ", loaded));

                mManager.ResumeTask("t21paused");
                Assert.Equal(2, Events("t21paused").Count(e => e == "DownloadWaiting"));
            }
            finally
            {
                mManager.RemoveTaskByDownloadManager("t21paused", true);
                mManager.RemoveUnfinisedTask("t21paused", true);
                silent.Stop();
                held.ForEach(c => c.Close());
            }
        }

        /// <summary>
        /// The program started again: a fresh application domain, so fresh singletons, reading the
        /// same task database.
        /// </summary>
        public class NextStart : MarshalByRefObject
        {
            public static string[] Load(string dbPath)
            {
                AppDomain domain = AppDomain.CreateDomain("next start", null, AppDomain.CurrentDomain.SetupInformation);
                try
                {
                    NextStart next = (NextStart)domain.CreateInstanceAndUnwrap(typeof(NextStart).Assembly.FullName, typeof(NextStart).FullName);
                    return next.LoadHere(dbPath);
                }
                finally
                {
                    AppDomain.Unload(domain);
                }
            }

            public string[] LoadHere(string dbPath)
            {
                TaskManager manager = TaskManager.CreateTaskManager();
                manager.Init(ClientTypeMode.SEARCH, dbPath);
                manager.LoadHistoryTask();
                string[] lines = manager.GetAllDownloadTaskList().Select(t => "unfinished " + t.ID + " " + t.DownloadStatus)
                    .Concat(manager.GetDownloadedTaskList().Select(t => "downloaded " + t.ID)).ToArray();
                manager.Destroy();
                return lines;
            }
        }

        private static void Hold(IAsyncResult result)
        {
            Tuple<TcpListener, List<TcpClient>> state = (Tuple<TcpListener, List<TcpClient>>)result.AsyncState;
            try
            {
                state.Item2.Add(state.Item1.EndAcceptTcpClient(result));
                state.Item1.BeginAcceptTcpClient(Hold, state);
            }
            catch (ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// A file served at /files/id.apk and a Normal task downloading it, as the page's app tasks.
        /// </summary>
        private NewTask Serve(string id, string appIdForOrder, byte[] content)
        {
            string file = Path.Combine(mRoot, "data", "files", id + ".apk");
            File.WriteAllBytes(file, content);
            string md5 = MD5Helper.GetMd5OfFile(file);
            NewTask task = new NewTask(id, md5, mServer.BaseUrl + "files/" + id + ".apk", Path.Combine(mRoot, "app", md5 + ".apk"), false, NewTask.DownloadTaskType.Normal);
            task.Name = id;
            task.PackageName = "com.velrinix.t21";
            task.AppIdForOrder = appIdForOrder;
            return task;
        }

        private void OnDownloadWaiting(object sender, TaskArgs e) { Record("DownloadWaiting", e.Task); }

        private void OnDownloadSucceeded(object sender, TaskArgs e) { Record("DownloadSucceeded", e.Task); }

        private void OnDownloadPaused(object sender, TaskArgs e) { Record("DownloadPaused", e.Task); }

        private void OnInstallWaiting(object sender, TaskArgs e) { Record("InstallWaiting", e.Task); }

        private void OnInstalling(object sender, TaskArgs e) { Record("Installing", e.Task); }

        private void OnInstallSucceeded(object sender, TaskArgs e) { Record("InstallSucceeded", e.Task); }

        private void OnInstallFailed(object sender, TaskArgs e) { Record("InstallFailed", e.Task); }

        private void Record(string name, NewTask task)
        {
            lock (mEvents)
            {
                mEvents.Add(name + " " + task.ID);
            }
        }

        private bool Has(string line)
        {
            lock (mEvents)
            {
                return mEvents.Contains(line);
            }
        }

        private List<string> Events(string id)
        {
            lock (mEvents)
            {
                return mEvents.Where(e => e.EndsWith(" " + id)).Select(e => e.Substring(0, e.Length - id.Length - 1)).ToList();
            }
        }

        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
