using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Tests.Adb
{
    /// <summary>
    /// The adb stand-in serving a copy of its phone folder on a free port.
    /// </summary>
    internal sealed class TestPhone : IDisposable
    {
        public const string Serial = "VX0123456789";

        public TestPhone(string state)
        {
            Dir = Path.Combine(Path.GetTempPath(), "adbphone-" + Guid.NewGuid().ToString("N"));
            Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "phone"), Dir);
            SetState(state);
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Server = AdbServer.Server.Start(Port, Dir);
        }

        public string Dir { get; private set; }

        public int Port { get; private set; }

        public AdbServer.Server Server { get; private set; }

        public void SetState(string state)
        {
            File.WriteAllText(Path.Combine(Dir, "state.txt"), state);
        }

        /// <summary>
        /// Waits up to 10 s for the condition.
        /// </summary>
        public static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
            {
                Thread.Sleep(100);
            }
            return condition();
        }

        public void Dispose()
        {
            Server.Stop();
            // A connection still being served may write into the folder for a moment.
            WaitFor(() =>
            {
                try
                {
                    Directory.Delete(Dir, true);
                    return true;
                }
                catch (IOException)
                {
                    return false;
                }
            });
        }

        internal static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
            {
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            }
            foreach (string dir in Directory.GetDirectories(from))
            {
                Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
            }
        }
    }
}
