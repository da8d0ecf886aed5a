using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Tests.Adb;
using Xunit;

namespace Tests.VELRINIX
{
    /// <summary>
    /// The main program's page jobs for phones, drivers, the screen picture, the apps on the phone
    /// and the phone backup database, one program for the class: the Android phone of the adb
    /// stand-in is plugged at the start; an iPhone folder of the iPhone stand-in is listed for the
    /// USB stand-in but unplugged. A test that unplugs the Android phone plugs it back before it ends.
    /// </summary>
    public class PhoneJobsTests : IClassFixture<PhoneJobsTests.Started>
    {
        public sealed class Started : IDisposable
        {
            internal readonly string IphoneDir = Path.Combine(Path.GetTempPath(), "t011iphone_" + Guid.NewGuid().ToString("N"));

            internal readonly MainProgram Program;

            public Started()
            {
                TestPhone.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "iphone"), IphoneDir);
                File.AppendAllText(Path.Combine(IphoneDir, "device.txt"), "present=false\n");
                File.WriteAllText(Path.Combine(IphoneDir, "state.txt"), "none");
                Program = new MainProgram("UsbPhoneDirs={PhoneDir};" + IphoneDir, "IphoneDeviceDir=" + IphoneDir, "AppleMobileDeviceSupport=installed", "AndroidDaemonPort=12580");
                Program.WaitForScript("window.WelraLix.8430(");
            }

            public void Dispose()
            {
                Program.Dispose();
                Directory.Delete(IphoneDir, true);
            }
        }

        private readonly MainProgram mProgram;

        private readonly string mIphoneDir;

        public PhoneJobsTests(Started started)
        {
            mProgram = started.Program;
            mIphoneDir = started.IphoneDir;
        }

        [Fact]
        public void PhonesComeAndGoWithTheirDetails()
        {
            string android = mProgram.WaitForScript("window.WelraLix.8430(");
            Assert.Contains("\\\"8090\\\":\\\"Velrinix V1\\\"", android);
            Assert.Contains("\\\"8378\\\":\\\"861234567890123\\\"", android);
            Assert.Contains("\\\"8116\\\":\\\"8.6G\\\",\\\"8144\\\":\\\"11.8G\\\"", android);
            Assert.Contains("\\\"8008\\\":\\\"85", android);
            mProgram.Call("[\"GetMobileStatus\",\"onStatus\"]");
            Assert.Contains("{\\\"status\\\":\\\"online\\\"}", mProgram.WaitForScript("onStatus("));
            mProgram.Call("[\"GetMobileInfo\",\"onInfo\"]");
            Assert.Contains("\\\"cpu\\\":\\\"armeabi-v7a\\\",\\\"deviceId\\\":\\\"VID_18D1&PID_4EE2\\\",\\\"deviceName\\\":\\\"Velrinix V1\\\",\\\"sdk\\\":\\\"22\\\"", mProgram.WaitForScript("onInfo("));
            mProgram.Call("[\"RefreshStorageInfo\",\"onStorage\"]");
            Assert.Contains("\\\"memoryAvailableSize\\\":\\\"9234179686\\\"", mProgram.WaitForScript("onStorage("));
            mProgram.Call("[\"GetPlatformComponentStatus\",\"onModules\"]");
            Assert.Contains("[{\\\"8762\\\":\\\"8774\\\",\\\"8794\\\":\\\"8812\\\"},", mProgram.WaitForScript("onModules("));
            int shown = Count("window.WelraLix.8430(");
            mProgram.Call("[\"CheckMobileConnected\"]");
            Assert.Contains("861234567890123", Next("window.WelraLix.8430(", shown));
            // The root tool stand-in roots nothing.
            Assert.Equal("false", mProgram.Call("[\"IsRoot\"]"));
            // The tunnel to the phone's helper app opened when the phone connected.
            Assert.Contains("{\\\"port\\\":", mProgram.WaitForScript("tcpPortSuccess("));
            mProgram.Call("[\"ResetTcpTunnel\"]");

            int removed = Count("window.WelraLix.8608(");
            mProgram.Phone.SetState("none");
            Next("window.WelraLix.8608(", removed);
            shown = Count("window.WelraLix.8430(");
            SetIphone("true", "plugged");
            string iphone = Next("window.WelraLix.8430(", shown);
            Assert.Contains("\\\"7628\\\":\\\"MUA92ZP/A\\\",\\\"7646\\\":\\\"IPHONE", iphone);
            Assert.Contains("\\\"8378\\\":\\\"355412070123456\\\"", iphone);
            Assert.Contains("\\\"7974\\\":\\\"78", iphone);
            SetIphone("false", "none");
            Next("window.WelraLix.8608(", removed + 1);
            int tunnels = Count("tcpPortSuccess(");
            PlugAndroidBack();
            // A phone plugged again opens its tunnel again.
            Next("tcpPortSuccess(", tunnels);
        }

        [Fact]
        public void DaemonUpdateDownloadsAndChecksTheNewDaemon()
        {
            // The installed daemon's settings, version 1; the server has version 2.
            File.WriteAllText(Path.Combine(mProgram.BinDir, "AndroidDaemon.xml"), "<AndroidDaemonConfig2><Package>com.velrinix.daemon</Package><VersionCode>1</VersionCode></AndroidDaemonConfig2>");
            string daemon = Path.Combine(mProgram.Root, "server", "files", "daemon", "AndroidDaemon.pem");
            Directory.CreateDirectory(Path.GetDirectoryName(daemon));
            File.WriteAllText(daemon, "daemon 2");
            string md5 = string.Concat(MD5.Create().ComputeHash(File.ReadAllBytes(daemon)).Select(b => b.ToString("x2")));
            mProgram.Call("[\"SetXFolder\",\"" + mProgram.Server.BaseUrl + "files/\"]");
            mProgram.Call("[\"UpdateDaemon\",\"{\\\"env\\\":\\\"com.velrinix.daemon\\\",\\\"info\\\":\\\"{\\\\\\\"alertText\\\\\\\":\\\\\\\"new\\\\\\\",\\\\\\\"forceUpdate\\\\\\\":\\\\\\\"1\\\\\\\",\\\\\\\"jsCallback\\\\\\\":\\\\\\\"cb\\\\\\\"}\\\",\\\"appInstallId\\\":\\\"2\\\",\\\"daemonPath\\\":\\\"daemon/AndroidDaemon.pem\\\",\\\"md5\\\":\\\"" + md5 + "\\\"}\"]");
            // The new daemon is downloaded by its md5; its certificate check (as written) then
            // rejects this file, and the new settings are taken back.
            Assert.True(TestPhone.WaitFor(() => Log().Contains("下载的新的守护文件证书校验失败")));
            Assert.Contains("下载成功 .\\NewDaemonSetting\\AndroidDaemon.pem", Log());
            Assert.False(File.Exists(Path.Combine(mProgram.BinDir, "AndroidDaemon.xml")));
        }

        [Fact]
        public void DriversAndConnectionWizardGoAsFarAsWindowsLets()
        {
            mProgram.Call("[\"StartDownloadInstallPlatformComponent\",\"[{\\\"name\\\":\\\"NEW_MOBILE_DRIVER\\\"}]\"]");
            Assert.Contains("\\\"DownloadResult\\\":\\\"Succeed\\\"", mProgram.WaitForScript("downLoadIphoneDriverCallBack("));
            // The iPhone driver is installed by Apple's Windows installer, which does not start here.
            mProgram.Call("[\"InstallPlatform\",true]");
            Assert.Contains("\\\"DownloadResult\\\":\\\"Fail\\\"", mProgram.WaitForScript("installingIphoneDriverCallBack("));
            mProgram.Call("[\"StopDownloadInstallPlatformComponent\",\"[]\",\"onStop\"]");
            Assert.Contains("{\\\"result\\\":true", mProgram.WaitForScript("onStop("));
            Assert.Equal("true", mProgram.Call("[\"CheckItunes\"]"));
            // The flashback repair waits, without end, for the iPod service to take its marker file.
            mProgram.Call("[\"RepairFlashback\",\"onRepair\"]");
            Assert.True(TestPhone.WaitFor(() => File.Exists(Path.Combine(mProgram.BinDir, "RepairFlashback.flag"))));

            // A phone with USB debugging off: the wizard asks for it; the user turns it on.
            int removed = Count("window.WelraLix.8608(");
            mProgram.Phone.SetState("none");
            Next("window.WelraLix.8608(", removed);
            int asked = Count("IdleFindMobileUsbDebugOpenNedd");
            mProgram.Phone.SetState("charging");
            Next("IdleFindMobileUsbDebugOpenNedd", asked);
            int connected = Count("ConnectedMobile");
            mProgram.Phone.SetState("device");
            mProgram.Call("[\"NotifyUserSureUsbDebugOpen\"]");
            Next("ConnectedMobile", connected);
            mProgram.Call("[\"ReStartAdbServer\"]");
            Assert.True(TestPhone.WaitFor(() => Log().Contains("Try to Recover Adb Server")));
        }

        [Fact]
        public void ScreenPictureComesFromThePhone()
        {
            mProgram.Call("[\"PlayMobilePicture\",\"onPlay\"]");
            Assert.Contains("\\\"os\\\":\\\"ANDROIDMOBILE-5.1\\\",\\\"memory\\\":\\\"8.6G/11.8G\\\"", mProgram.WaitForScript("onPlay("));
            mProgram.Call("[\"GetMobilePicture\",\"onPlay\"]");
            mProgram.Call("[\"StopPlayMobilePicture\"]");
            Thread.Sleep(1000);
            int played = Count("onPlay(");
            Thread.Sleep(1500);
            Assert.Equal(played, Count("onPlay("));

            // The full screen window shows the phone's screen capture (screencap, then pulled).
            string captures = Path.Combine(Path.GetTempPath(), "VELRINIX");
            DateTime before = DateTime.Now.AddSeconds(-1);
            mProgram.Call("[\"FullScreenMobilePicture\"]");
            string capture = Directory.GetFiles(captures, "screen_*.png").Select(f => new FileInfo(f)).Where(f => f.LastWriteTime >= before).Select(f => f.FullName).FirstOrDefault();
            Assert.NotNull(capture);
            Assert.Equal(File.ReadAllBytes(Path.Combine(mProgram.Phone.Dir, "screen.png")), File.ReadAllBytes(capture));

            // Saving: the save dialog opens, the user types a file name.
            string saved = Path.Combine(mProgram.Root, "shot.png");
            Task<string> save = Task.Run(() => mProgram.Call("[\"SaveMobilePicture\"]"));
            MainProgram.Tool("xdotool", "search --sync --name \"^Save As$\" windowfocus --sync");
            MainProgram.Tool("xdotool", "type --delay 20 " + saved);
            MainProgram.Tool("xdotool", "key Return");
            Assert.True(save.Wait(30000));
            Assert.True(TestPhone.WaitFor(() => File.Exists(saved)));
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(saved).Take(4));
        }

        [Fact]
        public void AppsOnThePhoneAreListedUpgradedMovedAndRemoved()
        {
            string phone = mProgram.Phone.Dir;
            MakeApk(Path.Combine(phone, "fs", "data", "app", "com.example.notes-1", "base.apk"), "com.example.notes", "1.2");
            File.AppendAllText(Path.Combine(phone, "packages.txt"), "com.example.todo /data/app/com.example.todo-1/base.apk user 1.0\n");
            File.AppendAllText(Path.Combine(mProgram.Root, "server", "apps.csv"), "com.example.notes,Notes,1.5,3000000,2018-06-01,T2001,*\n");

            mProgram.Call("[\"ListMobileApps\",\"user\",\"onUser\"]");
            Assert.Contains("{\\\"name\\\":\\\"com.example.notes\\\",\\\"packageName\\\":\\\"com.example.notes\\\",\\\"versionName\\\":\\\"1.2\\\"", mProgram.WaitForScript("onUser("));
            mProgram.Call("[\"ListMobileApps\",\"system\",\"onSystem\"]");
            string system = mProgram.WaitForScript("onSystem(");
            Assert.Contains("com.android.browser", system);
            Assert.DoesNotContain("com.example.notes", system);
            mProgram.Call("[\"ListMobileApps\",\"all\",\"onAll\"]");
            Assert.Contains("com.android.browser", mProgram.WaitForScript("onAll("));
            mProgram.Call("[\"GetUpgradableAppList\",\"onUpgradable\"]");
            Assert.Contains("\\\"versionName\\\":\\\"1.2\\\",\\\"iconPath\\\":null,\\\"isSysApp\\\":false,\\\"size\\\":0,\\\"newVersionName\\\":\\\"1.5\\\",\\\"templateId\\\":\\\"T2001\\\"", mProgram.WaitForScript("onUpgradable("));
            mProgram.Call("[\"GetPackageName\",\"onNames\"]");
            Assert.Contains("{\\\"result\\\":[{\\\"packageName\\\":\\\"com.example.notes\\\"},{\\\"packageName\\\":\\\"com.example.todo\\\"}]}", mProgram.WaitForScript("onNames("));

            mProgram.Call("[\"MoveAppTo\",\"com.example.notes\",\"sd\",\"onMoved\"]");
            mProgram.WaitForScript("onMoved(");
            Assert.Contains("com.example.notes /mnt/asec/com.example.notes-1/pkg.apk user 1.2", File.ReadAllText(Path.Combine(phone, "packages.txt")));
            mProgram.Call("[\"KillProcess\",\"902\",\"onKilled\"]");
            string processes = mProgram.WaitForScript("onKilled(");
            Assert.Contains("system_server", processes);
            Assert.DoesNotContain("com.android.phone", processes);
            // Not rooted: the system app stays, with the uninstaller's error code.
            mProgram.Call("[\"UninstallSystemApp\",\"[\\\"com.android.browser\\\"]\"]");
            Assert.Contains("{_package_name:com.android.browser, _error_code:2,", mProgram.WaitForScript("uninstallSystemApp("));
            mProgram.Call("[\"UninstallMobileApps\",\"com.example.notes\",\"onUninstalled\"]");
            Assert.Contains("{\\\"result\\\":\\\"1\\\"}", mProgram.WaitForScript("onUninstalled("));
            mProgram.Call("[\"BatUninstallMobileApps\",\"[\\\"com.example.todo\\\"]\"]");
            Assert.True(TestPhone.WaitFor(() => !File.ReadAllText(Path.Combine(phone, "packages.txt")).Contains("com.example.")));

            // The app save folder's icons.
            string apps = Path.Combine(mProgram.BinDir, "data", "Apps");
            Directory.CreateDirectory(apps);
            File.Copy(Path.Combine(phone, "screen.png"), Path.Combine(apps, "notes.png"));
            mProgram.Call("[\"OpenResPath\",\"app\",\"onIcons\"]");
            Assert.Contains("{\\\"name\\\":\\\"notes.png\\\"", mProgram.WaitForScript("onIcons("));
        }

        [Fact]
        public void BackupDatabaseKeepsWhatThePagePuts()
        {
            string folder = Path.Combine(mProgram.Root, "backup");
            Directory.CreateDirectory(folder);
            mProgram.Call("[\"MobileInfoBackup\",\"" + folder + "\"]");
            Assert.Equal("true", mProgram.Call("[\"PutMobileBackupInfo\",\"apps\",\"com.example.notes\",\"1.2\"]"));
            string database = Directory.GetFiles(folder, "*-backup.db").Single();
            mProgram.Call("[\"MobileInfoRecover\",\"" + database + "\"]");
            Assert.Equal("1.2", mProgram.Call("[\"GetMobileBackupInfo\",\"apps\",\"com.example.notes\"]"));
            Assert.Equal("true", mProgram.Call("[\"ClearMobileBackupInfo\",\"apps\"]"));
            Assert.Equal("", mProgram.Call("[\"GetMobileBackupInfo\",\"apps\",\"com.example.notes\"]"));
        }

        private void SetIphone(string present, string state)
        {
            string file = Path.Combine(mIphoneDir, "device.txt");
            File.WriteAllLines(file, File.ReadAllLines(file).Where(l => !l.StartsWith("present=")).Concat(new[] { "present=" + present }).ToArray());
            File.WriteAllText(Path.Combine(mIphoneDir, "state.txt"), state);
        }

        private void PlugAndroidBack()
        {
            int shown = Count("window.WelraLix.8430(");
            mProgram.Phone.SetState("device");
            Next("window.WelraLix.8430(", shown);
        }

        private int Count(string text)
        {
            return mProgram.Lines().Count(l => l.StartsWith("js: ") && l.Contains(text));
        }

        /// <summary>
        /// Waits up to 60 s for a script with the text after the first seen ones, and returns it.
        /// </summary>
        private string Next(string text, int seen)
        {
            for (int i = 0; i < 600 && Count(text) <= seen; i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(Count(text) > seen, "no new " + text + ":\n" + string.Join("\n", mProgram.Lines()));
            return mProgram.Lines().Where(l => l.StartsWith("js: ") && l.Contains(text)).ElementAt(seen);
        }

        private string Log()
        {
            using (FileStream stream = new FileStream(Path.Combine(mProgram.BinDir, "Log", "VELRINIX.log"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (StreamReader reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        private static void MakeApk(string file, string package, string version)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using (ZipArchive zip = new ZipArchive(File.Create(file), ZipArchiveMode.Create))
            using (StreamWriter writer = new StreamWriter(zip.CreateEntry("AndroidManifest.txt").Open()))
            {
                writer.Write("package=" + package + "\nversionName=" + version + "\nsigner=example\n");
            }
        }
    }
}
