using System;
using System.IO;
using System.Text.RegularExpressions;
using Tests.Adb;
using Xunit;

namespace Tests.VELRINIX
{
    /// <summary>
    /// The main program's page jobs of its start, one program for the class: each test clicks on
    /// the page (the page stand-in's input) and reads the scripts the program sends to the page.
    /// </summary>
    public class MainProgramTests : IClassFixture<MainProgramTests.Started>, IDisposable
    {
        public sealed class Started : IDisposable
        {
            internal readonly MainProgram Program = new MainProgram();

            public void Dispose()
            {
                Program.Dispose();
            }
        }

        private const string Login = "[\"SetUserLoginInfo\",\"{\\\"userInfo\\\":{\\\"user\\\":{\\\"userName\\\":\\\"shop01\\\",\\\"fOperUserId\\\":\\\"8\\\",\\\"channelId\\\":\\\"4\\\",\\\"regionId\\\":\\\"10\\\",\\\"staffCode\\\":\\\"S1\\\"}}}\"]";

        private readonly MainProgram mProgram;

        public MainProgramTests(Started started)
        {
            mProgram = started.Program;
        }

        public void Dispose()
        {
        }

        [Fact]
        public void ConfigInfoIsTheInstalledVersion()
        {
            mProgram.Call("[\"GetConfigInfo\",\"onConfig\"]");
            Assert.Contains("window.WelraLix.onConfig(\"{\\\"result\\\":true,\\\"data\\\":{\\\"versionCode\\\":\\\"100\\\",\\\"version\\\":\\\"1.0.0\\\",\\\"clientTypeMode\\\":\\\"1\\\",\\\"clientType\\\":\\\"FlipView\\\",\\\"name\\\":\\\"VELRINIX\\\"}}\")",
                mProgram.WaitForScript("onConfig"));
        }

        [Fact]
        public void WindowTakesThePageSizeAndZoomAndHidesToTheTray()
        {
            mProgram.Call("[\"SetWindowSize\",\"900\",\"700\"]");
            int width = WindowWidth();
            mProgram.Call("[\"SetWindowSize\",\"1000\",\"700\"]");
            Assert.Equal(width + 100, WindowWidth());
            // A size the page gets wrong leaves the window as it is.
            mProgram.Call("[\"SetWindowSize\",\"wide\",\"700\"]");
            Assert.Equal(width + 100, WindowWidth());
            mProgram.Call("[\"SetZoom\",\"1100\",\"700\"]");
            Assert.Equal(width + 200, WindowWidth());
            mProgram.Call("[\"Tray\"]");
            Assert.Contains("IsUnMapped", WindowInfo());
            mProgram.Call("[\"NormalWindow\"]");
        }

        [Fact]
        public void AutostartIsWrittenAndReadBack()
        {
            mProgram.Call("[\"SetWinStart\",\"true\",\"onSet\"]");
            Assert.Contains("\\\"result\\\":true", mProgram.WaitForScript("onSet"));
            mProgram.Call("[\"GetWinStart\",\"onStartOn\"]");
            Assert.Contains("\\\"result\\\":true", mProgram.WaitForScript("onStartOn"));
            mProgram.Call("[\"SetWinStart\",\"false\",\"onUnset\"]");
            mProgram.Call("[\"GetWinStart\",\"onStartOff\"]");
            Assert.Contains("\\\"result\\\":false", mProgram.WaitForScript("onStartOff"));
        }

        [Fact]
        public void LocalStorageKeepsWhatThePageSets()
        {
            mProgram.Call("[\"SetLocalStorage\",\"shop\",\"north\",\"onSetItem\"]");
            mProgram.Call("[\"GetLocalStorage\",\"shop\",\"onItem\"]");
            Assert.Contains("{\\\"value\\\":\\\"north\\\"}", mProgram.WaitForScript("onItem"));
            mProgram.Call("[\"GetLocalStorage\",\"street\",\"onNoItem\"]");
            Assert.Contains("{\\\"value\\\":\\\"\\\"}", mProgram.WaitForScript("onNoItem"));
        }

        [Fact]
        public void DefaultDownloadPathsAreInTheDataFolder()
        {
            mProgram.Call("[\"SetXFolder\",\"" + mProgram.Server.BaseUrl + "files/\"]");
            mProgram.Call("[\"GetDefDownloadPath\",\"onPaths\"]");
            string apps = Path.Combine(mProgram.BinDir, "data", "Apps");
            Assert.Contains("\\\"androidVelrinixAppPath\\\":\\\"" + apps + "\\\"", mProgram.WaitForScript("onPaths"));
        }

        [Fact]
        public void ProtocolInfoHasTheLoginAndThePluggedPhone()
        {
            mProgram.Call(Login);
            // The phone's details reach the page (under the number of their hidden callback name).
            mProgram.WaitForScript("window.WelraLix.8430(");
            mProgram.Call("[\"GetProtocolInfo\",\"onProtocol\"]");
            string script = mProgram.WaitForScript("onProtocol");
            Assert.Contains("\\\"imei\\\":\\\"861234567890123\\\",\\\"accesscode\\\":\\\"shop01\\\",\\\"staffcode\\\":\\\"S1\\\"", script);
        }

        [Fact]
        public void UpgradeStartsTheUpgraderWithTheLogin()
        {
            mProgram.Call(Login);
            mProgram.Call("[\"Upgrade\"]");
            // The upgrader gets the user, channel, region and client type, finds the newer version
            // on the web server stand-in and downloads it; it stops where it starts the Windows
            // installer.
            string log = Path.Combine(mProgram.Root, "bin", "Log", "升级长风助手.log");
            Assert.True(TestPhone.WaitFor(() => File.Exists(log) && File.ReadAllText(log).Contains("下载成功")));
            Assert.Contains("启动升级器：8 4 10 1", File.ReadAllText(log));
        }

        private static string WindowInfo()
        {
            return MainProgram.Tool("xwininfo", "-name VELRINIX");
        }

        private static int WindowWidth()
        {
            return int.Parse(Regex.Match(WindowInfo(), @"Width: (\d+)").Groups[1].Value);
        }
    }

    public class MainProgramStartTests
    {
        [Fact]
        public void StartsBindsThePageAndEndsWhenThePageCloses()
        {
            using (MainProgram program = new MainProgram())
            {
                // The page is bound and the view's Init has run.
                program.WaitForScript("window.WelraLix.@@return()");
                Assert.Equal("undefined", program.Call("[\"Log\",\"page ready\"]"));
                Assert.True(program.Close());
                string log = File.ReadAllText(Path.Combine(program.BinDir, "Log", "VELRINIX.log"));
                Assert.Contains("Device Watcher starting", log);
                Assert.Contains("订单机器人停止", log);
            }
        }
    }
}
