using TcpTunnelLibrary;
using Tests.MobileUtil2;
using Xunit;

namespace Tests.TcpTunnelLibrary
{
    /// <summary>
    /// The tunnel of a connected phone against the adb stand-in, which grants the forward but runs
    /// no helper app on the phone.
    /// </summary>
    [Collection("AdbServer")]
    public class TcpTunnelTests
    {
        [Fact]
        public void StartWithoutDaemonOnPhoneDoesNotOpen()
        {
            int daemonPort = TcpTunnel.DaemonPort;
            TcpTunnel.DaemonPort = 12580;
            try
            {
                using (AdbPhone phone = new AdbPhone())
                {
                    bool isSuccessed = false;
                    phone.Mobile.TcpTunnel.Successed += (sender, e) => isSuccessed = true;
                    phone.Mobile.TcpTunnel.Start(1);
                    Assert.False(isSuccessed);
                    Assert.False(phone.Mobile.TcpTunnel.IsConnected);
                }
            }
            finally
            {
                TcpTunnel.DaemonPort = daemonPort;
            }
        }
    }
}
