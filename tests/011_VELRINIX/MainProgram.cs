using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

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
        private readonly Process mProcess;

        private readonly List<string> mLines = new List<string>();

        public MainProgram(int adbPort, string serverUrl)
        {
            Root = Path.Combine(Path.GetTempPath(), "t011_" + Guid.NewGuid().ToString("N"));
            string build = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "011_VELRINIX", "bin"));
            Copy(build, Root);
            BinDir = Path.Combine(Root, "Debug");
            if (Directory.Exists(Path.Combine(BinDir, "data")))
            {
                Directory.Delete(Path.Combine(BinDir, "data"), true);
            }
            File.WriteAllText(Path.Combine(BinDir, "VELRINIX.exe.config"),
                "<configuration><appSettings>"
                + "<add key=\"AdbPort\" value=\"" + adbPort + "\"/>"
                + "<add key=\"SampOutWebServiceUrl\" value=\"" + serverUrl + "SampOutWebService.asmx\"/>"
                + "<add key=\"upgradeServer\" value=\"" + serverUrl.Replace("http://", "") + "welralix/api/update/pubapi/checkupdate\"/>"
                + "<add key=\"UsbPhoneDirs\" value=\"\"/>"
                + "</appSettings></configuration>");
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

        public string Root { get; private set; }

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

        public void Dispose()
        {
            if (!mProcess.HasExited)
            {
                mProcess.Kill();
            }
            try
            {
                Directory.Delete(Root, true);
            }
            catch (IOException)
            {
            }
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

        private static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
            {
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            }
            foreach (string dir in Directory.GetDirectories(from))
            {
                Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
            }
        }
    }
}
