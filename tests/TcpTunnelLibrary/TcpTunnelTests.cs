using TcpTunnelLibrary;
using Tests.MobileUtil2;
using Xunit;

namespace Tests.TcpTunnelLibrary
{
    /// <summary>
    /// The tunnel of a connected phone against the adb stand-in, which grants the forward; the
    /// phone's helper app answers on its port (daemon.txt: 12580) and on no other.
    /// </summary>
    [Collection("AdbServer")]
    public class TcpTunnelTests
    {
        [Fact]
        public void OpensOnlyWhereTheHelperAppAnswers()
        {
            int daemonPort = TcpTunnel.DaemonPort;
            try
            {
                using (AdbPhone phone = new AdbPhone())
                {
                    int port = 0;
                    phone.Mobile.TcpTunnel.Successed += (sender, e) => port = e.Port;
                    TcpTunnel.DaemonPort = 12581;
                    phone.Mobile.TcpTunnel.Start(1);
                    Assert.False(phone.Mobile.TcpTunnel.IsConnected);
                    TcpTunnel.DaemonPort = 12580;
                    phone.Mobile.TcpTunnel.Start(1);
                    Assert.True(phone.Mobile.TcpTunnel.IsConnected);
                    Assert.Equal(phone.Mobile.TcpTunnel.connectedPort, port);
                }
            }
            finally
            {
                TcpTunnel.DaemonPort = daemonPort;
            }
        }
    }
}
