using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Text;
using System.Text.RegularExpressions;
using Tests.Adb;
using Xunit;

namespace Tests.VELRINIX
{
    /// <summary>
    /// The main program's page jobs for iPhone media, contacts, the phone-account login, dialogs
    /// and the bridge, one program for the class, with the adb stand-in's phone (an account, two
    /// contacts) and a fake iPhone (iOS 8, a photo database and its photos) plugged in.
    /// </summary>
    public class MediaJobsTests : IClassFixture<MediaJobsTests.Started>
    {
        public sealed class Started : IDisposable
        {
            internal readonly string Iphone = Path.Combine(Path.GetTempPath(), "t011iphone_" + Guid.NewGuid().ToString("N"));

            internal readonly string Channel = "t011channel_" + Guid.NewGuid().ToString("N");

            internal readonly MainProgram Program;

            public Started()
            {
                Directory.CreateDirectory(Path.Combine(Iphone, "fs", "PhotoData", "Sync", "100SYNCD"));
                Directory.CreateDirectory(Path.Combine(Iphone, "fs", "DCIM", "100APPLE"));
                File.WriteAllLines(Path.Combine(Iphone, "device.txt"), new[] { "present=true", "trusted=true", "jailbroken=false",
                    "UniqueDeviceID=a1b2c3d4e5f60718293a4b5c6d7e8f9012345678", "ProductType=iPhone6,2", "ModelNumber=MG4A2", "ProductVersion=8.1.2" });
                Tests.iPhoneMedia.iOSPhotoProviderTests.MakePhotoDatabase(Path.Combine(Iphone, "fs", "PhotoData", "Photos.sqlite"));
                File.WriteAllText(Path.Combine(Iphone, "fs", "DCIM", "100APPLE", "IMG_0001.JPG"), "camera photo");
                Environment.SetEnvironmentVariable("ENV_VERSION", "7.1");
                Program = new MainProgram("IphoneDeviceDir=" + Iphone, "ProcessMessageChannel=" + Channel);
                Program.WaitForScript("window.WelraLix.8430(");
            }

            public void Dispose()
            {
                Program.Dispose();
                Directory.Delete(Iphone, true);
            }
        }

        private readonly Started mStarted;

        private readonly MainProgram mProgram;

        public MediaJobsTests(Started started)
        {
            mStarted = started;
            mProgram = started.Program;
        }

        [Fact]
        public void IphoneMusicIsImportedListedExportedAndDeleted()
        {
            string folder = Directory.CreateDirectory(Path.Combine(mProgram.Root, "music")).FullName;
            byte[] frame = new byte[417];
            new byte[] { 0xFF, 0xFB, 0x90, 0x64 }.CopyTo(frame, 0);
            File.WriteAllBytes(Path.Combine(folder, "song.mp3"), Enumerable.Repeat(frame, 40).SelectMany(f => f).ToArray());
            Assert.Equal("0", mProgram.Call("[\"iPhoneMediaInit\"]"));
            mProgram.Call("[\"ImportMusicFolder\"," + Json(folder) + ",\"onImport\"]");
            Assert.True(TestPhone.WaitFor(() => mProgram.Lines().Any(l => l.Contains("onImport(") && l.Contains("\\\"totalCount\\\":1,\\\"message\\\":\\\"finished\\\",\\\"status\\\":4"))));
            string id = Regex.Match(mProgram.Call("[\"GetMusics\"]"), "\"dbId\":(\\d+),\"duration\":1000,\"fileName\":\"song\"").Groups[1].Value;
            mProgram.Call("[\"ExportMusic\",\"" + id + "\"," + Json(mProgram.Root) + ",\"onExport\"]");
            Assert.Equal(File.ReadAllBytes(Path.Combine(folder, "song.mp3")), File.ReadAllBytes(Path.Combine(mProgram.Root, "song.mp3")));
            mProgram.Call("[\"DeleteMusic\",\"" + id + "\"]");
            Assert.DoesNotContain("\"dbId\":" + id + ",", mProgram.Call("[\"GetMusics\"]"));
        }

        [Fact]
        public void IphoneVideoFolderImportSkipsTheFileThatFailed()
        {
            // Listed folder by folder: a, then b (a link to no file), then c.
            string folder = Directory.CreateDirectory(Path.Combine(mProgram.Root, "videos")).FullName;
            File.WriteAllText(Path.Combine(folder, "a.mp4"), "video a");
            string sub = Directory.CreateDirectory(Path.Combine(folder, "b")).FullName;
            MainProgram.Tool("ln", "-s nosuch.mp4 " + Path.Combine(sub, "b.mp4"));
            File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(sub, "c")).FullName, "c.mp4"), "video c");
            mProgram.Call("[\"iPhoneMediaInit\"]");
            mProgram.Call("[\"ImportVideoFolder\"," + Json(folder) + ",\"onVideos\"]");
            mProgram.Call("[\"ImportVideoFolderSkip\"]");
            Assert.True(TestPhone.WaitFor(() => mProgram.Lines().Any(l => l.Contains("onVideos(") && l.Contains("c.mp4") && l.Contains("\\\"code\\\":4"))));
            string videos = mProgram.Call("[\"GetVideos\"]");
            Assert.Equal(1, Regex.Matches(videos, "\"fileName\":\"a\"").Count);
        }

        [Fact]
        public void IphonePhotosAreListedShownAndExported()
        {
            mProgram.Call("[\"iPhoneMediaInit\"]");
            string photos = mProgram.Call("[\"GetPhotos\"]");
            Assert.Contains("\"fileName\":\"IMG_0001.JPG\"", photos);
            mProgram.Call("[\"ShowPhoto\",\"1\"]");
            string shown = Regex.Unescape(Regex.Match(photos, "\"dbId\":1,.*?\"filePath\":\"([^\"]*)\"").Groups[1].Value);
            Assert.Equal("camera photo", File.ReadAllText(shown));
            mProgram.Call("[\"ExportPhoto\",\"1\"," + Json(mProgram.Root) + ",\"onExportPhoto\"]");
            Assert.Equal("camera photo", File.ReadAllText(Path.Combine(mProgram.Root, "IMG_0001.JPG")));
        }

        [Fact]
        public void ContactsAreBackedUpAndRestoredOnThePhone()
        {
            mProgram.Call("[\"BackupContacts\",\"onBackup\"]");
            mProgram.WaitForScript("onBackup(\"{\\\"result\\\":true,\\\"data\\\":{\\\"Status\\\":2,\\\"Progress\\\":2,\\\"Total\\\":2}}\")");
            // Over 500 contacts the restore stops, and the phone keeps its address book for the next.
            string tooMany = "[" + string.Join(",", Enumerable.Range(0, 501).Select(i => "{\"DisplayName\":\"N" + i + "\",\"PhoneItems\":[\"138" + i + "\"]}")) + "]";
            mProgram.Call("[\"RestoreContacts\"," + Json(tooMany) + ",\"onRestoreTooMany\"]");
            Assert.Contains("\\\"result\\\":false", mProgram.WaitForScript("onRestoreTooMany("));
            mProgram.Call("[\"RestoreContacts\",\"[{\\\"DisplayName\\\":\\\"Carol Zhao\\\",\\\"PhoneItems\\\":[\\\"139 0000 0003\\\"]}]\",\"onRestore\"]");
            // The phone's four entries (two backed up again) and Carol, doubles dropped: three.
            mProgram.WaitForScript("onRestore(\"{\\\"result\\\":true,\\\"data\\\":{\\\"Status\\\":2,\\\"Progress\\\":3,\\\"Total\\\":3}}\")");
            Assert.Contains("vnd.android.cursor.item/phone_v2\t13900000003", File.ReadAllText(Path.Combine(mProgram.Phone.Dir, "contacts.txt")));
            File.WriteAllText(Path.Combine(mProgram.BinDir, "ContactData.txt"), "[{\"DisplayName\":\"Dan\"}]");
            mProgram.Call("[\"GetContacts\",\"onContacts\"]");
            mProgram.WaitForScript("onContacts(\"{\\\"result\\\":true,\\\"data\\\":[{\\\"DisplayName\\\":\\\"Dan\\\"}]}\")");
        }

        [Fact]
        public void PhoneAccountSignsInAndTheReceiptIsPrinted()
        {
            mProgram.Call("[\"__AsyncInvoke\",\"VELRINIX_Mobile_Open\",\"[]\",\"onOpen\"]");
            Assert.Contains("onOpen(\"{\\\"result\\\":true", mProgram.WaitForScript("onOpen("));
            Assert.Contains(",shop.customer@example.com", File.ReadAllText(Path.Combine(mProgram.Root, "server", "mobile_logins.csv")));
            mProgram.Call("[\"__AsyncInvoke\",\"Method3\",\"[5]\",\"onMethod3\"]");
            mProgram.WaitForScript("onMethod3(\"{\\\"result\\\":true");
            mProgram.Call("[\"SetUserLoginInfo\",\"{\\\"userInfo\\\":{\\\"user\\\":{\\\"userName\\\":\\\"shop01\\\",\\\"fOperUserId\\\":\\\"8\\\",\\\"channelId\\\":\\\"4\\\",\\\"regionId\\\":\\\"10\\\",\\\"staffCode\\\":\\\"S1\\\"}}}\"]");
            string report = Path.Combine(mProgram.BinDir, "data", "Report", "report.txt");
            Assert.True(TestPhone.WaitFor(() => File.Exists(report) && File.ReadAllText(report).Contains("\"EventSite\":\"VELRINIX_START_LOGIN_INFORMATION\"")));
            Assert.Contains("\"ResultId\":\"8\",\"ResultInfo\":\"shop01\"", File.ReadAllText(report));
            mProgram.Call("[\"PrintProtocolInfo\",\"[{\\\"phoneNumber\\\":\\\"13900000003\\\"}]\",\"onPrint\"]");
            Assert.Contains("mCPhoneNum: 13900000003", File.ReadAllText(Path.Combine(mProgram.BinDir, "Log", "VELRINIX.log")));
            Assert.Equal("false", mProgram.Call("[\"CheckIEProxyResult\"]"));
        }

        [Fact]
        public void ChosenFolderAndFileReachThePage()
        {
            string folder = Directory.CreateDirectory(Path.Combine(mProgram.Root, "chosen")).FullName;
            File.WriteAllText(Path.Combine(folder, "a.txt"), "a");
            mProgram.Send("[\"ShowSelectFolderDialog\",\"{\\\"old_path\\\":" + Json(folder).Replace("\"", "\\\"") + "}\",\"onFolder\"]");
            MainProgram.Tool("xdotool", "search --sync --name \"^Browse For Folder$\"");
            MainProgram.Tool("xdotool", "key --window " + MainProgram.Tool("xdotool", "search --sync --name ^OK$").Split('\n')[0] + " Return");
            Assert.Contains("[{\\\"path\\\":" + Json(folder).Replace("\"", "\\\"") + "}]", mProgram.WaitForScript("onFolder("));
            mProgram.Send("[\"ShowSelectFileDialog\",\"{\\\"initial_dir\\\":" + Json(folder).Replace("\"", "\\\"") + "}\",\"onFile\"]");
            string dialog = MainProgram.Tool("xdotool", "search --sync --name ^Open$").Split('\n')[0];
            MainProgram.Tool("xdotool", "type --window " + dialog + " a.txt");
            MainProgram.Tool("xdotool", "key --window " + dialog + " Return");
            Assert.Contains("[{\\\"files\\\":" + Json(Path.Combine(folder, "a.txt")).Replace("\"", "\\\"") + "}]", mProgram.WaitForScript("onFile("));
            mProgram.Call("[\"ShowBackupDefaultFolder\",\"onBackupFolder\"]");
            Assert.Contains(Path.Combine(mProgram.BinDir, "userdata"), mProgram.WaitForScript("onBackupFolder("));
        }

        [Fact]
        public void BridgeServesTheSchemeTheTcpLinkAndTheServiceMessages()
        {
            Directory.CreateDirectory(Path.Combine(mProgram.BinDir, "help.jpg"));
            File.WriteAllBytes(Path.Combine(mProgram.BinDir, "help.jpg", "shot1.jpg"), new byte[321]);
            Directory.CreateDirectory(Path.Combine(mProgram.BinDir, "data", "Apps", "jdActivityInfo"));
            File.WriteAllText(Path.Combine(mProgram.BinDir, "data", "Apps", "jdActivityInfo", "act9.info"), "activity nine");
            mProgram.Send("velrinix://VELRINIXKit_DownloadResourceFile/?ResourceId=shot1.jpg");
            mProgram.Send("velrinix://VELRINIXKit_DownloadAdditionalInfo/?ResourceId=act9");
            Assert.True(TestPhone.WaitFor(() => mProgram.Lines().Contains("<= text/plain 13 bytes: activity nine")));
            Assert.Contains("<= image/jpg 321 bytes", mProgram.Lines());

            string apk = MainProgram.Apk(mProgram.Root, "com.example.tcpdemo");
            int port = int.Parse(Regex.Match(File.ReadAllText(Path.Combine(mProgram.BinDir, "Log", "VELRINIX.log")), "TCP连接端口：(\\d+)").Groups[1].Value);
            using (TcpClient client = new TcpClient("127.0.0.1", port))
            {
                client.GetStream().Write(Encoding.UTF8.GetBytes(apk), 0, Encoding.UTF8.GetByteCount(apk));
                // The install states come back as lines: waiting, the progress, succeeded.
                Assert.True(TestPhone.WaitFor(() => File.ReadAllText(Path.Combine(mProgram.Phone.Dir, "packages.txt")).Contains("com.example.tcpdemo")));
            }
            // A path that is no app package is logged, and the program goes on.
            string missing = Path.Combine(mProgram.Root, "nosuch.apk");
            using (TcpClient client = new TcpClient("127.0.0.1", port))
            {
                client.GetStream().Write(Encoding.UTF8.GetBytes(missing), 0, Encoding.UTF8.GetByteCount(missing));
                Assert.True(TestPhone.WaitFor(() => File.ReadAllText(Path.Combine(mProgram.BinDir, "Log", "VELRINIX.log")).Contains("TCP客户端发来的不是可读的应用包：" + missing)));
            }
            Assert.Equal("3x", mProgram.Call("[\"IntAddString2\",3,\"x\"]"));

            IpcClientChannel channel = new IpcClientChannel(new Hashtable { { "name", mStarted.Channel + "_client" } }, null);
            ChannelServices.RegisterChannel(channel, false);
            try
            {
                global::ClientUtils.IProcChannel service = (global::ClientUtils.IProcChannel)Activator.GetObject(typeof(global::ClientUtils.IProcChannel), "ipc://" + mStarted.Channel + "/ProcChannel");
                service.SendMessage(new Dictionary<string, object> { { "method", "DoGetGlobalParams" }, { "args", new object[] { "onParams" } } });
            }
            finally
            {
                ChannelServices.UnregisterChannel(channel);
            }
            mProgram.WaitForScript("doWhoseApply('VelrinixClient','onParams','VelrinixClient',[");
        }

        [Fact]
        public void SmallMethodsAnswerThePage()
        {
            Assert.Equal("3x", mProgram.Call("[\"IntAddString2\",3,\"x\"]"));
            Assert.Equal("ENV_VERSION = ", mProgram.Call("[\"Test\"]"));
            Assert.Equal("25", mProgram.Call("[\"Method3\",5]"));
            Assert.Equal("[\"0\",\"1\"]", mProgram.Call("[\"Method4\",2]"));
            Assert.Equal("[\"0\",\"1\"]", mProgram.Call("[\"Method5\",2]"));
            Assert.Equal("[{\"Id\":0,\"Name\":\"Student_0\"},{\"Id\":1,\"Name\":\"Student_1\"}]", mProgram.Call("[\"Method6\",2]"));
            Assert.StartsWith("error: NotImplementedException", mProgram.Call("[\"Method1\"]"));
            Assert.Equal("7.1", mProgram.Call("[\"ReturnEnv\"]"));
            mProgram.Call("[\"PrintEnv\"]");
            mProgram.WaitForScript("doWhoseApply('VelrinixClient','PrintEnv','VelrinixClient',[\"7.1\"]);");
            Assert.Equal("undefined", mProgram.Call("[\"Log\",\"page log\"]"));
            // alert shows a message box until its OK is pressed.
            int answers = mProgram.Lines().Count(l => l.StartsWith("=> "));
            mProgram.Send("[\"alert\",\"hello\"]");
            MainProgram.Tool("xdotool", "key --window " + MainProgram.Tool("xdotool", "search --sync --name ^OK$").Split('\n')[0] + " Return");
            Assert.True(TestPhone.WaitFor(() => mProgram.Lines().Count(l => l.StartsWith("=> ")) > answers));
        }

        private static string Json(string text)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(text);
        }
    }
}
