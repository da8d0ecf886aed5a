using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Tests.Adb;

namespace Tests.VELRINIX
{
    /// <summary>
    /// The main program started as a user starts it (mono VELRINIX.exe under the display the tests
    /// run with), from a copy of its build folder (the program in bin/, the upgrader's
    /// configuration beside it) whose settings point at the web server and adb stand-ins. The page
    /// stand-in takes page calls on standard input and writes the scripts sent to the page on
    /// standard output; the end of input closes the window.
    /// </summary>
    internal sealed class MainProgram : IDisposable
    {
        private Process mProcess;

        private readonly List<string> mLines = new List<string>();

        /// <param name="settings">more settings of the program, key=value ({PhoneDir} stands for the phone's folder)</param>
        public MainProgram(params string[] settings)
        {
            Root = Path.Combine(Path.GetTempPath(), "t011_" + Guid.NewGuid().ToString("N"));
            Phone = new TestPhone("device");
            TestPhone.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"), Path.Combine(Root, "server"));
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Server = WebServer.Server.Start(port, Path.Combine(Root, "server"));
            string serverUrl = Server.BaseUrl;
            string build = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "VELRINIX"));
            TestPhone.Copy(Path.Combine(build, "bin"), Path.Combine(Root, "bin"));
            TestPhone.Copy(Path.Combine(build, "AutoUpgrade"), Path.Combine(Root, "AutoUpgrade"));
            BinDir = Path.Combine(Root, "bin", "Debug");
            // What earlier runs of the build wrote is not part of it.
            foreach (string written in new string[] { Path.Combine(BinDir, "data"), Path.Combine(BinDir, "Log"), Path.Combine(Root, "bin", "Log") })
            {
                if (Directory.Exists(written))
                {
                    Directory.Delete(written, true);
                }
            }
            foreach (string written in new string[] { "TaskInfo.db", "SHistory.db", "local_usb_device_cache.velrinix" })
            {
                File.Delete(Path.Combine(BinDir, written));
            }
            string upgradeServer = "<add key=\"upgradeServer\" value=\"" + serverUrl.Replace("http://", "") + "welralix/api/update/pubapi/checkupdate\"/>";
            File.WriteAllText(Path.Combine(Root, "bin", "升级长风助手.exe.config"), "<configuration><appSettings>" + upgradeServer + "</appSettings></configuration>");
            File.WriteAllText(Path.Combine(BinDir, "VELRINIX.exe.config"),
                "<configuration><appSettings>" + upgradeServer
                + "<add key=\"AdbPort\" value=\"" + Phone.Port + "\"/>"
                + "<add key=\"SampOutWebServiceUrl\" value=\"" + serverUrl + "SampOutWebService.asmx\"/>"
                + "<add key=\"UsbPhoneDirs\" value=\"" + Phone.Dir + "\"/>"
                + "<add key=\"MobileLoginUrl\" value=\"" + serverUrl + "mobilelogin\"/>"
                + string.Concat(settings.Select(setting => "<add key=\"" + setting.Split('=')[0] + "\" value=\"" + setting.Substring(setting.IndexOf('=') + 1).Replace("{PhoneDir}", Phone.Dir) + "\"/>"))
                + "</appSettings></configuration>");
            Start();
        }

        /// <summary>
        /// Starts the program again in the same folder, once it has ended.
        /// </summary>
        public void Restart()
        {
            lock (mLines)
            {
                mLines.Clear();
            }
            Start();
        }

        /// <summary>
        /// Runs an X tool (xwininfo, xprop, xdotool) on the display the tests run with, and gives
        /// what it prints.
        /// </summary>
        public static string Tool(string program, string arguments)
        {
            ProcessStartInfo start = new ProcessStartInfo(program, arguments);
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            using (Process tool = Process.Start(start))
            {
                string output = tool.StandardOutput.ReadToEnd();
                tool.WaitForExit();
                return output.Trim();
            }
        }

        /// <summary>
        /// Writes folder/package.apk, an app package both the program (its binary manifest) and the
        /// adb stand-in's phone (its AndroidManifest.txt) read, and gives its path.
        /// </summary>
        public static string Apk(string folder, string package)
        {
            string apk = Path.Combine(folder, package + ".apk");
            using (ZipArchive zip = new ZipArchive(File.Create(apk), ZipArchiveMode.Create))
            {
                byte[] manifest = Tests.ClientUtils.CustomAppManagerTests.Manifest(package, "2.0", package, "res/icon.png");
                using (Stream entry = zip.CreateEntry("AndroidManifest.xml").Open())
                {
                    entry.Write(manifest, 0, manifest.Length);
                }
                using (StreamWriter entry = new StreamWriter(zip.CreateEntry("AndroidManifest.txt").Open()))
                {
                    entry.Write("package=" + package + "\nversionName=2.0\n");
                }
            }
            return apk;
        }

        public string Root { get; private set; }

        public TestPhone Phone { get; private set; }

        public WebServer.Server Server { get; private set; }

        public string BinDir { get; private set; }

        /// <summary>
        /// One click on the page: ["Method", args...]; returns what the method returned.
        /// </summary>
        public string Call(string pageCall)
        {
            int answers = Lines().Count(l => l.StartsWith("=> "));
            mProcess.StandardInput.WriteLine(pageCall);
            mProcess.StandardInput.Flush();
            WaitFor(lines => lines.Count(l => l.StartsWith("=> ")) > answers);
            return Lines().Where(l => l.StartsWith("=> ")).ElementAt(answers).Substring(3);
        }

        /// <summary>
        /// Types a line on the page without waiting for its answer (a call that opens a dialog, an
        /// address the page requests).
        /// </summary>
        public void Send(string line)
        {
            mProcess.StandardInput.WriteLine(line);
            mProcess.StandardInput.Flush();
        }

        /// <summary>
        /// Waits up to 60 s for a script sent to the page that contains the text, and returns it.
        /// </summary>
        public string WaitForScript(string text)
        {
            WaitFor(lines => lines.Any(l => l.StartsWith("js: ") && l.Contains(text)));
            return Lines().First(l => l.StartsWith("js: ") && l.Contains(text));
        }

        public List<string> Lines()
        {
            lock (mLines)
            {
                return new List<string>(mLines);
            }
        }

        /// <summary>
        /// Closes the page's input, as closing the page does, and waits for the program to end.
        /// </summary>
        public bool Close()
        {
            mProcess.StandardInput.Close();
            return mProcess.WaitForExit(60000);
        }

        /// <summary>
        /// Ends the program and what it started from its folder (the upgrader), and the stand-ins.
        /// </summary>
        public void Dispose()
        {
            if (!mProcess.HasExited)
            {
                mProcess.Kill();
            }
            foreach (Process process in Process.GetProcesses())
            {
                string commandLine = Path.Combine("/proc", process.Id.ToString(), "cmdline");
                if (File.Exists(commandLine) && File.ReadAllText(commandLine).Contains(Root))
                {
                    process.Kill();
                }
            }
            Server.Stop();
            Phone.Dispose();
            try
            {
                Directory.Delete(Root, true);
            }
            catch (IOException)
            {
            }
        }

        private void Start()
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(BinDir, "VELRINIX.exe") + "\"");
            start.WorkingDirectory = BinDir;
            start.UseShellExecute = false;
            start.RedirectStandardInput = true;
            start.RedirectStandardOutput = true;
            mProcess = Process.Start(start);
            mProcess.OutputDataReceived += (sender, e) =>
            {
                if (e.Data != null)
                {
                    lock (mLines)
                    {
                        mLines.Add(e.Data);
                    }
                }
            };
            mProcess.BeginOutputReadLine();
        }

        private void WaitFor(Func<List<string>, bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(60);
            while (!condition(Lines()))
            {
                if (DateTime.Now > end || mProcess.HasExited)
                {
                    throw new TimeoutException("program output:\n" + string.Join("\n", Lines()));
                }
                Thread.Sleep(50);
            }
        }
    }
}
