using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using AutoUpgradeUtils;
using NewAutoUpgrade;
using Tools;
using Tests.Adb;
using Xunit;

namespace Tests.NewAutoUpgrade
{
    /// <summary>
    /// The upgrader's check, download and unpacking against the web server stand-in (on a copy of
    /// its data), for a client whose AutoUpgrade/configuration.xml (in the folder above the test
    /// output, put back afterwards) gives the version; the package lands in UpgradeFile/ beside it.
    /// </summary>
    public class UpgradeManagerTests : IDisposable
    {
        private readonly string mRoot = Path.Combine(Path.GetTempPath(), "t002_" + Guid.NewGuid().ToString("N"));

        private readonly string mParent = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent.FullName;

        private readonly string mConfig;

        private readonly string mKeptConfig;

        private readonly string mKeptServer = VersionInfo.UpgradeServer;

        private readonly WebServer.Server mServer;

        private UpgradeManager mManager;

        public UpgradeManagerTests()
        {
            mConfig = Path.Combine(mParent, "AutoUpgrade", "configuration.xml");
            mKeptConfig = File.Exists(mConfig) ? File.ReadAllText(mConfig) : null;
            DeleteUpgradeFolder();
            TestPhone.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"), Path.Combine(mRoot, "data"));
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            mServer = WebServer.Server.Start(port, Path.Combine(mRoot, "data"));
            VersionInfo.UpgradeServer = "127.0.0.1:" + port + "/welralix/api/update/pubapi/checkupdate";
        }

        public void Dispose()
        {
            if (mManager != null)
            {
                mManager.Stop();
            }
            mServer.Stop();
            VersionInfo.UpgradeServer = mKeptServer;
            if (mKeptConfig == null)
            {
                File.Delete(mConfig);
            }
            else
            {
                File.WriteAllText(mConfig, mKeptConfig);
            }
            DeleteUpgradeFolder();
            Directory.Delete(mRoot, true);
        }

        [Fact]
        public void NewerVersionIsDownloadedCheckedAndUnpackedUpToTheInstaller()
        {
            UpgradeManager manager = Start("1.0.0", 100);
            string discovered = null;
            ManualResetEvent unpacked = new ManualResetEvent(false);
            manager.ShowDiscoveryUpgrade += (sender, latest) => discovered = latest.Version;
            // MainForm starts UpgradeFile/Installer/Installer.exe on this event.
            manager.ShowUnZipUpgradeSucceeded += (sender) => unpacked.Set();
            manager.Start();

            Assert.True(unpacked.WaitOne(20000));
            string upgradeFolder = Path.Combine(mParent, "UpgradeFile");
            Assert.Equal("2.0.0", discovered);
            Assert.Equal(UpgradeStatus.AllDownloadFinished, manager.UpgradeStatus);
            Assert.Equal(MD5Helper.GetMd5OfFile(mServer.DataFile(Path.Combine("files", "upgrade", "FlipView_2.0.0", "installer_200.zip"))),
                MD5Helper.GetMd5OfFile(Path.Combine(upgradeFolder, "installer_200.zip")));
            Assert.StartsWith("Stands for the product's installer of version 2.0.0", File.ReadAllText(Path.Combine(upgradeFolder, "Installer", "Installer.exe")));
            Assert.Equal(200, VersionInfo.GetCurrentVersionInfo(Path.Combine(upgradeFolder, "Configuration.xml")).VersionCode);
            // The finished download is reported to the server on a thread of its own.
            string finished = mServer.DataFile("upgrade_finished.csv");
            TestPhone.WaitFor(() => File.Exists(finished) && File.ReadAllLines(finished).Length > 1);
            Assert.Contains(",U200,", File.ReadAllLines(finished)[1]);
        }

        [Fact]
        public void UpToDateClientFindsNothingToDo()
        {
            UpgradeManager manager = Start("2.0.0", 200);
            string message = null;
            ManualResetEvent answered = new ManualResetEvent(false);
            manager.ShowNoUpgrade += (sender, errMsg) => { message = errMsg; answered.Set(); };
            manager.Start();

            Assert.True(answered.WaitOne(20000));
            Assert.Equal("当前版本是最新版本，不需要更新。", message);
            Assert.Equal(UpgradeStatus.Waiting, manager.UpgradeStatus);
            Assert.False(Directory.Exists(Path.Combine(mParent, "UpgradeFile")));
        }

        [Fact]
        public void PackageThatCannotBeDownloadedFailsAndNothingIsUnpacked()
        {
            File.Delete(mServer.DataFile(Path.Combine("files", "upgrade", "FlipView_2.0.0", "installer_200.zip")));
            UpgradeManager manager = Start("1.0.0", 100);
            ManualResetEvent failed = new ManualResetEvent(false);
            manager.ShowUpgradeFail += (sender, errMsg) => failed.Set();
            manager.Start();

            Assert.True(failed.WaitOne(20000));
            Assert.False(Directory.Exists(Path.Combine(mParent, "UpgradeFile", "Installer")));
            // The manager waits for its next check instead of staying stuck in the failed download.
            TestPhone.WaitFor(() => manager.UpgradeStatus == UpgradeStatus.Waiting);
            Assert.Equal(UpgradeStatus.Waiting, manager.UpgradeStatus);
        }

        /// <summary>
        /// An upgrade manager (not started) for a FlipView client of this version.
        /// </summary>
        private UpgradeManager Start(string version, int versionCode)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(mConfig));
            File.WriteAllText(mConfig, "<welralix><update-res version=\"" + version + "\" versioncode=\"" + versionCode
                + "\" type=\"FlipView\" clientVersionId=\"1\"><name>VELRINIX</name></update-res></welralix>");
            mManager = new UpgradeManager(true);
            return mManager;
        }

        private void DeleteUpgradeFolder()
        {
            string folder = Path.Combine(mParent, "UpgradeFile");
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
