/*
 * Keeps a single shared worker that runs a pool of background threads, each repeatedly asking
 * TaskWorker for the next downloader task, running it, and waiting for it. When a download
 * succeeds, a ".lx" file is decrypted beside itself, the task moves to WaitingInstall, and its
 * size and time are added to running totals. Listeners get cloned task info through StatusChanged
 * and DownloadedSucceeded. Call SetDownloadThreadMaxCount before Start, because it is refused
 * while working; Stop ends the current tasks and lets the threads leave their loops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Diagnostics;
using System.Windows.Forms;
using System.Runtime.Remoting;

using Newtonsoft.Json;

using ClientUtils;
using Logger;
using System.Threading;
using Microsoft.Win32;

using WebDataType;
using System.Xml.Serialization;
using TaskManagerUtils;
using System.Windows;

namespace ClientUtils
{
    /// <summary>
    /// Its constructor is private, so the only instance is the one GetInstance creates.
    /// </summary>
    class DownloaderWorker
    {
        public delegate void StatusChangedEventHandler(object sender, List<AppTask> taskStatusList, bool isMustTrigger);
        public event StatusChangedEventHandler StatusChanged { add { mStatusChangedHandler = (StatusChangedEventHandler)Delegate.Combine(mStatusChangedHandler, value); } remove { mStatusChangedHandler = (StatusChangedEventHandler)Delegate.Remove(mStatusChangedHandler, value); } }

        public delegate void DownloadedSucceededEventHandler(object sender, AppTask task);
        public event DownloadedSucceededEventHandler DownloadedSucceeded { add { mDownloadedSucceededHandler = (DownloadedSucceededEventHandler)Delegate.Combine(mDownloadedSucceededHandler, value); } remove { mDownloadedSucceededHandler = (DownloadedSucceededEventHandler)Delegate.Remove(mDownloadedSucceededHandler, value); } }


        public long ReallySucceededSize { get { return mReallySucceededSize; } set { mReallySucceededSize = value; } }
        public long ReallySucceededTime { get { return mReallySucceededTime; } set { mReallySucceededTime = value; } }


        /// <summary>
        /// Start replaces the contents of this list, so a thread from an earlier Start that is
        /// still looping is no longer found here and exits through isCurrentWorker.
        /// </summary>
        List<Thread> mDownloadThreadList = new List<Thread>();
        int mDownloadThreadMaxCount = 2;
        /// <summary>
        /// Maps each running download thread's managed id to the task it is running, or to null
        /// while it is idle; Stop walks this to stop the active tasks.
        /// </summary>
        Dictionary<int, AppTask> mDownloadTaskDic = new Dictionary<int, AppTask>();
        Object mDownloadTaskDicLock = new Object();
        Object mReallySucceededSizeLock = new Object();
        Object mReallySucceededTimeLock = new Object();
        private DownloaderWorker()
        {
        }
        private static DownloaderWorker sInstance;
        private static Object sInstanceLock = new Object();
        public static DownloaderWorker GetInstance()
        {
            lock (sInstanceLock)
            {
                if (sInstance == null)
                {
                    sInstance = new DownloaderWorker();
                }
                return sInstance;
            }
        }
        /// <summary>
        /// Volatile so each download thread's loop sees a Stop from another thread without a lock.
        /// </summary>
        volatile bool mIsWorking = false;
        public void Start()
        {
            if (mIsWorking == false)
            {
                mIsWorking = true;
                // The totals restart from zero on every Start, so they cover only the current run.
                mReallySucceededSize = 0;
                mReallySucceededTime = 0;
                lock (mDownloadThreadList)
                {
                    mDownloadThreadList.Clear();
                    for (int i = 0; i < mDownloadThreadMaxCount; i++)
                    {
                        Thread d = new Thread(new ThreadStart(download));
                        mDownloadThreadList.Add(d);
                        d.Start();
                    }
                }
            }
        }
        public void Stop()
        {
            if (mIsWorking == true)
            {
                // Clearing the flag first means no thread takes a new task once the running ones
                // are stopped.
                mIsWorking = false;
                lock (mDownloadTaskDicLock)
                {
                    foreach (KeyValuePair<int, AppTask> item in mDownloadTaskDic)
                    {
                        AppTask t = item.Value;
                        if (t != null)
                        {
                            t.Stop();
                        }
                    }
                }
            }
        }

        long mReallySucceededSize = 0;
        long mReallySucceededTime = 0;
        DownloadedSucceededEventHandler mDownloadedSucceededHandler;
        StatusChangedEventHandler mStatusChangedHandler;
        private void download()
        {
            int managedThreadId = Thread.CurrentThread.ManagedThreadId;

            // Registers the thread with a null task before the loop, so the slot exists before the
            // first task is assigned.
            lock (mDownloadTaskDicLock)
            {
                if (!mDownloadTaskDic.ContainsKey(managedThreadId))
                {
                    mDownloadTaskDic.Add(managedThreadId, null);
                }
            }

            // The 300 ms sleep runs before every poll, so an idle thread asks TaskWorker for work
            // about three times a second.
            while (mIsWorking && isCurrentWorker())
            {
                Thread.Sleep(300);// 减少资源占用
                AppTask downloadTask = TaskWorker.GetInstance().GetNextTask(TaskWorker.TaskType.Downloader);
                // Both conditions are checked again because Stop or a new Start can happen while
                // GetNextTask is running.
                if (downloadTask != null && mIsWorking && isCurrentWorker())
                {
                    lock (mDownloadTaskDicLock)
                    {
                        mDownloadTaskDic[managedThreadId] = downloadTask;
                    }
                    downloadTask.IsTasking = true;
                    downloadTask.DownloadProgressChanged += new System.EventHandler(task_DownloadProgressChanged);
                    downloadTask.Start();
                    OnStatusChanged(downloadTask, true);


                    // A task that is already cancelled or sent back to waiting when Start returns
                    // is stopped at once; otherwise the thread blocks until it finishes.
                    if (downloadTask.TaskStatus == AppTask.TaskAllStatus.CancelDownload || downloadTask.TaskStatus == AppTask.TaskAllStatus.WaitingDownload)
                    {
                        downloadTask.Stop();
                    }
                    else
                    {
                        downloadTask.Join();
                    }
                    // Unhooked after the task ends, so a reused task object does not pile up
                    // progress handlers.
                    downloadTask.DownloadProgressChanged -= task_DownloadProgressChanged;
                    if (downloadTask.IsDownloadSucceed)
                    {
                        // Only a task still marked Downloading is promoted, so a successful task
                        // whose status was changed elsewhere keeps that status.
                        if (downloadTask.TaskStatus == AppTask.TaskAllStatus.Downloading)
                        {
                            if (downloadTask.AppSavePath.EndsWith(".lx", StringComparison.InvariantCultureIgnoreCase))
                            {
                                string src = downloadTask.AppSavePath;
                                // Removes the three-character ".lx" suffix, for example "a.apk.lx"
                                // becomes "a.apk"; if decryption fails, AppSavePath keeps pointing
                                // at the ".lx" file.
                                string dest = src.Substring(0, src.Length - 3);

                                if (EnciphermentUtils.EnciphermentUtils.DecryptData(src, dest))
                                {
                                    downloadTask.AppSavePath = dest;
                                }
                            }

                            downloadTask.TaskStatus = AppTask.TaskAllStatus.WaitingInstall;
                            lock (mReallySucceededSizeLock)
                            {
                                mReallySucceededSize += downloadTask.ReallyDownloadedSize;
                            }
                            lock (mReallySucceededTimeLock)
                            {
                                mReallySucceededTime += downloadTask.ReallyDownloadedTime;
                            }
                            OnDownloadedSucceeded(downloadTask);
                            Thread.Sleep(100);// 暂停100毫秒，因安装按钮状态改变的时候不能连续点击，否则该按钮会丢失它的中断能力，600毫秒容易让用户感受到响应慢，150毫秒容易导致点击按钮两次
                        }
                    }
                    else if (downloadTask.TaskStatus == AppTask.TaskAllStatus.Downloading)
                    {
                        downloadTask.TaskStatus = AppTask.TaskAllStatus.DownloadFailed;
                    }

                    downloadTask.IsTasking = false;

                    lock (mDownloadTaskDicLock)
                    {
                        // Sets the slot back to null so a later Stop does not stop a task this
                        // thread has already finished.
                        mDownloadTaskDic[managedThreadId] = null;
                    }
                    OnStatusChanged(downloadTask, true);
                }
            }

            // Removes the thread's slot once it has left the loop, so the dictionary holds only
            // live threads.
            lock (mDownloadTaskDicLock)
            {
                if (mDownloadTaskDic.ContainsKey(managedThreadId))
                {
                    mDownloadTaskDic.Remove(managedThreadId);
                }
            }
            Logger.Logger.GetLogger(this).Debug("下载“线程" + Thread.CurrentThread.ManagedThreadId + "”已退出");
        }

        /// <summary>
        /// Compares thread objects, not ids, so only threads created by the latest Start count as
        /// current.
        /// </summary>
        private bool isCurrentWorker()
        {
            lock (mDownloadThreadList)
            {
                return mDownloadThreadList.Contains(Thread.CurrentThread);
            }
        }

        /// <summary>
        /// Any progress event refreshes the full list of downloading or installing tasks and sends
        /// it with isMustTrigger false.
        /// </summary>
        void task_DownloadProgressChanged(object sender, EventArgs e)
        {
            List<AppTask> tList = ClientUtils.TaskWorker.GetInstance().GetDownloadingOrInstallingTaskList();
            OnStatusChanged(tList, false);
        }

        public bool SetDownloadThreadMaxCount(int count)
        {
            // Accepts 1 to 9 threads and only while stopped: for example 4 succeeds before Start,
            // while 10, 0, or any call after Start returns false.
            if (mIsWorking == false && count > 0 && count < 10)
            {
                mDownloadThreadMaxCount = count;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Sends a one-item list with a clone, so listeners see a snapshot and not the task the
        /// download thread keeps changing.
        /// </summary>
        protected void OnStatusChanged(AppTask task, bool isMustTrigger)
        {
            if (mStatusChangedHandler != null)
            {
                List<AppTask> ts = new List<AppTask>();
                ts.Add(task.CloneInfo());
                mStatusChangedHandler(this, ts, isMustTrigger);
            }
        }
        protected void OnStatusChanged(List<AppTask> taskStatusList, bool isMustTrigger)
        {
            if (mStatusChangedHandler != null)
            {
                mStatusChangedHandler(this, taskStatusList, isMustTrigger);
            }
        }
        /// <summary>
        /// Handlers get a clone taken after AppSavePath has been switched to the decrypted file.
        /// </summary>
        protected void OnDownloadedSucceeded(AppTask task)
        {
            if (mDownloadedSucceededHandler != null)
            {
                AppTask t = task.CloneInfo();
                mDownloadedSucceededHandler(this, t);
            }
        }
    }


}
