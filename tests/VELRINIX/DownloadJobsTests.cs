using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Threading.Tasks;
using AssistantDataProvider;
using Newtonsoft.Json;
using Tests.Adb;
using Xunit;

namespace Tests.VELRINIX
{
    /// <summary>
    /// The main program's page jobs for downloads, installs, firmware, themes and web files, one
    /// program for the class: the packages come from the web server stand-in's files/, the apps go
    /// to the adb stand-in's phone. Callbacks with hidden names are waited for by their numbers,
    /// e.g. 4560 (installed, task id under 4244) and 5782 (download failed, task id under 5626).
    /// </summary>
    public class DownloadJobsTests : IClassFixture<DownloadJobsTests.Started>
    {
        public sealed class Started : IDisposable
        {
            internal readonly MainProgram Program = new MainProgram();

            public void Dispose()
            {
                Program.Dispose();
            }
        }

        private readonly MainProgram mProgram;

        public DownloadJobsTests(Started started)
        {
            mProgram = started.Program;
            Call("SetXFolder", Files);
        }

        private string Files
        {
            get { return mProgram.Server.BaseUrl + "files/"; }
        }

        [Fact]
        public void DownloadedAppsAreInstalledOnThePhoneAndListed()
        {
            // The third app's md5 is wrong: the downloader checks it and the task fails.
            Call("DownloadApps", Apps(App("a11", "801", "shopa"), App("a12", "802", "shopb"), App("a13", "803", "shopb", "00000000000000000000000000000000")));

            mProgram.WaitForScript("\\\"4244\\\":\\\"a11\\\"");
            mProgram.WaitForScript("\\\"4244\\\":\\\"a12\\\"");
            mProgram.WaitForScript("\\\"5626\\\":\\\"a13\\\"");
            string packages = File.ReadAllText(Path.Combine(mProgram.Phone.Dir, "packages.txt"));
            Assert.Contains("com.velrinix.shopa /data/app/com.velrinix.shopa-1/base.apk user 1.0", packages);
            Assert.Contains("com.velrinix.shopb /data/app/com.velrinix.shopb-1/base.apk user 2.1", packages);
            // A resource: downloaded to the firmware folder.
            Call("DownloadResource", JsonConvert.SerializeObject(new[] { new { dataId = "d15", taskId = "d15", phoneType = "android", resourceType = "music",
                name = "Notice", url = Files + "web/notice.txt", filename = "notice.mp3", md5 = Md5("web/notice.txt") } }));
            mProgram.WaitForScript("\\\"6604\\\":\\\"d15\\\"");
            Assert.True(File.Exists(Path.Combine(mProgram.BinDir, "data", "Firmware", "notice.mp3")));
            Call("GetDownloadedList", "onDownloaded");
            string downloaded = mProgram.WaitForScript("onDownloaded");
            Assert.Contains("\\\"task_id\\\":\\\"a11\\\"", downloaded);
            Assert.DoesNotContain("\\\"task_id\\\":\\\"a13\\\"", downloaded);
            Call("GetCompleteList", "onComplete");
            Assert.Contains("\\\"taskId\\\":\\\"a12\\\"", mProgram.WaitForScript("onComplete"));
            Call("GetTaskIdArray", "onIds");
            string ids = mProgram.WaitForScript("onIds");
            Assert.Contains("\\\"a11\\\"", ids.Substring(ids.IndexOf("downloadedTask")));
        }

        [Fact]
        public void TasksArePausedResumedAndDeleted()
        {
            // A server that takes the connection and never answers keeps the download running.
            TcpListener hanging = new TcpListener(IPAddress.Loopback, 0);
            hanging.Start();
            List<TcpClient> held = new List<TcpClient>();
            Task.Run(() => { while (true) { held.Add(hanging.AcceptTcpClient()); } });
            try
            {
                Call("SetXFolder", "http://127.0.0.1:" + ((IPEndPoint)hanging.LocalEndpoint).Port + "/files/");
                Call("DownloadApps", Apps(App("b21", "821", "shopa", "11111111111111111111111111111111")));
                Assert.True(TestPhone.WaitFor(() => { Call("GetAllDownloadList"); return Sent("\\\"task_id\\\":\\\"b21\\\"", "\\\"task_status\\\":\\\"downloading\\\""); }));

                Call("PauseTasks", "[\"b21\"]");
                mProgram.WaitForScript("\\\"4852\\\":\\\"b21\\\"");
                Call("GetAllDownloadList");
                Assert.True(Sent("\\\"task_id\\\":\\\"b21\\\"", "\\\"task_status\\\":\\\"paused\\\""));
                Call("ResumeTasks", "[\"b21\"]");
                Assert.True(TestPhone.WaitFor(() => mProgram.Lines().Count(l => l.Contains("activateTask") && l.Contains("\\\"ActionMethod\\\":\\\"b21\\\"")) == 2));
                Call("DeleteTasks", "[\"b21\"]", true);
                Call("GetTaskIdArray", "onIdsAfterDelete");
                Assert.DoesNotContain("b21", mProgram.WaitForScript("onIdsAfterDelete"));
            }
            finally
            {
                hanging.Stop();
                held.ToList().ForEach(c => c.Close());
            }
        }

        [Fact]
        public void WithoutAutoInstallADownloadWaitsForRestartAndRequestResultsAreListed()
        {
            Call("SetAutoInstall", false);
            Call("DownloadApps", Apps(App("c31", "831", "shopa")));
            mProgram.WaitForScript("\\\"6604\\\":\\\"c31\\\"");
            Call("RestartTasks", "[\"c31\"]");
            mProgram.WaitForScript("\\\"4244\\\":\\\"c31\\\"");
            Call("DeleteDownloadedTasks", "[\"c31\"]", true);
            Call("GetDownloadedList", "onAfterDelete");
            Assert.DoesNotContain("\\\"task_id\\\":\\\"c31\\\"", mProgram.WaitForScript("onAfterDelete"));
            Call("SetAutoInstall", true);

            // A request result is listed with its own fields; its icon is downloaded from downloadUrl.
            string icon = Files + "web/notice.txt";
            Call("SetAppRequestResult", JsonConvert.SerializeObject(new[] { new { templateId = "T41", phoneType = "req41", iconUrl = "", downloadUrl = icon,
                resType = "app", version = "4.1", appName = "Request", extraMessage = "from the server", size = "181" } }));
            mProgram.WaitForScript("\\\"6604\\\":\\\"req41.ico\\\"");
            Call("GetAllDownloadList");
            Assert.True(TestPhone.WaitFor(() => Sent("allDownloadListCallback", "\\\"resource_id\\\":\\\"T41\\\",\\\"file_type\\\":\\\"req41\\\",\\\"img_address\\\":\\\"" + icon
                + "\\\",\\\"resource_type\\\":\\\"app\\\",\\\"title\\\":\\\"Request\\\",\\\"version_name\\\":\\\"4.1\\\",\\\"size\\\":\\\"181\\\"")));
        }

        [Fact]
        public void DroppedAppPackagesBecomeDownloadedTasksAndOneIsInstalled()
        {
            string folder = Path.Combine(mProgram.Root, "dropped");
            Directory.CreateDirectory(folder);
            string notes = Path.Combine(folder, "notes.txt");
            File.WriteAllText(notes, "not an app");
            mProgram.Send("drop: " + MainProgram.Apk(folder, "com.example.dropa") + ";" + MainProgram.Apk(folder, "com.example.dropb") + ";" + notes);

            int round = 0;
            string callback = null;
            string script = null;
            Assert.True(TestPhone.WaitFor(() =>
            {
                callback = "onDropped" + ++round;
                Call("GetDownloadedList", callback);
                script = mProgram.WaitForScript(callback + "(");
                return script.Contains("com.example.dropa") && script.Contains("com.example.dropb");
            }));
            string argument = script.Substring(script.IndexOf(callback + "(") + callback.Length + 1).TrimEnd(';', ')');
            List<Dictionary<string, string>> listed = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(JsonConvert.DeserializeObject<string>(argument));
            Assert.DoesNotContain(listed, t => t["local_file_path"].EndsWith(".txt"));
            string id = listed.First(t => t["title"] == "com.example.dropa")["task_id"];
            Call("RestartTasks", JsonConvert.SerializeObject(new[] { id }));
            string packages = Path.Combine(mProgram.Phone.Dir, "packages.txt");
            Assert.True(TestPhone.WaitFor(() => File.ReadAllText(packages).Contains("com.example.dropa")));
            Assert.DoesNotContain("com.example.dropb", File.ReadAllText(packages));
        }

        [Fact]
        public void SilentAppIsInstalledWhenThePhoneIsPluggedIn()
        {
            mProgram.Phone.SetState("none");
            Thread.Sleep(2000);
            string apk = Path.Combine(mProgram.BinDir, "data", "Apps", "silent", Md5("silent/quiet.apk") + ".apk");
            Call("SilentDownloadApps", "{\"dlAppInfo\":[{\"taskId\":\"s61\",\"id\":\"T61\",\"appid\":\"861\",\"md5\":\"" + Md5("silent/quiet.apk")
                + "\",\"url\":\"silent/quiet.apk\",\"path\":\"/silent/quiet.apk\",\"appIdmark\":\"com.velrinix.quiet\",\"phoneType\":\"android\",\"isInstall\":\"1\",\"isSubmitOrder\":\"1\"}]}");
            Assert.True(TestPhone.WaitFor(() => File.Exists(apk)));
            string packages = Path.Combine(mProgram.Phone.Dir, "packages.txt");
            Assert.DoesNotContain("com.velrinix.quiet", File.ReadAllText(packages));

            mProgram.Phone.SetState("device");
            Assert.True(TestPhone.WaitFor(() => File.ReadAllText(packages).Contains("com.velrinix.quiet /data/app/com.velrinix.quiet-1/base.apk user 3.0")));
        }

        [Fact]
        public void FirmwareIsDownloadedListedChosenAndDeleted()
        {
            Call("DownloadRoms", Roms("r71", Files + "roms/nexus5_6.0.1.zip", Md5("roms/nexus5_6.0.1.zip")), "onRoms");
            Assert.Contains("{\\\"result\\\":true", mProgram.WaitForScript("onRoms"));
            mProgram.WaitForScript("onDownloadProgress(\"{\\\"result\\\":true,\\\"data\\\":[{\\\"ID\\\":\\\"r71\\\",\\\"Percent\\\":\\\"100%\\\",\\\"Speed\\\":\\\"0KB\\\",\\\"Status\\\":\\\"success\\\"");
            Call("GetLocalRoms", "onLocal");
            Assert.Contains("\\\"Path\\\":\\\"{icloudloader}/Firmware/nexus5_6.0.1.zip\\\"", mProgram.WaitForScript("onLocal"));

            // A download that never ends is paused, then cancelled.
            TcpListener hanging = new TcpListener(IPAddress.Loopback, 0);
            hanging.Start();
            Call("DownloadRoms", Roms("r72", "http://127.0.0.1:" + ((IPEndPoint)hanging.LocalEndpoint).Port + "/files/rom.zip", ""), "onRom72");
            Call("StopDownloadRoms", "[\"r72\"]", "onStop");
            mProgram.WaitForScript("{\\\"ID\\\":\\\"r72\\\",\\\"Percent\\\":\\\"0%\\\",\\\"Speed\\\":\\\"0KB\\\",\\\"Status\\\":\\\"pause\\\"");
            Call("CancelDownloadRoms", "[\"r72\"]", "onCancel");
            mProgram.WaitForScript("onCancel");
            hanging.Stop();

            // The key file is chosen in the file dialog (typed with xdotool).
            string keyFile = Path.Combine(mProgram.BinDir, "data", "Firmware", "hammerhead.otp");
            File.WriteAllText(keyFile, "key");
            Task<string> choose = Task.Run(() => mProgram.Call("[\"ChooseRomPath\",\"onPath\"]"));
            Assert.True(TestPhone.WaitFor(() => MainProgram.Tool("xdotool", "search --name ^Open$").Length > 0));
            MainProgram.Tool("xdotool", "windowfocus --sync " + MainProgram.Tool("xdotool", "search --name ^Open$").Split('\n')[0]);
            MainProgram.Tool("xdotool", "type --delay 50 hammerhead.otp");
            MainProgram.Tool("xdotool", "key Return");
            Assert.Contains("{\\\"path\\\":\\\"" + keyFile + "\\\",\\\"result\\\":\\\"\\\"}", mProgram.WaitForScript("onPath"));
            Assert.Equal("undefined", choose.Result);
            // KeyFlash and OpenRomFolder stop where the Windows shell opens the key file with its
            // flashing program and the folder in Explorer.
            Assert.StartsWith("error: Win32Exception", Call("KeyFlash", keyFile, "onFlash"));
            Assert.StartsWith("error: Win32Exception", Call("OpenRomFolder"));

            Call("DeleteRoms", "[\"r71\"]", "onDeleted");
            Assert.Contains("{\\\"result\\\":true", mProgram.WaitForScript("onDeleted"));
            Assert.False(File.Exists(Path.Combine(mProgram.BinDir, "data", "Firmware", "nexus5_6.0.1.zip")));
        }

        [Fact]
        public void ThemePackageIsInstalledAndItsIconReachesWindowAndTray()
        {
            string iconBefore = MainProgram.Tool("xprop", "-name VELRINIX _NET_WM_ICON");
            Call("DownloadThemePackage", JsonConvert.SerializeObject(new { downloadUrl = Files + "themes/blue.zip", fileName = "blue.zip",
                salt = Md5("themes/blue.zip"), themePackageName = "blue" }));
            mProgram.WaitForScript("themePackageName");
            string theme = Path.Combine(mProgram.BinDir, "UI", "themes", "blue");
            Assert.Equal(theme, Call("GetThemeOf", "blue", "VELRINIX"));
            Call("SetTheme", "VELRINIX", "blue", "android", "onTheme");
            Assert.Contains("{\\\"result\\\":true", mProgram.WaitForScript("onTheme"));
            Assert.Equal("blue", Call("GetCurrentTheme"));
            Assert.True(TestPhone.WaitFor(() => MainProgram.Tool("xprop", "-name VELRINIX _NET_WM_ICON") != iconBefore));
            Assert.Contains("Icon (48 x 48)", MainProgram.Tool("xprop", "-name VELRINIX _NET_WM_ICON"));
            // Both handlers ran: the window's icon and the tray icon.
            Assert.True(TestPhone.WaitFor(() => Log().Split('\n').Count(l => l.Contains("主窗口已经更改")) == 2));

            string ui = Path.Combine(mProgram.Root, "ui", "2.0");
            Call("DownloadUiPackage", JsonConvert.SerializeObject(new { clientName = "VELRINIX", url = ui, uiVersion = "ui/ui_2.0.zip" }));
            mProgram.WaitForScript("\\\"clientName\\\":\\\"VELRINIX\\\",\\\"uiVersion\\\":\\\"2.0\\\",\\\"downloadProgress\\\":\\\"100\\\"");
            Assert.True(File.Exists(Path.Combine(ui, "index.html")));
        }

        [Fact]
        public void WebFilesAreDownloadedCheckedAndCancelled()
        {
            string folder = Path.Combine(mProgram.Root, "web");
            string md5 = Md5("web/notice.txt");
            Call("DownloadWebFile", JsonConvert.SerializeObject(new { fileuniqueId = md5, savadir = "web/notice.txt", url = folder, time = "notice_1.txt" }), "onWeb");
            mProgram.WaitForScript("\\\"savaStatus\\\":6");
            Assert.Equal("Shop notice: new apps this week.\n", File.ReadAllText(Path.Combine(folder, "notice_1.txt")));
            Call("FileIsExist", JsonConvert.SerializeObject(new { savapath = Path.Combine(folder, "notice_1.txt"), url = Files + "web/notice.txt", fileuniqueId = md5 }), "onExist");
            Assert.Contains("{\\\"result\\\":true", mProgram.WaitForScript("onExist"));

            Call("DownloadMobileFile", JsonConvert.SerializeObject(new { rev = "N", url = Files + "web/notice.txt", username = "shop01", file_name = "order.json" }));
            Assert.True(TestPhone.WaitFor(() => File.Exists(Path.Combine(mProgram.BinDir, "shop01", "config", "order.json"))));
            Call("DownloadMobileFile", JsonConvert.SerializeObject(new { rev = "2", url = Files + "web/notice.txt", username = "shop02", file_name = "order.json" }));
            mProgram.WaitForScript("\\\"savaStatus\\\":4");
            Call("CancelDownloadMobileFile");
            mProgram.WaitForScript("\\\"savaStatus\\\":8");
        }

        private string Call(string method, params object[] args)
        {
            return mProgram.Call(Page(method, args));
        }

        internal static string Page(string method, params object[] args)
        {
            return JsonConvert.SerializeObject(new object[] { method }.Concat(args));
        }

        /// <summary>
        /// Whether a script sent to the page holds both texts.
        /// </summary>
        private bool Sent(string text, string other)
        {
            return mProgram.Lines().Any(l => l.StartsWith("js: ") && l.Contains(text) && l.Contains(other));
        }

        private string Md5(string file)
        {
            return Tools.MD5Helper.GetMd5OfFile(Path.Combine(mProgram.Root, "server", "files", file));
        }

        private string Log()
        {
            using (StreamReader reader = new StreamReader(new FileStream(Path.Combine(mProgram.BinDir, "Log", "VELRINIX.log"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// The page's "download apps" json: an app of the server's files/apps/.
        /// </summary>
        internal static string App(string taskId, string appId, string name, string md5 = null)
        {
            return JsonConvert.SerializeObject(new { id = "T" + taskId, appid = appId, taskId = taskId, match = "1", md5 = md5 ?? Tools.MD5Helper.GetMd5OfFile(ServerFile("apps/" + name + ".apk")),
                appIdmark = "com.velrinix." + name, appname = name, size = "181", url = "apps/" + name + ".apk", path = "/apps/" + name + ".apk" });
        }

        internal static string Apps(params string[] apps)
        {
            return "{\"dlPackageInfo\":{\"id\":\"pk\",\"exInfo\":\"shop\"},\"dlAppInfo\":[" + string.Join(",", apps) + "]}";
        }

        internal static string ServerFile(string file)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "files", file);
        }

        private static string Roms(string id, string url, string md5)
        {
            return JsonConvert.SerializeObject(new[] { new { productName = "Nexus 5", boardId = "hammerhead", filename = Path.GetFileName(url), size = "326",
                version = "6.0.1", path = url, id = id, md5 = md5, filetype = "zip", description = "" } });
        }
    }

    public class DownloadHistoryTests
    {
        [Fact]
        public void OrderIsKeptAtUnplugAndTaskHistoryAtTheNextStart()
        {
            using (MainProgram program = new MainProgram())
            {
                program.Call(DownloadJobsTests.Page("SetXFolder", program.Server.BaseUrl + "files/"));
                program.Call(DownloadJobsTests.Page("DownloadApps", DownloadJobsTests.Apps(DownloadJobsTests.App("h51", "851", "shopb"))));
                program.WaitForScript("\\\"4244\\\":\\\"h51\\\"");

                // Unplugging ends the session: its order goes to the outbox.
                program.Phone.SetState("none");
                string outbox = Path.Combine(program.BinDir, "OrderOutbox");
                // The file is read once the program has written all of it.
                LocalOrder order = null;
                Assert.True(TestPhone.WaitFor(() => Directory.Exists(outbox) && Directory.GetFiles(outbox).Length == 1 && (order = ReadOrder(Directory.GetFiles(outbox)[0])) != null));
                Assert.Equal("851", order.SUCCEE_APPS);
                Assert.True(program.Close());

                // The program started again in the same folder lists the downloaded task.
                program.Restart();
                program.Call(DownloadJobsTests.Page("GetDownloadedList", "onHistory"));
                Assert.Contains("\\\"task_id\\\":\\\"h51\\\"", program.WaitForScript("onHistory"));
            }
        }

        private static LocalOrder ReadOrder(string file)
        {
            try
            {
                using (FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    return (LocalOrder)new BinaryFormatter().Deserialize(stream);
                }
            }
            catch (SerializationException)
            {
                return null;
            }
            catch (EndOfStreamException)
            {
                return null;
            }
        }
    }
}
