// Stand-in for the product's web server (see Server.cs): the console entry.
using System;
using System.IO;
using System.Threading;

namespace WebServer
{
    internal static class Program
    {
        /// <summary>
        /// WebServer.exe [port] [dataDir]: serves until killed (default port 8090, data beside the program).
        /// </summary>
        private static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8090;
            string dataDir = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
            Server server = Server.Start(port, dataDir);
            Console.WriteLine("listening on " + server.BaseUrl + " with data in " + server.DataDir);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
