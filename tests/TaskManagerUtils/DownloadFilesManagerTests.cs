using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using TaskManagerUtils;
using Tests.Adb;
using Tools;
using Xunit;

namespace Tests.TaskManagerUtils
{
    /// <summary>
    /// The NewTask download queue against the web server stand-in's files.
    /// </summary>
    public class DownloadFilesManagerTests : IDisposable
    {
        private readonly string mRoot = Path.Combine(Path.GetTempPath(), "t034_" + Guid.NewGuid().ToString("N"));

        private readonly WebServer.Server mServer;

        private readonly DownloadFilesManager mManager = new DownloadFilesManager();

        /// <summary>
        /// "event id" lines in the order the queue raised them.
        /// </summary>
        private readonly List<string> mEvents = new List<string>();

        public DownloadFilesManagerTests()
        {
            Directory.CreateDirectory(Path.Combine(mRoot, "data", "files"));
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            mServer = WebServer.Server.Start(port, Path.Combine(mRoot, "data"));
            mManager.DownloadWaiting += (s, e) => Record("waiting", e.Task);
            mManager.DownloadSucceeded += (s, e) => Record("succeeded", e.Task);
            mManager.DownloadFailed += (s, e) => Record("failed", e.Task);
            mManager.DownloadPaused += (s, e) => Record("paused", e.Task);
        }

        public void Dispose()
        {
            mManager.Stop();
            mServer.Stop();
            Directory.Delete(mRoot, true);
        }

        private void Record(string name, NewTask task)
        {
            lock (mEvents)
            {
                mEvents.Add(name + " " + task.ID);
            }
        }

        private bool Has(string line)
        {
            lock (mEvents)
            {
                return mEvents.Contains(line);
            }
        }

        /// <summary>
        /// A file served at /files/name and a task downloading it to out/id with the given md5
        /// (the file's own when null).
        /// </summary>
        private NewTask Task(string id, string name, string md5 = null, NewTask.DownloadPriorityType priority = NewTask.DownloadPriorityType.Low)
        {
            string file = Path.Combine(mRoot, "data", "files", name);
            if (!File.Exists(file))
            {
                File.WriteAllText(file, "content of " + name);
            }
            NewTask task = new NewTask(id, md5 ?? MD5Helper.GetMd5OfFile(file), mServer.BaseUrl + "files/" + name, Path.Combine(mRoot, "out", id), false, NewTask.DownloadTaskType.Normal);
            task.PriorityType = priority;
            return task;
        }

        [Fact]
        public void HigherPriorityStartsFirstAndMd5IsChecked()
        {
            int testThread = Thread.CurrentThread.ManagedThreadId;
            List<string> started = new List<string>();
            mManager.Downloading += (s, e) =>
            {
                // Start() announces the tasks it starts on the calling thread, in the order started.
                if (Thread.CurrentThread.ManagedThreadId == testThread)
                {
                    e.Tasks.ForEach(t => started.Add(t.ID));
                }
            };
            List<NewTask> tasks = new List<NewTask>
            {
                Task("low", "a.bin"),
                Task("bad", "b.bin", "00000000000000000000000000000000"),
                Task("high", "a.bin", null, NewTask.DownloadPriorityType.High),
                Task("highest", "b.bin", null, NewTask.DownloadPriorityType.Highest),
            };
            mManager.AddTask(tasks);

            mManager.Start();

            Assert.Equal(new[] { "highest", "high", "low" }, started);
            Assert.True(TestPhone.WaitFor(() => Has("succeeded low") && Has("succeeded high") && Has("succeeded highest") && Has("failed bad")));
            Assert.Equal(NewTask.DownloadTaskStatus.DOWNLOAD_FAILED, tasks[1].DownloadStatus);
            Assert.False(File.Exists(tasks[1].FilePath));
            Assert.False(File.Exists(tasks[1].FilePath + ".tmp"));
            Assert.Equal("content of b.bin", File.ReadAllText(tasks[3].FilePath));
            Assert.Equal(100, tasks[3].DownloadProgres);

            // A file already there with the right md5 is not fetched again (the server has none).
            NewTask again = new NewTask("again", tasks[0].MD5, mServer.BaseUrl + "files/none.bin", Path.Combine(mRoot, "out", "again"), false, NewTask.DownloadTaskType.Normal);
            File.Copy(tasks[0].FilePath, again.FilePath);
            mManager.AddTask(again, true);
            Assert.True(TestPhone.WaitFor(() => Has("succeeded again")));
        }

        [Fact]
        public void PausedTaskWaitsUntilResumed()
        {
            NewTask task = Task("t1", "a.bin");
            mManager.AddTask(task);
            Assert.True(mManager.PauseTask("t1"));
            mManager.Start();
            Thread.Sleep(500);

            Assert.Equal(NewTask.DownloadTaskStatus.DOWNLOAD_PAUSE, task.DownloadStatus);
            Assert.False(File.Exists(task.FilePath));
            Assert.False(mManager.PauseTask("t1"));

            mManager.ResumeTask("t1");

            Assert.True(TestPhone.WaitFor(() => Has("succeeded t1")));
            Assert.Equal(new[] { "waiting t1", "paused t1", "waiting t1", "succeeded t1" }, mEvents);
            Assert.Same(task, mManager.RemoveTask("t1", true));
            Assert.False(File.Exists(task.FilePath));
        }
    }
}
