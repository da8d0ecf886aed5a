using System;
using System.Collections.Generic;
using Tools;

using InstallerManagerUtils;
using TaskManagerUtils;
using MobileUtil2;

using SilentTaskUtils;
using TransferFilesManagerUtils;


namespace SilentUtils
{
    /// <summary>
    /// Process-wide coordinator: it downloads silent tasks, then either installs them or copies
    /// them to the SD card of the phone passed to Start.
    /// </summary>
    public class SilentManager
    {
        public event EventHandler<UpdatedOrderResultEventArgs> SilentOrderResult;

        private static SilentManager sInstance;
        private static object sInstanceLock = new object();

        IDownloadFilesManager mSilentDownloadFilesManager;
        IInstallerManager mInstallerManager;
        SilentTaskInfoManager mSilentTaskInfoManager;
        TransferFilesManager mTransferFilesManager;
        Mobile mMoblie;

        private SilentHistoryManager mSilentHistoryManager;
        private SilentManager()
        {
            //0 初始化静默历史记录
            string dbPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory,"SHistory.db");
            mSilentHistoryManager = new SilentHistoryManager(dbPath,"DB_PASSWORD_PLACEHOLDER");

            //1 静默下载管理器
            //安装静默下载的文件
            mSilentDownloadFilesManager = new DownloadFilesManager();

            //2 静默安装管理器
            mInstallerManager = InstallerManager.GetInstance();
            // Re-raises installer order results with this manager as the sender.
            mInstallerManager.SilentOrderResult += ((object sender, UpdatedOrderResultEventArgs e) =>
                {
                    if (this.SilentOrderResult != null)
                        this.SilentOrderResult(this, e);
                });
            // Records the install against the phone connected at that moment. With no phone or no
            // description, no history row is written.
            mInstallerManager.SilentInstallSucceeded += ((object sender, TaskArgs e) =>
                {
                    Mobile phone = mMoblie;
                    if (phone != null && phone.PhoneDes != null)
                    {
                        mSilentHistoryManager.AddInstalledApp(phone.PhoneDes.Imei, e.Task.TemplateId, e.Task.MD5);
                    }
                });

            //3 静默任务列表管理器
            mSilentTaskInfoManager = SilentTaskInfoManager.GetInstance();

            //4 移动文件管理
            mTransferFilesManager = TransferFilesManager.GetInstance();

            //添加任务
            mSilentDownloadFilesManager.DownloadSucceeded += ((object sender, TaskArgs e) =>
                {
                    // A successful download resets the retry counter that DownloadFailed uses.
                    e.Task.ErrorCount = 0;
                    mSilentTaskInfoManager.AddTask(e.Task);

                    // Only templates added since the last Init are acted on right away. Other
                    // downloaded tasks stay in the list until Start scans it.
                    if (e.Task != null && e.Task.Silent != null)
                    {
                        using (mSilentAppIdListLocker.ReadLock())
                        {
                            if (mSilentAppIdList.Contains(e.Task.TemplateId))
                            {
                                installOrMoveApp(e.Task);
                            }
                        }
                    }
                });
            // ErrorCount counts up from 0, so a task is resumed after its 1st, 2nd and 3rd
            // failures and left stopped after the 4th.
            mSilentDownloadFilesManager.DownloadFailed += ((object sender, TaskArgs e) =>
                {
                    e.Task.ErrorCount++;
                    if (e.Task.ErrorCount < 4)
                    {
                        mSilentDownloadFilesManager.ResumeTask(e.Task.ID);
                    }
                });
        }

        public void AddSilentTask(SilentTask task)
        {
            List<SilentTask> list = new List<SilentTask>();
            list.Add(task);
            AddSilentTask(list);
        }

        /// <summary>
        /// The template ids this session may act on. Downloaded tasks whose id is not listed here
        /// are never installed or moved.
        /// </summary>
        private List<string> mSilentAppIdList = new List<string>();
        private ReaderWriterObjectLocker mSilentAppIdListLocker = new ReaderWriterObjectLocker();
        public void AddSilentTask(List<SilentTask> tasks)
        {
            foreach (var task in tasks)
            {
                if (task != null)
                {
                    using (mSilentAppIdListLocker.WriteLock())
                    {
                        // Duplicate template ids are not added twice, but each task is still
                        // queued for download.
                        if (!mSilentAppIdList.Contains(task.TemplateId))
                        {
                            mSilentAppIdList.Add(task.TemplateId);
                        }
                    }

                    NewTask t = new NewTask(task.ID, task.MD5, task.URL
                        , task.FilePath, true, NewTask.DownloadTaskType.Standard);

                    t.PackageName = task.PackageName;
                    // Any type other than Android is labelled "iphone". installSilentApp compares
                    // this label to the phone type.
                    t.PhoneType = task.Type == SilentTask.AppType.Android ? "android" : "iphone";
                    t.IsMatch = true;
                    t.Cmd = task.Cmd;
                    t.TemplateId = task.TemplateId;
                    t.AppIdForOrder = task.AppIdForOrder;
                    t.IsCreateIcon = task.IsCreateIcon;
                    //增加静默属性
                    SilentInfo silent = new SilentInfo();
                    silent.IsOnlyDownload = task.IsOnlyDownload;
                    silent.IsInstall = task.IsInstall;
                    silent.IsSubmitOrder = task.IsSubmitOrder;
                    t.Silent = silent;

                    mSilentDownloadFilesManager.AddTask(t, true);
                }
            }
        }

        public void ClearSilentTaskList()
        {
            using (mSilentAppIdListLocker.WriteLock())
            {
                mSilentAppIdList.Clear();
            }
        }

        public void Destroy()
        {
            this.mSilentDownloadFilesManager.Stop();
            this.Stop();
        }

        /// <summary>
        /// Double-checked lazy creation. The first call builds the history database and subscribes
        /// to the download and installer events.
        /// </summary>
        public static SilentManager GetInstance()
        {
            if (sInstance == null)
            {
                lock (sInstanceLock)
                {
                    if (sInstance == null)
                        sInstance = new SilentManager();
                }
            }

            return sInstance;
        }

        public void Init(ClientTypeMode clientTypeMode)
        {
            //清理静默的安装列表，防止重复安装
            ClearSilentTaskList();
            mSilentDownloadFilesManager.Start();
            mInstallerManager.Init(clientTypeMode);
        }

        public void Start(Mobile mobile)
        {
            mMoblie = mobile;

            mTransferFilesManager.SetMoblie(mMoblie);
            mTransferFilesManager.Start();

            mInstallerManager.SetMobile(mobile);
            mInstallerManager.Start();
            AndroidMobile android = mobile as AndroidMobile;
            if (android != null)
            {
                // Subscribes first, then checks. If the SD card path is already known, the handler
                // is removed and the work runs now; if not, it runs when the full description
                // arrives. This way it runs only once.
                android.OnFullPhoneDesGot += androidMobile_OnFullPhoneDesGot;

                if (!string.IsNullOrEmpty(android.PhoneDes.SdCard))
                {
                    android.OnFullPhoneDesGot -= androidMobile_OnFullPhoneDesGot;
                    moveSilentAppToSdCard();
                    installSilentApp();
                }
            }
            else
            {
                // Phones that are not Android skip the SD card step and go straight to install.
                installSilentApp();
            }

        }

        void androidMobile_OnFullPhoneDesGot(object sender, EventArgs e)
        {
            // Uses the current phone rather than the sender, so an event from an older phone acts
            // on the latest one.
            Mobile phone = mMoblie;
            if (phone != null)
            {
                AndroidMobile android = phone as AndroidMobile;
                if (android != null)
                {
                    android.OnFullPhoneDesGot -= androidMobile_OnFullPhoneDesGot;
                }
                // The move runs for every phone; the SD card and Android checks happen inside
                // moveAppToMobile.
                moveSilentAppToSdCard();
                installSilentApp();
            }
        }

        public void Stop()
        {
            Logger.Logger.GetLogger("remove").Info("SilentManager stop InstallerManager");
            this.mInstallerManager.Stop();
            Logger.Logger.GetLogger("remove").Info("SilentManager stop TransferFilesManager");
            this.mTransferFilesManager.Stop();

            Logger.Logger.GetLogger("remove").Info("SilentManager stop");
        }

        public void SetInstalledString(string installedString)
        {
            mInstallerManager.SetInstalledString(installedString);
        }

        private void moveSilentAppToSdCard()
        {
            List<NewTask> tasks = mSilentTaskInfoManager.GetAllTaskList();
            if (tasks.Count != 0)
            {
                foreach (var task in tasks)
                {
                    if (task != null && task.Silent != null && task.Silent.IsOnlyDownload)
                    {
                        using (mSilentAppIdListLocker.ReadLock())
                        {
                            if (mSilentAppIdList.Contains(task.TemplateId))
                            {
                                moveAppToMobile(task);
                            }
                        }
                    }
                }
            }
        }

        private void installSilentApp()
        {
            List<NewTask> tasks = mSilentTaskInfoManager.GetAllTaskList();

            if (tasks.Count != 0)
            {
                foreach (var task in tasks)
                {
                    // Tasks marked only-download are skipped here; moveSilentAppToSdCard handles
                    // them instead.
                    if (task != null && task.Silent != null && !task.Silent.IsOnlyDownload)
                    {
                        using (mSilentAppIdListLocker.ReadLock())
                        {
                            if (mSilentAppIdList.Contains(task.TemplateId))
                            {
                                installSilentApp(task);
                            }
                        }
                    }
                }
            }
        }

        private void installOrMoveApp(NewTask task)
        {
            if (task.Silent.IsOnlyDownload)
            {
                moveAppToMobile(task);
                return;
            }

            installSilentApp(task);
        }

        private void installSilentApp(NewTask task)
        {
            // If IsInstall is false, nothing happens, whether install or move.
            if (task.Silent.IsInstall)
            {
                Mobile phone = mMoblie;
                if (phone != null && phone.Type != null)
                {
                    if (phone.Type.Equals(task.PhoneType, StringComparison.OrdinalIgnoreCase))
                    {
                        // PhoneDes is dereferenced without a null check, unlike in
                        // moveAppToMobile.
                        if (!mSilentHistoryManager.IsInstalledApp(phone.PhoneDes.Imei, task.TemplateId, task.MD5))
                        {
                            mInstallerManager.AddTask(task);
                        }
                    }
                }
            }
        }

        private void moveAppToMobile(NewTask task)
        {
            Mobile phone = mMoblie;
            if (phone != null && phone.Type != null && phone.PhoneDes != null &&
                !string.IsNullOrEmpty(phone.PhoneDes.SdCard) &&
                phone.Type.Equals("android", StringComparison.OrdinalIgnoreCase) &&
                task.PhoneType != null && task.PhoneType.Equals("android", StringComparison.OrdinalIgnoreCase))
            {
                string tDes = phone.PhoneDes.SdCard;

                if (!phone.PhoneDes.SdCard.EndsWith("/"))
                {
                    tDes = phone.PhoneDes.SdCard + "/";
                }

                // The file is named by md5, so two tasks with the same md5 go to the same path.
                // Example: "/sdcard" becomes "/sdcard/MyApk/<md5>.apk".
                tDes = tDes + "MyApk/" + (task.MD5 ?? "undefind") + ".apk";

                // The "_MOVE" suffix keeps the move task's id separate from the download task's
                // id.
                MoveAppTask moveTask = new MoveAppTask(task.ID + "_MOVE", task.Name, task.FilePath, tDes);
                mTransferFilesManager.AddTask(moveTask);
            }
        }
    }
}
