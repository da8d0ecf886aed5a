using System;
using System.Configuration;
using System.Net;
using System.Net.Sockets;
using Adb;

namespace TcpTunnelLibrary
{
    /// <summary>
    /// The TCP tunnel to the phone helper app (daemon): an adb port-forward from a free local port
    /// to the daemon's port on the phone. Start forwards the port and checks that a connection to
    /// the local port stays open (adb closes it at once when nothing listens on the phone); then
    /// IsConnected and connectedPort are set and Successed is raised with the port.
    /// </summary>
    public class TcpTunnel
    {
        /// <summary>
        /// The daemon's port on the phone. The code does not name it (AndroidDaemon.xml holds no
        /// port), so it has no default: while it is 0 the tunnel does not start.
        /// </summary>
        public static int DaemonPort = int.Parse(ConfigurationManager.AppSettings["AndroidDaemonPort"] ?? "0");

        /// <summary>
        /// How long a connection to the forwarded port must stay open to count as answered (ms).
        /// </summary>
        private const int CHECK_TIMEOUT = 1000;

        private readonly AdbClient mAdbClient;

        public TcpTunnel(AdbClient adbClient)
        {
            mAdbClient = adbClient;
        }

        /// <summary>
        /// Whether the tunnel is open.
        /// </summary>
        public bool IsConnected { get; private set; }

        /// <summary>
        /// The local port the open tunnel is reached on.
        /// </summary>
        public int connectedPort;

        /// <summary>
        /// Raised when the tunnel opens, with the local port.
        /// </summary>
        public event EventHandler<SuccessEventArgs> Successed;

        /// <summary>
        /// Opens the tunnel, trying up to tryCount times; raises Successed when it opens.
        /// </summary>
        public void Start(int tryCount)
        {
            if (DaemonPort <= 0)
            {
                Logger.Logger.GetLogger(this).Error("TcpTunnel: daemon port is not set (AndroidDaemonPort)");
                return;
            }
            for (int i = 0; i < tryCount && !IsConnected; i++)
            {
                int port = GetFreePort();
                AdbErrno errno = mAdbClient.Forward(port, DaemonPort);
                if (errno != AdbErrno.OK)
                {
                    Logger.Logger.GetLogger(this).Error("TcpTunnel: forward failed: " + errno);
                    continue;
                }
                if (!Answers(port))
                {
                    Logger.Logger.GetLogger(this).Error("TcpTunnel: nothing answers on the forwarded port " + port);
                    continue;
                }
                connectedPort = port;
                IsConnected = true;
                Logger.Logger.GetLogger(this).Info("TcpTunnel open on port " + port);
                EventHandler<SuccessEventArgs> handler = Successed;
                if (handler != null)
                {
                    SuccessEventArgs args = new SuccessEventArgs();
                    args.Port = port;
                    handler(this, args);
                }
            }
        }

        /// <summary>
        /// Drops the tunnel; Start opens it again.
        /// </summary>
        public void Reset()
        {
            Close();
        }

        /// <summary>
        /// Drops the tunnel.
        /// </summary>
        public void Close()
        {
            IsConnected = false;
            connectedPort = 0;
        }

        private static int GetFreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// True when a connection to the local port opens and is not closed at once.
        /// </summary>
        private static bool Answers(int port)
        {
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    client.Connect(IPAddress.Loopback, port);
                    Socket socket = client.Client;
                    return !(socket.Poll(CHECK_TIMEOUT * 1000, SelectMode.SelectRead) && socket.Available == 0);
                }
            }
            catch (SocketException e)
            {
                Logger.Logger.GetLogger(typeof(TcpTunnel)).Info("TcpTunnel: connect to port " + port + ": " + e.Message);
                return false;
            }
        }
    }
}
