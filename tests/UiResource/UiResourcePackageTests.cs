using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UiResource;
using Xunit;

namespace Tests.UiResource
{
    /// <summary>
    /// Downloading a UI package from the web server stand-in, as the main program's DownloadUiPackage does, and
    /// switching themes.
    /// </summary>
    public class UiResourcePackageTests : IDisposable
    {
        private readonly string mRoot = Path.Combine(Path.GetTempPath(), "t023p_" + Guid.NewGuid().ToString("N"));

        private readonly string mOldUiFolder = UiResourceManager.UiFolder;

        private readonly WebServer.Server mServer;

        private readonly int mPort;

        public UiResourcePackageTests()
        {
            Directory.CreateDirectory(Path.Combine(mRoot, "data", "files"));
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            mPort = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            mServer = WebServer.Server.Start(mPort, Path.Combine(mRoot, "data"));
            UiResourceManager.UiFolder = Path.Combine(mRoot, "UI");
        }

        public void Dispose()
        {
            UiResourceManager.UiFolder = mOldUiFolder;
            mServer.Stop();
            Directory.Delete(mRoot, true);
        }

        [Fact]
        public void DownloadResourcePackage_DownloadsAndUnpacksTheZip_ReportingProgress()
        {
            string content = Path.Combine(mRoot, "content");
            Directory.CreateDirectory(content);
            File.WriteAllText(Path.Combine(content, "index.html"), "<html>ui</html>");
            ZipFile.CreateFromDirectory(content, Path.Combine(mRoot, "data", "files", "ui_2.0.zip"));
            List<string> reports = new List<string>();
            ManualResetEvent done = new ManualResetEvent(false);
            UiResourcePackage package = new UiResourcePackage();
            package.ResourcePackageProgress += (clientName, uiVersion, progress, speed, message) =>
            {
                lock (reports)
                {
                    reports.Add(clientName + " " + uiVersion + " " + progress);
                }
                if (progress == 100 || progress == -1)
                {
                    done.Set();
                }
            };

            package.DownloadResourcePackage("client", "http://127.0.0.1:" + mPort + "/files/ui_2.0.zip", Path.Combine(mRoot, "UI", "2.0"));

            Assert.True(done.WaitOne(20000));
            Assert.Equal("client 2.0 100", reports[reports.Count - 1]);
            Assert.Equal("<html>ui</html>", File.ReadAllText(Path.Combine(mRoot, "UI", "2.0", "index.html")));
        }

        [Fact]
        public void SetTheme_KeepsTheInstalledThemeAsCurrent_AndRefusesAMissingOne()
        {
            Directory.CreateDirectory(Path.Combine(mRoot, "UI", "themes", "blue"));
            UiResourceManager manager = UiResourceManager.GetInstance();
            manager.Guid = "g1";

            Assert.Equal(0, manager.SetTheme("client", "red", "android"));
            Assert.Equal(1, manager.SetTheme("client", "blue", "android"));
            Assert.Equal("blue", manager.GetCurrentTheme());
            Assert.False(manager.SetTheme("red", true));
            Assert.Equal("blue", manager.GetCurrentTheme());
        }
    }
}
