using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Adb;
using Xunit;

namespace Tests.Adb
{
    /// <summary>
    /// AdbClient against the adb stand-in. The port is static, so these run one at a time.
    /// </summary>
    [Collection("AdbServer")]
    public class AdbClientTests
    {
        private static string MakeApk(string dir, string package)
        {
            string apk = Path.Combine(dir, package + ".apk");
            using (ZipArchive zip = new ZipArchive(File.Create(apk), ZipArchiveMode.Create))
            using (StreamWriter writer = new StreamWriter(zip.CreateEntry("AndroidManifest.txt").Open()))
            {
                writer.Write("package=" + package + "\nversionName=2.0\n");
            }
            return apk;
        }

        [Fact]
        public void ApkInstallsListsPullsAndUninstalls()
        {
            using (TestPhone phone = new TestPhone("device"))
            {
                AdbClient.AdbPort = phone.Port;
                AdbClient client = new AdbClient(new AdbDevice(TestPhone.Serial, AdbDevice.DeviceState.ONLINE));
                string apk = MakeApk(phone.Dir, "com.velrinix.demo");
                string output;

                Assert.Equal(AdbErrno.OK, client.Install(apk, "-r"));
                Assert.Equal(AdbErrno.OK, client.ExecuteShell("pm list packages -3", out output));
                Assert.Contains("package:com.velrinix.demo\n", output);
                Assert.DoesNotContain("com.android.settings", output);
                client.ExecuteShell("pm path com.velrinix.demo", out output);
                string pulled = Path.Combine(phone.Dir, "pulled.apk");
                Assert.Equal(AdbErrno.OK, client.Pull(output.Trim().Substring("package:".Length), pulled));
                Assert.Equal(File.ReadAllBytes(apk), File.ReadAllBytes(pulled));
                client.ExecuteShell("ls /data/local/tmp", out output);
                Assert.Equal("", output);

                Assert.Equal(AdbErrno.OK, client.Uninstall("com.velrinix.demo"));
                client.ExecuteShell("pm list packages -3", out output);
                Assert.DoesNotContain("com.velrinix.demo", output);
                Assert.Equal(AdbErrno.FAILED, client.Uninstall("com.velrinix.demo"));
            }
        }

        [Fact]
        public void FailedInstallsGiveTheirErrno()
        {
            using (TestPhone phone = new TestPhone("device"))
            {
                AdbClient.AdbPort = phone.Port;
                AdbClient client = new AdbClient(new AdbDevice(TestPhone.Serial, AdbDevice.DeviceState.ONLINE));
                string text = Path.Combine(phone.Dir, "notes.apk");
                File.WriteAllText(text, "not a zip");

                Assert.Equal(InstallErrno.INSTALL_PARSE_FAILED_NOT_APK, client.Install(text, null));
                Assert.Equal(AdbErrno.FILE_NOT_FOUND, client.Install(text + ".missing", null));
                string apk = MakeApk(phone.Dir, "com.velrinix.demo");
                Assert.Equal(AdbErrno.OK, client.Install(apk, null));
                Assert.Equal(InstallErrno.INSTALL_FAILED_ALREADY_EXISTS, client.Install(apk, null));
            }
        }

        [Fact]
        public void UnreadyDevicesAndSilentServersAreReported()
        {
            using (TestPhone phone = new TestPhone("unauthorized"))
            {
                AdbClient.AdbPort = phone.Port;
                AdbDevice device = new AdbDevice(TestPhone.Serial, AdbDevice.DeviceState.UNAUTHORIZED);
                string output;
                Assert.Equal(AdbErrno.DEVICE_NOT_FOUND, new AdbClient(device).ExecuteShell("echo hi", out output));

                phone.SetState("device");
                Assert.Equal(AdbErrno.OK, new AdbClient(device).ExecuteShell("echo hi", out output));
                Assert.Equal("hi\n", output);
                device.TriggerRemove();
                Assert.Equal(AdbErrno.DEVICE_NOT_FOUND, new AdbClient(device).ExecuteShell("echo hi", out output));
            }

            TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            try
            {
                AdbClient.AdbPort = ((IPEndPoint)silent.LocalEndpoint).Port;
                AdbClient client = new AdbClient(new AdbDevice(TestPhone.Serial, AdbDevice.DeviceState.ONLINE)) { Timeout = 300 };
                string output;
                Assert.Equal(AdbErrno.TIMEOUT, client.ExecuteShell("echo hi", out output));
            }
            finally
            {
                silent.Stop();
            }
        }

        private class Collector : MessageReaderListener
        {
            public readonly List<string> Messages = new List<string>();

            public void onMsgCompleted(string msg)
            {
                Messages.Add(msg);
            }
        }

        [Fact]
        public void MessageReaderFramesSplitChunks()
        {
            Collector collector = new Collector();
            MessageReader reader = new MessageReader(collector);

            Assert.True(reader.onMsgReceived("OK"));
            Assert.True(reader.onMsgReceived("AY000eVX01"));
            Assert.Empty(collector.Messages);
            Assert.True(reader.onMsgReceived("23\tdevice\n0000001e"));
            Assert.True(reader.onMsgReceived("VX0123\tunauthorized\nab\tdevice\n"));
            Assert.Equal(new[] { "VX0123\tdevice", "", "VX0123\tunauthorized\nab\tdevice" }, collector.Messages);

            Assert.False(new MessageReader(collector).onMsgReceived("FAIL0004nope"));
            Assert.False(new MessageReader(collector).onMsgReceived("OKAYzz12"));
        }
    }
}
