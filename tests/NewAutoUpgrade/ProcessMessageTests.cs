using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Threading;
using System.Threading.Tasks;
using NewAutoUpgrade;
using Xunit;

namespace Tests.NewAutoUpgrade
{
    /// <summary>
    /// A second copy of the upgrader hands its arguments to the first over the IPC channel
    /// "AutoUpgradeChannel"; the second copy is played by an application domain of its own.
    /// </summary>
    public class ProcessMessageTests
    {
        [Fact]
        public void SecondCopyArgumentsReachTheFirstCopy()
        {
            Dictionary<string, object> received = null;
            ManualResetEvent arrived = new ManualResetEvent(false);
            new ProcessMessageListener(message => { received = message; arrived.Set(); });
            AppDomain secondCopy = AppDomain.CreateDomain("second copy", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                secondCopy.DoCallBack(SendFromSecondCopy);

                Assert.True(arrived.WaitOne(10000));
                Assert.Equal(true, received["UpgradeShowState"]);
                Assert.Equal("u7", received["UserId"]);
            }
            finally
            {
                AppDomain.Unload(secondCopy);
                foreach (IChannel channel in ChannelServices.RegisteredChannels)
                {
                    if (channel is IpcChannel)
                    {
                        ChannelServices.UnregisterChannel(channel);
                    }
                }
            }
        }

        /// <summary>
        /// The upgrader started twice under Mono, from a copy of its folder whose update check goes to a
        /// local server with no newer version: the second start exits and the first checks again with its values.
        /// </summary>
        [Fact]
        public void SecondStartForwardsItsArgumentsToTheFirst()
        {
            string root = Path.Combine(Path.GetTempPath(), "t002ipc_" + Guid.NewGuid().ToString("N"));
            string exe = Path.Combine(root, "bin", "NewAutoUpgrade.exe");
            Directory.CreateDirectory(Path.Combine(root, "bin"));
            Directory.CreateDirectory(Path.Combine(root, "AutoUpgrade"));
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory))
            {
                File.Copy(file, Path.Combine(root, "bin", Path.GetFileName(file)));
            }
            File.WriteAllText(Path.Combine(root, "AutoUpgrade", "configuration.xml"), "<welralix><update-res version=\"1.0.0\" versioncode=\"100\" type=\"FlipView\"><name>VELRINIX</name></update-res></welralix>");
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            File.WriteAllText(exe + ".config", File.ReadAllText(exe + ".config").Replace("</configuration>",
                "<appSettings><add key=\"upgradeServer\" value=\"127.0.0.1:" + port + "/checkupdate\" /></appSettings></configuration>"));
            List<string> checks = new List<string>();
            HttpListener server = new HttpListener();
            server.Prefixes.Add("http://127.0.0.1:" + port + "/");
            server.Start();
            Task.Run(() =>
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext context = server.GetContext();
                        lock (checks)
                        {
                            checks.Add(context.Request.Url.Query);
                        }
                        byte[] reply = System.Text.Encoding.UTF8.GetBytes("<welralix><updates/></welralix>");
                        context.Response.OutputStream.Write(reply, 0, reply.Length);
                        context.Response.Close();
                    }
                }
                catch (Exception)
                {
                    // the listener is closed at the end of the test
                }
            });
            Process first = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false });
            try
            {
                Assert.True(SpinWait.SpinUntil(() => { lock (checks) return checks.Count > 0; }, 60000), "no check from the first copy (is another upgrader running?)");
                Process second = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" 8 4 10 2 silent") { UseShellExecute = false });

                Assert.True(second.WaitForExit(30000));
                Assert.True(SpinWait.SpinUntil(() => { lock (checks) return checks.Any(q => q.Contains("&userid=8&channelId=4&regionId=10&clientVersionId=2")); }, 30000));
                Assert.False(first.HasExited);
            }
            finally
            {
                if (!first.HasExited)
                {
                    first.Kill();
                    first.WaitForExit(5000);
                }
                server.Close();
                Directory.Delete(root, true);
            }
        }

        private static void SendFromSecondCopy()
        {
            new ProcessMessageSender().SendMessage(new Dictionary<string, object> { { "UpgradeShowState", true }, { "UserId", "u7" } });
        }
    }
}
