// Stand-in for an adb server with one Android phone (a device stand-in, see Server.cs): the console entry.
using System;
using System.IO;

namespace AdbServer
{
    internal static class Program
    {
        /// <summary>
        /// AdbServer.exe [port] [phoneDir]: serves until host:kill or until killed (default port 5037,
        /// the phone folder beside the program).
        /// </summary>
        private static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5037;
            string phoneDir = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "phone");
            Server server = Server.Start(port, phoneDir);
            Console.WriteLine("adb server on 127.0.0.1:" + port + " with the phone in " + Path.GetFullPath(phoneDir));
            server.WaitForStop();
        }
    }
}
