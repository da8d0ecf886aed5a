using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Threading;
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

        private static void SendFromSecondCopy()
        {
            new ProcessMessageSender().SendMessage(new Dictionary<string, object> { { "UpgradeShowState", true }, { "UserId", "u7" } });
        }
    }
}
