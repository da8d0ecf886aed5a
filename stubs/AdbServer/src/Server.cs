// Stand-in for an adb server with one Android phone (a device stand-in): it answers the adb host
// protocol on 127.0.0.1 for one fake phone whose state lives in a folder (see Phone.cs). Requests are
// text led by four hex digits of length; answers are OKAY, or FAIL and a message led by its length.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace AdbServer
{
    public class Server
    {
        /// <summary>
        /// The protocol version host:version reports.
        /// </summary>
        private const int VERSION = 0x29;
        private const int SYNC_DATA_MAX = 64 * 1024;

        private readonly object mStateLock = new object();
        private readonly ManualResetEvent mStopped = new ManualResetEvent(false);
        private TcpListener mListener;
        private readonly List<TcpListener> mForwards = new List<TcpListener>();
        private volatile bool mIsStopped;
        private string mState;
        private int mStateVersion;

        public int Port { get; private set; }

        public Phone Phone { get; private set; }

        /// <summary>
        /// Serves on 127.0.0.1:port for the phone in phoneDir.
        /// </summary>
        public static Server Start(int port, string phoneDir)
        {
            Server server = new Server();
            server.Phone = new Phone(phoneDir);
            server.Port = port;
            server.mState = server.Phone.ReadState();
            server.mListener = new TcpListener(IPAddress.Loopback, port);
            server.mListener.Start();
            new Thread(server.Listen) { IsBackground = true }.Start();
            new Thread(server.WatchState) { IsBackground = true }.Start();
            return server;
        }

        public void Stop()
        {
            mIsStopped = true;
            mListener.Stop();
            mForwards.ForEach(forward => forward.Stop());
            lock (mStateLock)
            {
                Monitor.PulseAll(mStateLock);
            }
            mStopped.Set();
        }

        /// <summary>
        /// Blocks until Stop, e.g. by host:kill.
        /// </summary>
        public void WaitForStop()
        {
            mStopped.WaitOne();
        }

        private void Listen()
        {
            while (!mIsStopped)
            {
                TcpClient client;
                try
                {
                    client = mListener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    return;
                }
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        /// <summary>
        /// Reads state.txt every 200 ms; a change wakes the host:track-devices connections.
        /// </summary>
        private void WatchState()
        {
            while (!mIsStopped)
            {
                Thread.Sleep(200);
                string state = Phone.ReadState();
                lock (mStateLock)
                {
                    if (state != "" && state != mState)
                    {
                        Console.WriteLine("phone state: " + (state ?? "none"));
                        mState = state;
                        mStateVersion++;
                        Monitor.PulseAll(mStateLock);
                    }
                }
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    string request = ReadRequest(stream);
                    Console.WriteLine("<- " + request);
                    if (request.StartsWith("host:transport"))
                    {
                        string serial = request.StartsWith("host:transport:") ? request.Substring("host:transport:".Length) : null;
                        if (CheckDevice(stream, serial))
                        {
                            ServeDevice(stream, ReadRequest(stream));
                        }
                    }
                    else if (request.StartsWith("host-serial:"))
                    {
                        int colon = request.IndexOf(':', "host-serial:".Length);
                        string serial = request.Substring("host-serial:".Length, colon - "host-serial:".Length);
                        if (CheckDevice(stream, serial))
                        {
                            ServeSerial(stream, request.Substring(colon + 1));
                        }
                    }
                    else
                    {
                        ServeHost(client, stream, request);
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("connection ended: " + e.Message);
                }
            }
        }

        private void ServeHost(TcpClient client, NetworkStream stream, string request)
        {
            switch (request)
            {
                case "host:version":
                    Okay(stream);
                    WriteHex(stream, VERSION.ToString("x4"));
                    break;
                case "host:devices":
                case "host:devices-l":
                    Okay(stream);
                    WriteHex(stream, DeviceList(CurrentState()));
                    break;
                case "host:track-devices":
                    Okay(stream);
                    TrackDevices(client, stream);
                    break;
                case "host:kill":
                    Okay(stream);
                    Stop();
                    break;
                default:
                    Fail(stream, "unknown host service");
                    break;
            }
        }

        /// <summary>
        /// Sends the device list now and again after every change, until the client leaves.
        /// </summary>
        private void TrackDevices(TcpClient client, NetworkStream stream)
        {
            int sentVersion = -1;
            while (true)
            {
                string list;
                lock (mStateLock)
                {
                    while (sentVersion == mStateVersion)
                    {
                        Monitor.Wait(mStateLock, 500);
                        if (mIsStopped || (client.Client.Poll(0, SelectMode.SelectRead) && client.Client.Available == 0))
                        {
                            return;
                        }
                    }
                    sentVersion = mStateVersion;
                    list = DeviceList(mState);
                }
                WriteHex(stream, list);
            }
        }

        /// <summary>
        /// The state in state.txt, or the last one read while the file is being written.
        /// </summary>
        private string CurrentState()
        {
            string state = Phone.ReadState();
            return state == "" ? mState : state;
        }

        private string DeviceList(string state)
        {
            return state == null ? "" : Phone.Serial + "\t" + state + "\n";
        }

        /// <summary>
        /// Answers OKAY when the phone is present, authorized and has the serial (any serial when null).
        /// </summary>
        private bool CheckDevice(NetworkStream stream, string serial)
        {
            string state = CurrentState();
            if (state == null || (serial != null && serial != Phone.Serial))
            {
                Fail(stream, serial == null ? "no devices/emulators found" : "device '" + serial + "' not found");
                return false;
            }
            if (state != "device")
            {
                Fail(stream, state == "unauthorized" ? "device unauthorized.\nPlease check the confirmation dialog on your device." : "device offline");
                return false;
            }
            Okay(stream);
            return true;
        }

        private void ServeDevice(NetworkStream stream, string service)
        {
            Console.WriteLine("<- " + service);
            if (service.StartsWith("shell:") && service.Length > "shell:".Length)
            {
                Okay(stream);
                byte[] output = Encoding.UTF8.GetBytes(Phone.Shell(service.Substring("shell:".Length)));
                stream.Write(output, 0, output.Length);
            }
            else if (service == "sync:")
            {
                Okay(stream);
                ServeSync(stream);
            }
            else
            {
                Fail(stream, "unknown service " + service);
            }
        }

        /// <summary>
        /// forward:tcp:a;tcp:b is noted and granted. When the phone helper app listens on b
        /// (daemon.txt), the local port a is opened and its connections are answered by the helper
        /// app, which echoes what it gets; otherwise nothing answers and no local port is opened.
        /// </summary>
        private void ServeSerial(NetworkStream stream, string request)
        {
            if (request.StartsWith("forward:tcp:"))
            {
                Console.WriteLine("forward " + request.Substring("forward:".Length));
                string[] ports = request.Substring("forward:tcp:".Length).Split(new string[] { ";tcp:" }, StringSplitOptions.None);
                if (ports.Length == 2 && ports[1] == Phone.HelperAppPort().ToString())
                {
                    TcpListener forward = new TcpListener(IPAddress.Loopback, int.Parse(ports[0]));
                    forward.Start();
                    mForwards.Add(forward);
                    new Thread(() => AnswerAsHelperApp(forward)) { IsBackground = true }.Start();
                }
                Okay(stream);
            }
            else
            {
                Fail(stream, "unknown host service");
            }
        }

        private void AnswerAsHelperApp(TcpListener forward)
        {
            try
            {
                while (true)
                {
                    TcpClient client = forward.AcceptTcpClient();
                    new Thread(() =>
                    {
                        using (client)
                        {
                            NetworkStream stream = client.GetStream();
                            byte[] buffer = new byte[4096];
                            int count;
                            while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                stream.Write(buffer, 0, count);
                            }
                        }
                    }) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
                // The server stopped.
            }
        }

        /// <summary>
        /// The sync protocol: requests are an id, a little-endian length and a path; STAT, LIST, SEND
        /// and RECV work on the phone's fs folder, QUIT ends.
        /// </summary>
        private void ServeSync(NetworkStream stream)
        {
            BinaryReader reader = new BinaryReader(stream);
            BinaryWriter writer = new BinaryWriter(stream);
            while (true)
            {
                string id = Encoding.ASCII.GetString(ReadExactly(reader, 4));
                string path = Encoding.UTF8.GetString(ReadExactly(reader, reader.ReadInt32()));
                Console.WriteLine("<- sync " + id + " " + path);
                switch (id)
                {
                    case "STAT":
                        {
                            string local = Phone.LocalPath(path);
                            writer.Write(Encoding.ASCII.GetBytes("STAT"));
                            if (local != null && Directory.Exists(local))
                            {
                                WriteStat(writer, 0x41ED, 4096, Directory.GetLastWriteTimeUtc(local));
                            }
                            else if (local != null && File.Exists(local))
                            {
                                WriteStat(writer, 0x81A4, (int)new FileInfo(local).Length, File.GetLastWriteTimeUtc(local));
                            }
                            else
                            {
                                writer.Write(new byte[12]);
                            }
                            break;
                        }
                    case "LIST":
                        {
                            string local = Phone.LocalPath(path);
                            if (local != null && Directory.Exists(local))
                            {
                                foreach (string entry in Directory.GetFileSystemEntries(local))
                                {
                                    bool isDir = Directory.Exists(entry);
                                    byte[] name = Encoding.UTF8.GetBytes(Path.GetFileName(entry));
                                    writer.Write(Encoding.ASCII.GetBytes("DENT"));
                                    WriteStat(writer, isDir ? 0x41ED : 0x81A4, isDir ? 4096 : (int)new FileInfo(entry).Length, File.GetLastWriteTimeUtc(entry));
                                    writer.Write(name.Length);
                                    writer.Write(name);
                                }
                            }
                            writer.Write(Encoding.ASCII.GetBytes("DONE"));
                            writer.Write(new byte[16]);
                            break;
                        }
                    case "SEND":
                        ReceiveFile(reader, writer, path.Substring(0, path.LastIndexOf(',') < 0 ? path.Length : path.LastIndexOf(',')));
                        break;
                    case "RECV":
                        SendFile(writer, path);
                        break;
                    default:
                        return;
                }
                writer.Flush();
            }
        }

        private void ReceiveFile(BinaryReader reader, BinaryWriter writer, string path)
        {
            MemoryStream data = new MemoryStream();
            while (true)
            {
                string id = Encoding.ASCII.GetString(ReadExactly(reader, 4));
                int length = reader.ReadInt32();
                if (id == "DONE")
                {
                    break;
                }
                if (id != "DATA" || length > SYNC_DATA_MAX)
                {
                    throw new IOException("bad sync packet " + id);
                }
                data.Write(ReadExactly(reader, length), 0, length);
            }
            string local = Phone.LocalPath(path);
            if (local == null || path.EndsWith("/"))
            {
                WriteSyncFail(writer, "couldn't create file: Is a directory");
                return;
            }
            lock (Phone)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(local));
                File.WriteAllBytes(local, data.ToArray());
            }
            writer.Write(Encoding.ASCII.GetBytes("OKAY"));
            writer.Write(0);
        }

        private void SendFile(BinaryWriter writer, string path)
        {
            string local = Phone.LocalPath(path);
            if (local == null || !File.Exists(local))
            {
                WriteSyncFail(writer, "No such file or directory");
                return;
            }
            byte[] data;
            lock (Phone)
            {
                data = File.ReadAllBytes(local);
            }
            for (int offset = 0; offset < data.Length; offset += SYNC_DATA_MAX)
            {
                int length = Math.Min(SYNC_DATA_MAX, data.Length - offset);
                writer.Write(Encoding.ASCII.GetBytes("DATA"));
                writer.Write(length);
                writer.Write(data, offset, length);
            }
            writer.Write(Encoding.ASCII.GetBytes("DONE"));
            writer.Write(0);
        }

        private static void WriteStat(BinaryWriter writer, int mode, int size, DateTime time)
        {
            writer.Write(mode);
            writer.Write(size);
            writer.Write((int)(time - new DateTime(1970, 1, 1)).TotalSeconds);
        }

        private static void WriteSyncFail(BinaryWriter writer, string message)
        {
            byte[] text = Encoding.UTF8.GetBytes(message);
            writer.Write(Encoding.ASCII.GetBytes("FAIL"));
            writer.Write(text.Length);
            writer.Write(text);
        }

        private static string ReadRequest(Stream stream)
        {
            int length = Convert.ToInt32(Encoding.ASCII.GetString(ReadExactly(stream, 4)), 16);
            return Encoding.UTF8.GetString(ReadExactly(stream, length));
        }

        private static byte[] ReadExactly(BinaryReader reader, int count)
        {
            return ReadExactly(reader.BaseStream, count);
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            byte[] data = new byte[count];
            int done = 0;
            while (done < count)
            {
                int read = stream.Read(data, done, count - done);
                if (read <= 0)
                {
                    throw new IOException("connection closed");
                }
                done += read;
            }
            return data;
        }

        private static void Okay(Stream stream)
        {
            stream.Write(Encoding.ASCII.GetBytes("OKAY"), 0, 4);
        }

        private static void Fail(Stream stream, string message)
        {
            stream.Write(Encoding.ASCII.GetBytes("FAIL"), 0, 4);
            WriteHex(stream, message);
        }

        private static void WriteHex(Stream stream, string text)
        {
            byte[] body = Encoding.UTF8.GetBytes(text);
            byte[] data = Encoding.ASCII.GetBytes(body.Length.ToString("x4"));
            stream.Write(data, 0, data.Length);
            stream.Write(body, 0, body.Length);
        }
    }
}
