using System;

namespace TcpTunnelLibrary
{
    /// <summary>
    /// The TCP tunnel to the phone is open: the local port it is reached on.
    /// </summary>
    public class SuccessEventArgs : EventArgs
    {
        public int Port { get; set; }
    }
}
