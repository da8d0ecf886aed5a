/*
 * Wraps one application package's download as a task: it holds the package metadata and save path,
 * creates a DownloadTask on the first Start, and copies that task's events into locked progress,
 * speed and byte-count properties. Start attaches the handlers and launches the download, while
 * Stop asks it to halt and Join waits for it; both act only while the task is marked working. When
 * the DownloadTask reports that it has stopped, the handlers are detached and the current
 * really-downloaded size becomes the base for the next run, so byte counts carry across restarts
 * until a breakpoint cleanup resets them. Init refills the metadata only while no run is in
 * progress.
 */
using System;
using Tools;
using System.Net;
using Logger;
using System.IO;

namespace ClientUtils
{
    /// <summary>
    /// 应用程序任务
    /// </summary>
    public class AppTask
    {
        /// <summary>
        /// Lifecycle states of a task; within this class the only assignment is in init(), which
        /// resets TaskStatus to Init.
        /// </summary>
        public enum TaskAllStatus
        {
            //程序初始化完成之后的状态
            Init = 0,//初始状态
            WaitingDownload = 1,//等待下载
            Downloading = 2,//正在下载
            DownloadFailed = 3,//下载失败
            WaitingInstall = 4, //等待安装
            Installing = 5, //正在安装
            InstallSucceeded = 6,//安装成功
            InstallFailed = 7,//安装失败
            CancelDownload = 8,//取消下载
            CancelInstall = 9,//取消安装
            ReAddTask = 10,//重添任务
            InvalidTask = 11,//非法任务
            NetworkError = 12,//网络错误
            NoMatch = 13,  //机型不匹配
        }


        /// <summary>
        /// Each counter below has its own lock object, so a reader of one value never waits on a
        /// writer of another; the event handlers further down also take these locks directly when
        /// they write the backing fields.
        /// </summary>
        private object mAlreadyDownloadedSizeLock = new object();//AlreadyDownloadedSize的同步锁     Added by 2010-12-03
        private object mReallyDownloadedSizeLock = new object();//ReallyDownloadedSize的同步锁     Added by 2010-12-07
        private object mReallyDownloadedTimeLock = new object();//ReallyDownloadedTime的同步锁       Added by 2011-01-08
        private object mDownloadProgresLock = new object();//DownloadProgres的同步锁               Added by 2010-12-03
        private object mInstallProgressLock = new object();//InstallProgress的同步锁               Added by 2010-12-03
        private object mDownloadSpeedLock = new object();//DownloadSpeed的同步锁               Added by 2010-12-07

        /// <summary>
        /// Raised through OnDownloadProgressChanged after every ProgressChanged callback, once
        /// AlreadyDownloadedSize and the percentage have been updated, on the same thread that
        /// delivered the callback.
        /// </summary>
        internal event EventHandler DownloadProgressChanged;

        /// <summary>
        /// 网络代理信息，可选参数
        /// </summary>
        public WebProxy Proxy { get; set; }

        /// <summary>
        /// 待释放资源的默认标示(应用程序的包名)
        /// </summary>
        public string PackageName { get; internal set; }

        /// <summary>
        /// 应用程序的名称
        /// </summary>
        public string AppName { get; internal set; }

        /// <summary>
        /// 应用程序的版本号
        /// </summary>
        public string AppVersion { get; internal set; }

        /// <summary>
        /// 当AppInfo为一个待释放的资源信息时，该字段表示该资源对规则的适应信息
        /// </summary>
        public string TemplateId { get; internal set; }

        /// <summary>
        /// 当AppInfo为一个订购信息时，该字段表示订购信息对应的资源Id
        /// </summary>
        internal string AppIdForOrder { get; set; }

        /// <summary>
        /// 应用程序的大小
        /// </summary>
        public long AppSize { get; internal set; }

        /// <summary>
        /// 应用程序的md5编码值
        /// </summary>
        internal string AppMD5 { get; set; }

        /// <summary>
        /// 应用程序下载URL
        /// </summary>
        internal string AppURL { get; set; }

        /// <summary>
        /// 表示应用程序的存储路径 ， 保存锁定格式，只读即可
        /// </summary>
        public string AppSavePath { get; internal set; }

        /// <summary>
        /// 任务状态，保存锁定格式，只读即可
        /// </summary>
        public TaskAllStatus TaskStatus { get; internal set; }

        /// <summary>
        /// 错误信息，保存锁定格式，只读即可
        /// </summary>
        public string ErrorInfo { get; internal set; }
        /// <summary>
        /// 已经下载的大小，ON THE LOCK[mAlreadyDownloadedSize, mAlreadyDownloadedSizeLock]
        /// </summary>
        public long AlreadyDownloadedSize
        {
            get
            {
                // Reads and writes share one lock, so a 64-bit value is never seen half-written,
                // even on a 32-bit runtime where long access is not atomic.
                lock (mAlreadyDownloadedSizeLock)
                {
                    return mAlreadyDownloadedSize;
                }
            }
            internal set
            {
                lock (mAlreadyDownloadedSizeLock)
                {
                    mAlreadyDownloadedSize = value;
                }
            }
        }
        private long mAlreadyDownloadedSize;

        /// <summary>
        /// 实际下载的大小，ON THE LOCK[mReallyDownloadedSize, mReallyDownloadedSizeLock]
        /// </summary>
        internal long ReallyDownloadedSize
        {
            get
            {
                lock (mReallyDownloadedSizeLock)
                {
                    return mReallyDownloadedSize;
                }
            }
            // Within this class only CloneInfo writes through this setter; the download handlers
            // write mReallyDownloadedSize directly under the same lock.
            private set
            {
                lock (mReallyDownloadedSizeLock)
                {
                    mReallyDownloadedSize = value;
                }
            }
        }
        private long mReallyDownloadedSize;

        /// <summary>
        /// 实际下载的次数，不包括未成功的次数，ON THE LOCK[mReallyDownloadedTime, mReallyDownloadedTimeLock]
        /// </summary>
        internal long ReallyDownloadedTime
        {
            get
            {
                lock (mReallyDownloadedTimeLock)
                {
                    return mReallyDownloadedTime;
                }
            }
            // Written through this setter only by CloneInfo and by the stop handler, which adds
            // the DownloadTask's own count each time a run stops, so the value accumulates across
            // runs until a breakpoint cleanup zeroes it.
            private set
            {
                lock (mReallyDownloadedTimeLock)
                {
                    mReallyDownloadedTime = value;
                }
            }
        }
        private long mReallyDownloadedTime;

        /// <summary>
        /// 当前下载任务的下载进度，ON THE LOCK[mDownloadProgres, mDownloadProgresLock]
        /// </summary>
        public int DownloadProgres
        {
            get
            {
                lock (mDownloadProgresLock)
                {
                    return mDownloadProgres;
                }
            }
            set
            {
                lock (mDownloadProgresLock)
                {
                    // Values outside 0 to 100 are dropped without error, so setting 120 leaves the
                    // previous percentage in place; the progress handler skips this check by
                    // writing the field directly.
                    if (value >= 0 && value <= 100)
                    {
                        mDownloadProgres = value;
                    }
                }
            }
        }
        private int mDownloadProgres;

        /// <summary>
        /// 下载时的下载速度，ON THE LOCK[mDownloadSpeed, mDownloadSpeedLock]
        /// </summary>
        public double DownloadSpeed
        {
            get
            {
                lock (mDownloadSpeedLock)
                {
                    return mDownloadSpeed;
                }
            }
            internal set
            {
                lock (mDownloadSpeedLock)
                {
                    mDownloadSpeed = value;
                }
            }
        }
        private double mDownloadSpeed;

        /// <summary>
        /// 安装时的安装进度，秒表，ON THE LOCK[mInstallProgress, mInstallProgressLock]
        /// </summary>
        public int InstallProgress
        {
            get
            {
                lock (mInstallProgressLock)
                {
                    return mInstallProgress;
                }
            }
            // Unlike DownloadProgres, no range check is applied, so any int is stored.
            internal set
            {
                lock (mInstallProgressLock)
                {
                    mInstallProgress = value;
                }
            }
        }
        private int mInstallProgress;

        /// <summary>
        /// 该应用程序是否已经下载成功
        /// </summary>
        internal bool IsDownloadSucceed { get; private set; }

        /// <summary>
        /// 标识该任务是否已经入对队列任务，以此来避免同一个任务重复队列
        /// </summary>
        internal bool IsTasking { get; set; }

        /// <summary>
        /// 额外的通告消息，保存锁定格式无需任何处理
        /// </summary>
        internal string ExtraMessage { get; set; }

        /// <summary>
        /// Construction is internal, and every instance starts from init(): empty strings, Init
        /// status, no DownloadTask and not working.
        /// </summary>
        internal AppTask()
        {
            init();
        }

        /// <summary>
        /// 克隆，并非深度克隆
        /// </summary>
        /// <returns></returns>
        internal AppTask CloneInfo()
        {
            // Copies each property value into a fresh instance. The clone keeps the constructor's
            // null DownloadTask, false working flag and empty event list, and it does not receive
            // Proxy or mOriginalReallyDownloadSize, so if the clone is started its
            // really-downloaded total restarts from this run's bytes alone.
            AppTask clone = new AppTask();

            clone.AlreadyDownloadedSize = AlreadyDownloadedSize;
            clone.AppIdForOrder = AppIdForOrder;
            clone.AppMD5 = AppMD5;
            clone.AppName = AppName;
            clone.AppSavePath = AppSavePath;
            clone.AppSize = AppSize;
            clone.AppURL = AppURL;
            clone.AppVersion = AppVersion;
            clone.DownloadProgres = DownloadProgres;
            clone.DownloadSpeed = DownloadSpeed;
            clone.downloadTask = null;
            clone.ErrorInfo = ErrorInfo;
            clone.ExtraMessage = ExtraMessage;
            clone.InstallProgress = InstallProgress;
            clone.IsDownloadSucceed = IsDownloadSucceed;
            clone.IsTasking = IsTasking;
            clone.PackageName = PackageName;
            clone.ReallyDownloadedSize = ReallyDownloadedSize;
            clone.ReallyDownloadedTime = ReallyDownloadedTime;
            clone.TaskStatus = TaskStatus;
            clone.TemplateId = TemplateId;

            return clone;
        }

        /// <summary>
        /// Resets metadata and run state to empty defaults. PackageName, Proxy, ExtraMessage,
        /// DownloadSpeed, InstallProgress, AlreadyDownloadedSize and the really-downloaded counters
        /// are left as they were, so they keep their earlier values across a re-Init.
        /// </summary>
        private void init()
        {
            AppName = string.Empty;
            AppVersion = string.Empty;
            TemplateId = string.Empty;
            AppIdForOrder = string.Empty;
            TaskStatus = TaskAllStatus.Init;
            AppSize = 0;
            AppMD5 = string.Empty;
            AppURL = string.Empty;
            AppSavePath = string.Empty;
            ErrorInfo = string.Empty;
            IsDownloadSucceed = false;
            mIsWorking = false;
            // Dropping the DownloadTask means the next Start builds a new one from the current
            // URL, MD5 and save path instead of reusing the old target.
            downloadTask = null;
            mDownloadProgres = 0;
            IsTasking = false;
        }

        internal void Init(string appName, string templateId, string appIdForOrder, string packageName, string appVersion, string appMD5, string appURL, string appSavePath, long appSize)
        {
            // Ignored while a run is in progress, so the URL, MD5 and save path cannot change
            // under an active DownloadTask; Stop or Join must come first.
            if (mIsWorking)
            {
                return;
            }
            init();
            AppName = appName;
            TemplateId = templateId;
            AppIdForOrder = appIdForOrder;
            PackageName = packageName;
            AppVersion = appVersion;
            AppMD5 = appMD5;
            AppURL = appURL;
            AppSavePath = appSavePath;
            AppSize = appSize;
        }

        internal void Join()
        {
            // Waits only when the task was started and not yet stopped. After Stop, mIsWorking is
            // already false, so Join returns at once without waiting for the DownloadTask to
            // finish.
            if (!mIsWorking)
            {
                return;
            }
            if (downloadTask != null)
            {
                downloadTask.Join();
            }
            mIsWorking = false;
        }

        internal void Start()
        {
            // A second Start while running does nothing, which keeps the handlers below from being
            // subscribed twice.
            if (mIsWorking)
            {
                return;
            }
            mIsWorking = true;
            ErrorInfo = string.Empty;
            IsDownloadSucceed = false;
            // The DownloadTask is created once and reused across Stop and Start. Proxy is read
            // only at creation, so a proxy set afterwards takes effect only after Init clears the
            // task.
            if (downloadTask == null)
            {
                // For example, a save path of C:\apps\game.apk gives the file name game.apk and
                // the directory C:\apps.
                string fileName = Path.GetFileName(AppSavePath);
                string directoryPath = Path.GetDirectoryName(AppSavePath);
                downloadTask = new DownloadTask(fileName, AppMD5, AppURL, directoryPath);
                downloadTask.Proxy = Proxy;
            }
            // Handlers are attached on every Start and detached in
            // downloadTask_DownloadTaskStopped, so each run has a single subscription as long as
            // the stopped event fires between runs.
            downloadTask.ProgressChanged += new DownloadTask.ProgressChangedEventHandler(downloadTask_ProgressChangeEvent);
            downloadTask.DownloadSucceeded += new EventHandler<DownloadSucceededEventArgs>(downloadTask_DownloadSuccessed);
            downloadTask.DownloadFailed += new DownloadTask.DownloadFailedEventHandler(downloadTask_DownloadFailed);
            downloadTask.DownloadSpeed += new DownloadTask.DownloadSpeedEventHandler(downloadTask_DownloadSpeed);
            downloadTask.ReallyDownloadedChanged += new DownloadTask.ReallyDownloadedChangedEventHandler(downloadTask_ReallyDownloadedChanged);
            downloadTask.CleanUpBreakpoint += new EventHandler(downloadTask_CleanUpBreakpoint);
            downloadTask.DownloadTaskStopped += new EventHandler(downloadTask_DownloadTaskStopped);
            downloadTask.Start();
        }

        internal void Stop()
        {
            if (!mIsWorking)
            {
                return;
            }
            // mIsWorking is cleared before the stop request, so a Start or Init arriving right
            // after this line is accepted even while the DownloadTask is still winding down.
            mIsWorking = false;
            if (downloadTask != null)
            {
                downloadTask.Stop();
            }
        }

        protected void OnDownloadProgressChanged(EventArgs e)
        {
            // Subscribers run synchronously, on whichever thread delivered the progress callback.
            if (DownloadProgressChanged != null)
            {
                DownloadProgressChanged(this, e);
            }
        }

        void downloadTask_DownloadFailed(string errorMsg)
        {
            // Only the message and the success flag are recorded; TaskStatus is not changed here.
            ErrorInfo = errorMsg;
            IsDownloadSucceed = false;
        }

        void downloadTask_DownloadSuccessed(object sender, DownloadSucceededEventArgs e)
        {
            IsDownloadSucceed = true;
        }

        void downloadTask_ProgressChangeEvent(long already, long total)
        {
            // The percentage multiplies before it divides. For example, 512 of 2048 bytes gives
            // 51200 / 2048 = 25; dividing first would give 0. A total of 0 takes the else branch
            // and avoids division by zero.
            if (total != 0)
            {
                // The setter takes this same lock again, and C# monitors are re-entrant on one
                // thread, so the nested lock does not deadlock.
                lock (mAlreadyDownloadedSizeLock)
                {
                    AlreadyDownloadedSize = already;
                }
                lock (mDownloadProgresLock)
                {
                    mDownloadProgres = (int)(already * 100 / total);
                }
            }
            else
            {
                lock (mAlreadyDownloadedSizeLock)
                {
                    AlreadyDownloadedSize = 0;
                }
                mDownloadProgres = 0;
            }
            OnDownloadProgressChanged(new EventArgs());
        }

        void downloadTask_DownloadSpeed(double speed)
        {
            lock (mDownloadSpeedLock)
            {
                mDownloadSpeed = speed;
            }
        }

        void downloadTask_ReallyDownloadedChanged(long reallyDownloadedLength)
        {
            lock (mReallyDownloadedSizeLock)
            {
                // Adds this run's byte count to the base saved at the last stop. For example, 3000
                // bytes from an earlier run plus 500 so far in this run gives 3500.
                mReallyDownloadedSize = mOriginalReallyDownloadSize + reallyDownloadedLength;
            }
        }

        void downloadTask_CleanUpBreakpoint(object sender, EventArgs e)
        {
            // Fired when the DownloadTask discards its resume point; the base and both counters
            // are zeroed so the totals restart together with the file.
            mOriginalReallyDownloadSize = 0;
            mReallyDownloadedSize = 0;
            mReallyDownloadedTime = 0;
        }

        void downloadTask_DownloadTaskStopped(object sender, EventArgs e)
        {
            // The current total is saved as the next run's base before unsubscribing, so the next
            // run's ReallyDownloadedChanged adds to it.
            mOriginalReallyDownloadSize = mReallyDownloadedSize;
            if (downloadTask != null)
            {
                // Removing with a new delegate instance works because delegate equality compares
                // the target and method, so each handler added in Start is matched and removed.
                downloadTask.ProgressChanged -= new DownloadTask.ProgressChangedEventHandler(downloadTask_ProgressChangeEvent);
                downloadTask.DownloadSucceeded -= new EventHandler<DownloadSucceededEventArgs>(downloadTask_DownloadSuccessed);
                downloadTask.DownloadFailed -= new DownloadTask.DownloadFailedEventHandler(downloadTask_DownloadFailed);
                downloadTask.DownloadSpeed -= new DownloadTask.DownloadSpeedEventHandler(downloadTask_DownloadSpeed);
                downloadTask.ReallyDownloadedChanged -= new DownloadTask.ReallyDownloadedChangedEventHandler(downloadTask_ReallyDownloadedChanged);
                downloadTask.CleanUpBreakpoint -= new EventHandler(downloadTask_CleanUpBreakpoint);
                downloadTask.DownloadTaskStopped -= new EventHandler(downloadTask_DownloadTaskStopped);
                // Adds the count the DownloadTask kept for this run to the total carried across
                // runs.
                ReallyDownloadedTime += downloadTask.ReallyDownloadedTime;
            }
        }

        /// <summary>
        /// volatile so that a Start or Stop on one thread is seen by Join, Init or Stop on another;
        /// it only guards entry to those methods and does not serialize them.
        /// </summary>
        private volatile bool mIsWorking;
        private DownloadTask downloadTask;
        /// <summary>
        /// Really-downloaded bytes from runs that have already stopped; it is added to each new
        /// run's own count.
        /// </summary>
        private long mOriginalReallyDownloadSize;

    }
}
