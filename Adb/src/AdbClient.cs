using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Adb
{
    /// <summary>
    /// Client of the adb server on 127.0.0.1:AdbPort for one device: shell commands, file push and
    /// pull, app install and uninstall, port forwarding. Each request is text led by its length as four
    /// hex digits; the server answers "OKAY", or "FAIL" with a message led by its length the same way.
    /// A device request first picks the device with host:transport:serial on the same connection. File
    /// transfers speak the sync protocol, whose packets are a four-letter id and a little-endian 32-bit
    /// length or value.
    /// </summary>
    public class AdbClient
    {
        /// <summary>
        /// Port of the adb server, for this client and for NewAdbDeviceWatcher (RedefineAdbPort sets it).
        /// </summary>
        public static int AdbPort = int.Parse(ConfigurationManager.AppSettings["AdbPort"] ?? "5037");

        /// <summary>
        /// The adb program that RecoverAdb starts when no server answers: a path, or a name looked up
        /// beside this program and on the PATH.
        /// </summary>
        public static string AdbPath = ConfigurationManager.AppSettings["AdbPath"] ?? "adb";

        /// <summary>
        /// Timeout of new clients in ms.
        /// </summary>
        public static int DefaultTimeout = 60000;

        /// <summary>
        /// Where Install puts the package for "pm install" to read.
        /// </summary>
        public const string TempFolder = "/data/local/tmp/";

        private const string ADB_HOST = "127.0.0.1";
        private const int SYNC_DATA_MAX = 64 * 1024;
        /// <summary>
        /// A regular file readable by all (0100644), as "SEND" wants it.
        /// </summary>
        private const int SYNC_FILE_MODE = 33188;
        private const int START_SERVER_TIMEOUT = 10000;

        private static readonly object sCommandLock = new object();
        private static int sBatchModeCount;

        public AdbClient(AdbDevice device)
        {
            Device = device;
            Timeout = DefaultTimeout;
        }

        public AdbDevice Device { get; private set; }

        /// <summary>
        /// How long in ms one wait for the server or the phone may take before an operation gives
        /// AdbErrno.TIMEOUT.
        /// </summary>
        public int Timeout { get; set; }

        /// <summary>
        /// Starts batch mode, in which several phones are served at once: a command then waits only for
        /// other commands to the same device. Outside batch mode all commands go one at a time. Calls
        /// nest, each one closed by EndBatchMode.
        /// </summary>
        public static void BeginBatchMode()
        {
            Interlocked.Increment(ref sBatchModeCount);
        }

        public static void EndBatchMode()
        {
            Interlocked.Decrement(ref sBatchModeCount);
        }

        /// <summary>
        /// Brings the adb server back: when it does not answer host:version, starts the program
        /// AdbPath with "start-server" on AdbPort and asks again. True when the server answers.
        /// </summary>
        public static bool RecoverAdb()
        {
            int version;
            if (GetVersion(out version) == AdbErrno.OK)
            {
                return true;
            }
            string program = FindProgram(AdbPath);
            if (program == null)
            {
                Logger.Logger.GetLogger(typeof(AdbClient)).Debug("No adb server answers and no adb program is found: " + AdbPath);
                return false;
            }
            try
            {
                ProcessStartInfo info = new ProcessStartInfo(program, "-P " + AdbPort + " start-server");
                info.UseShellExecute = false;
                info.CreateNoWindow = true;
                using (Process process = Process.Start(info))
                {
                    process.WaitForExit(START_SERVER_TIMEOUT);
                }
            }
            catch (Exception e)
            {
                Logger.Logger.GetLogger(typeof(AdbClient)).Error("Starting the adb server failed: " + program, e);
                return false;
            }
            return GetVersion(out version) == AdbErrno.OK;
        }

        /// <summary>
        /// host:version: the server's protocol version.
        /// </summary>
        public static AdbErrno GetVersion(out int version)
        {
            string reply;
            AdbErrno errno = HostQuery("host:version", out reply);
            version = errno == AdbErrno.OK ? int.Parse(reply, NumberStyles.HexNumber, CultureInfo.InvariantCulture) : 0;
            return errno;
        }

        /// <summary>
        /// host:devices: the devices the server lists as device, offline or unauthorized.
        /// </summary>
        public static AdbErrno GetDevices(out List<AdbDevice> devices)
        {
            devices = new List<AdbDevice>();
            string reply;
            AdbErrno errno = HostQuery("host:devices", out reply);
            if (errno != AdbErrno.OK)
            {
                return errno;
            }
            foreach (string line in reply.Split('\n'))
            {
                string[] parameters = line.Trim().Split('\t');
                if (parameters.Length != 2)
                {
                    continue;
                }
                switch (parameters[1])
                {
                    case "device":
                        devices.Add(new AdbDevice(parameters[0], AdbDevice.DeviceState.ONLINE));
                        break;
                    case "offline":
                        devices.Add(new AdbDevice(parameters[0], AdbDevice.DeviceState.OFFLINE));
                        break;
                    case "unauthorized":
                        devices.Add(new AdbDevice(parameters[0], AdbDevice.DeviceState.UNAUTHORIZED));
                        break;
                }
            }
            return errno;
        }

        /// <summary>
        /// shell:command: runs the command on the phone and gives what it printed.
        /// </summary>
        public AdbErrno ExecuteShell(string command, out string output)
        {
            string text = null;
            AdbErrno errno = RunOnDevice("shell:" + command, stream =>
            {
                MemoryStream buffer = new MemoryStream();
                stream.CopyTo(buffer);
                text = Encoding.UTF8.GetString(buffer.ToArray());
            });
            output = text;
            return errno;
        }

        /// <summary>
        /// Sends a local file to the phone (sync SEND, DATA, DONE).
        /// </summary>
        public AdbErrno Push(string localPath, string remotePath)
        {
            if (!File.Exists(localPath))
            {
                return AdbErrno.FILE_NOT_FOUND;
            }
            return RunOnDevice("sync:", stream =>
            {
                BinaryWriter writer = new BinaryWriter(stream);
                WriteSyncPacket(writer, "SEND", remotePath + "," + SYNC_FILE_MODE);
                using (FileStream file = File.OpenRead(localPath))
                {
                    byte[] buffer = new byte[SYNC_DATA_MAX];
                    int read;
                    while ((read = file.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        writer.Write(Encoding.ASCII.GetBytes("DATA"));
                        writer.Write(read);
                        writer.Write(buffer, 0, read);
                    }
                }
                writer.Write(Encoding.ASCII.GetBytes("DONE"));
                writer.Write((int)(File.GetLastWriteTimeUtc(localPath) - new DateTime(1970, 1, 1)).TotalSeconds);
                writer.Flush();
                ReadSyncReply(stream);
                WriteSyncPacket(writer, "QUIT", "");
            });
        }

        /// <summary>
        /// Fetches a file from the phone (sync RECV). A failed transfer leaves no local file.
        /// </summary>
        public AdbErrno Pull(string remotePath, string localPath)
        {
            bool isCreated = false;
            AdbErrno errno = RunOnDevice("sync:", stream =>
            {
                BinaryWriter writer = new BinaryWriter(stream);
                WriteSyncPacket(writer, "RECV", remotePath);
                using (FileStream file = File.Create(localPath))
                {
                    isCreated = true;
                    while (true)
                    {
                        string id = Encoding.ASCII.GetString(ReadExactly(stream, 4));
                        int length = BitConverter.ToInt32(ReadExactly(stream, 4), 0);
                        if (id == "DONE")
                        {
                            break;
                        }
                        byte[] data = ReadExactly(stream, length);
                        if (id != "DATA")
                        {
                            throw new AdbFailException(AdbErrno.FAILED, id + " " + Encoding.UTF8.GetString(data));
                        }
                        file.Write(data, 0, length);
                    }
                }
                WriteSyncPacket(writer, "QUIT", "");
            });
            if (errno != AdbErrno.OK && isCreated)
            {
                File.Delete(localPath);
            }
            return errno;
        }

        /// <summary>
        /// Installs an APK: pushes it to TempFolder and runs "pm install options path" on it. Gives
        /// AdbErrno.OK on success, the InstallErrno of a "Failure [CODE]" answer, another AdbErrno when
        /// the transfer or the command fails, or pm's own text when it is neither.
        /// </summary>
        public object Install(string apkPath, string options)
        {
            if (!File.Exists(apkPath))
            {
                return AdbErrno.FILE_NOT_FOUND;
            }
            string remotePath = TempFolder + Path.GetFileName(apkPath);
            AdbErrno errno = Push(apkPath, remotePath);
            if (errno != AdbErrno.OK)
            {
                return errno;
            }
            string output;
            errno = ExecuteShell("pm install " + (string.IsNullOrEmpty(options) ? "" : options + " ") + "\"" + remotePath + "\"", out output);
            string rmOutput;
            ExecuteShell("rm \"" + remotePath + "\"", out rmOutput);
            if (errno != AdbErrno.OK)
            {
                return errno;
            }
            if (IsSuccess(output))
            {
                return AdbErrno.OK;
            }
            Match failure = Regex.Match(output, @"Failure \[(\w+)");
            if (failure.Success && Enum.IsDefined(typeof(InstallErrno), failure.Groups[1].Value))
            {
                return Enum.Parse(typeof(InstallErrno), failure.Groups[1].Value);
            }
            Logger.Logger.GetLogger(this).Info("pm install: " + output);
            return output.Trim();
        }

        /// <summary>
        /// Removes an app with "pm uninstall"; FAILED when pm does not answer Success.
        /// </summary>
        public AdbErrno Uninstall(string packageName)
        {
            string output;
            AdbErrno errno = ExecuteShell("pm uninstall " + packageName, out output);
            if (errno == AdbErrno.OK && !IsSuccess(output))
            {
                Logger.Logger.GetLogger(this).Info("pm uninstall " + packageName + ": " + output);
                return AdbErrno.FAILED;
            }
            return errno;
        }

        /// <summary>
        /// Forwards the local TCP port to a TCP port on the phone (host-serial:serial:forward).
        /// </summary>
        public AdbErrno Forward(int localPort, int remotePort)
        {
            if (Device.IsRemoved)
            {
                return AdbErrno.DEVICE_NOT_FOUND;
            }
            lock (CommandLock)
            {
                return Connect(Timeout, stream =>
                {
                    WriteRequest(stream, "host-serial:" + Device.SerialNumber + ":forward:tcp:" + localPort + ";tcp:" + remotePort);
                    ReadStatus(stream, AdbErrno.DEVICE_NOT_FOUND);
                    ReadStatus(stream, AdbErrno.FAILED);
                });
            }
        }

        private object CommandLock
        {
            get { return sBatchModeCount > 0 ? Device.mCommandLock : sCommandLock; }
        }

        private static bool IsSuccess(string output)
        {
            return Regex.IsMatch(output, @"^Success\s*$", RegexOptions.Multiline);
        }

        /// <summary>
        /// Picks the device, asks for the service and, once it is granted, runs the exchange.
        /// </summary>
        private AdbErrno RunOnDevice(string service, Action<NetworkStream> exchange)
        {
            if (Device.IsRemoved)
            {
                return AdbErrno.DEVICE_NOT_FOUND;
            }
            lock (CommandLock)
            {
                return Connect(Timeout, stream =>
                {
                    WriteRequest(stream, "host:transport:" + Device.SerialNumber);
                    ReadStatus(stream, AdbErrno.DEVICE_NOT_FOUND);
                    WriteRequest(stream, service);
                    ReadStatus(stream, AdbErrno.FAILED);
                    exchange(stream);
                });
            }
        }

        private static AdbErrno HostQuery(string request, out string reply)
        {
            string text = null;
            AdbErrno errno = Connect(DefaultTimeout, stream =>
            {
                WriteRequest(stream, request);
                ReadStatus(stream, AdbErrno.FAILED);
                text = ReadHexString(stream);
            });
            reply = text;
            return errno;
        }

        /// <summary>
        /// Connects to the server, runs the exchange and turns the ways it fails into an AdbErrno.
        /// </summary>
        private static AdbErrno Connect(int timeout, Action<NetworkStream> exchange)
        {
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    client.ReceiveTimeout = timeout;
                    client.SendTimeout = timeout;
                    try
                    {
                        client.Connect(ADB_HOST, AdbPort);
                    }
                    catch (SocketException e)
                    {
                        Logger.Logger.GetLogger(typeof(AdbClient)).Debug("No adb server on port " + AdbPort + ": " + e.Message);
                        return AdbErrno.CONNECT_FAILED;
                    }
                    exchange(client.GetStream());
                    return AdbErrno.OK;
                }
            }
            catch (AdbFailException e)
            {
                Logger.Logger.GetLogger(typeof(AdbClient)).Info("adb: " + e.Message);
                return e.Errno;
            }
            catch (IOException e)
            {
                SocketException se = e.InnerException as SocketException;
                if (se != null && (se.SocketErrorCode == SocketError.TimedOut || se.SocketErrorCode == SocketError.WouldBlock))
                {
                    return AdbErrno.TIMEOUT;
                }
                Logger.Logger.GetLogger(typeof(AdbClient)).Info("adb connection failed", e);
                return AdbErrno.FAILED;
            }
            catch (FormatException e)
            {
                Logger.Logger.GetLogger(typeof(AdbClient)).Info("adb reply is not a length", e);
                return AdbErrno.FAILED;
            }
        }

        private static void WriteRequest(Stream stream, string request)
        {
            byte[] body = Encoding.UTF8.GetBytes(request);
            byte[] head = Encoding.ASCII.GetBytes(body.Length.ToString("x4"));
            stream.Write(head, 0, head.Length);
            stream.Write(body, 0, body.Length);
        }

        /// <summary>
        /// Reads OKAY, or throws with the message of a FAIL.
        /// </summary>
        private static void ReadStatus(Stream stream, AdbErrno errnoOnFail)
        {
            string status = Encoding.ASCII.GetString(ReadExactly(stream, 4));
            if (status != "OKAY")
            {
                throw new AdbFailException(errnoOnFail, status == "FAIL" ? ReadHexString(stream) : "unexpected reply " + status);
            }
        }

        private static string ReadHexString(Stream stream)
        {
            int length = int.Parse(Encoding.ASCII.GetString(ReadExactly(stream, 4)), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return Encoding.UTF8.GetString(ReadExactly(stream, length));
        }

        private static void WriteSyncPacket(BinaryWriter writer, string id, string path)
        {
            byte[] body = Encoding.UTF8.GetBytes(path);
            writer.Write(Encoding.ASCII.GetBytes(id));
            writer.Write(body.Length);
            writer.Write(body);
            writer.Flush();
        }

        /// <summary>
        /// Reads the answer to a finished SEND: OKAY, or FAIL with a message.
        /// </summary>
        private static void ReadSyncReply(Stream stream)
        {
            string id = Encoding.ASCII.GetString(ReadExactly(stream, 4));
            int length = BitConverter.ToInt32(ReadExactly(stream, 4), 0);
            if (id != "OKAY")
            {
                throw new AdbFailException(AdbErrno.FAILED, id + " " + Encoding.UTF8.GetString(ReadExactly(stream, length)));
            }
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
                    throw new EndOfStreamException("The adb server closed the connection.");
                }
                done += read;
            }
            return data;
        }

        private static string FindProgram(string name)
        {
            if (name.IndexOfAny(new char[] { '/', '\\' }) >= 0)
            {
                return File.Exists(name) ? name : null;
            }
            List<string> folders = new List<string> { AppDomain.CurrentDomain.BaseDirectory };
            folders.AddRange((Environment.GetEnvironmentVariable("PATH") ?? "").Split(Path.PathSeparator));
            foreach (string folder in folders)
            {
                foreach (string file in new string[] { name, name + ".exe" })
                {
                    try
                    {
                        string path = Path.Combine(folder, file);
                        if (File.Exists(path))
                        {
                            return path;
                        }
                    }
                    catch (ArgumentException)
                    {
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// A refusal from the server or the phone, carried to Connect with the AdbErrno it stands for.
        /// </summary>
        private class AdbFailException : Exception
        {
            public AdbFailException(AdbErrno errno, string message)
                : base(message)
            {
                Errno = errno;
            }

            public AdbErrno Errno { get; private set; }
        }
    }
}
