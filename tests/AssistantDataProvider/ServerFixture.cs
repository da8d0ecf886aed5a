using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using AssistantDataProvider;
using WebServer;
using Tests.Adb;
using Xunit;

namespace Tests.AssistantDataProvider
{
    [CollectionDefinition("AssistantDataProvider")]
    public class AssistantDataProviderCollection : ICollectionFixture<ServerFixture>
    {
    }

    /// <summary>
    /// The web server stand-in on a copy of its data, and a temporary current directory (with the
    /// MobileData folder the install has) where AssistantDataProvider keeps its local databases and outbox. The
    /// singletons of AssistantDataProvider keep these paths, so all AssistantDataProvider tests share this one fixture.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        private readonly string mRoot = Path.Combine(Path.GetTempPath(), "t004_" + Guid.NewGuid().ToString("N"));

        private readonly string mOldDir = Directory.GetCurrentDirectory();

        public Server Server { get; private set; }

        public string WorkDir { get; private set; }

        public ServerFixture()
        {
            string data = Path.Combine(mRoot, "data");
            TestPhone.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"), data);
            WorkDir = Path.Combine(mRoot, "work");
            Directory.CreateDirectory(Path.Combine(WorkDir, "MobileData"));
            Directory.SetCurrentDirectory(WorkDir);
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Server = Server.Start(port, data);
            WebDataProvider.GetInstance().SampOutWebServiceUrl = Server.BaseUrl + "SampOutWebService.asmx";
        }

        public void Dispose()
        {
            Server.Stop();
            Directory.SetCurrentDirectory(mOldDir);
            try
            {
                Directory.Delete(mRoot, true);
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// Waits up to 20 seconds for the condition.
        /// </summary>
        public static void WaitUntil(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !condition(); i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(condition());
        }
    }
}
