using System;

namespace Tools
{
    /// <summary>
    /// 下载（及安装、移动）任务；任务数据库以 JSON 保存
    /// </summary>
    public class NewTask
    {
        /// <summary>
        /// 任务类型；同一类型的两种写法取同一个值
        /// </summary>
        public enum DownloadTaskType
        {
            Normal,
            normalTask = Normal,
            ORDINARY = Normal,
            App = Normal,
            APP_TYPE = Normal,
            AppDownloadTask = Normal,
            Standard,
            Market,
            Icon,
            IconDownloadTask = Icon,
            Firmware,
            FIRMWARE_TYPE = Firmware,
            Music,
            RingDownloadTask,
            ImageDownloadTask,
            AppInitTask,
            JsonReq,
            File,
            Install,
            InstallSoftware,
            AutoInstall,
            PreDownload,
            Update,
            BACKUP,
        }

        /// <summary>
        /// 下载状态
        /// </summary>
        public enum DownloadTaskStatus
        {
            WAITTING_FOR_DOWNLOAD,
            WAITING = WAITTING_FOR_DOWNLOAD,
            CONNECTING,
            DOWNLOADING,
            DOWNLOAD_PAUSE,
            DOWNLOAD_DEFAULT,
            DOWNLOAD_FAILED,
            FAILED = DOWNLOAD_FAILED,
            DOWNLOAD_SUCCESS,
            DOWNLOADED = DOWNLOAD_SUCCESS,
            DownloadSuccess = DOWNLOAD_SUCCESS,
            DownloadSucceed = DOWNLOAD_SUCCESS,
            INVALID,
            UserCancel,
        }

        /// <summary>
        /// 安装状态
        /// </summary>
        public enum InstallTaskStatus
        {
            INSTALL_DEFAULT,
            None = INSTALL_DEFAULT,
            WAITTING_FOR_INSTALL,
            InstallWaiting = WAITTING_FOR_INSTALL,
            INSTALLING,
            INSTALL_SUCCESS,
            InstallSuccess = INSTALL_SUCCESS,
            INSTALL_FAILED,
            AlreadyInstalled = INSTALL_SUCCESS,
        }

        /// <summary>
        /// 移动状态
        /// </summary>
        public enum MoveAllStatus
        {
            WAITTING_FOR_MOVE,
            MOVING,
            MOVE_SUCCESS,
            MovedDone = MOVE_SUCCESS,
            MOVE_FAILED,
        }

        /// <summary>
        /// 下载优先级
        /// </summary>
        public enum DownloadPriorityType
        {
            Low,
            High,
            Hight = High,
            Higher,
            Highest,
        }

        public NewTask()
        {
        }

        /// <param name="id">任务ID</param>
        /// <param name="md5">文件md5</param>
        /// <param name="url">下载地址</param>
        /// <param name="filePath">保存路径</param>
        /// <param name="isCoverFile">已有文件时是否重新下载覆盖</param>
        /// <param name="taskType">任务类型</param>
        public NewTask(string id, string md5, string url, string filePath, bool isCoverFile, DownloadTaskType taskType)
        {
            ID = id;
            MD5 = md5;
            URL = url;
            FilePath = filePath;
            IsCoverFile = isCoverFile;
            TaskType = taskType;
            TempFilePos = new TempFilePos(filePath);
        }

        public string ID { get; set; }
        public string MD5 { get; set; }
        public string URL { get; set; }
        public string StaticUrl { get; set; }
        public string FilePath { get; set; }
        public bool IsCoverFile { get; set; }
        public DownloadTaskType TaskType { get; set; }
        public DownloadPriorityType PriorityType { get; set; }
        public TempFilePos TempFilePos { get; set; }

        public string Name { get; set; }
        public string PackageName { get; set; }
        public string Version { get; set; }
        public string Size { get; set; }
        public string PhoneType { get; set; }
        public string ResourceType { get; set; }
        public string TemplateId { get; set; }
        public string AppIdForOrder { get; set; }
        public string ExtraMessage { get; set; }
        public string Cmd { get; set; }
        public bool IsMatch { get; set; }
        /// <summary>
        /// 是否静默任务（静默管理器为任务设置了 Silent）
        /// </summary>
        public bool IsSilent { get { return Silent != null; } }
        public bool IsCreateIcon { get; set; }
        public SilentInfo Silent { get; set; }
        public int ErrorCount { get; set; }
        public string ErrorInfo { get; set; }

        public string IconUrl { get; set; }
        /// <summary>
        /// 图标地址（即 IconUrl）
        /// </summary>
        public string IconAddress { get { return IconUrl; } set { IconUrl = value; } }
        public string IconTaskId { get; set; }
        public string IconFilePath { get; set; }
        public string IconRelativePath { get; set; }
        public TempFilePos IconTempFilePos { get; set; }

        public int DownloadProgres { get; set; }
        public double DownloadSpeed { get; set; }
        public long AlreadyDownloadedSize { get; set; }
        public int InstallProgress { get; set; }
        public DownloadTaskStatus DownloadStatus { get; set; }
        public InstallTaskStatus InstallStatus { get; set; }
        public MoveAllStatus MoveStatus { get; set; }

        public bool IsTargetDownloadStatus(DownloadTaskStatus status)
        {
            return DownloadStatus == status;
        }

        public bool IsNotTargetDownloadStatus(DownloadTaskStatus status)
        {
            return DownloadStatus != status;
        }

        public bool IsTargetInstallStatus(InstallTaskStatus status)
        {
            return InstallStatus == status;
        }

        public bool IsTargetMoveStatus(MoveAllStatus status)
        {
            return MoveStatus == status;
        }

        public void SetDownloadStatus(DownloadTaskStatus status)
        {
            DownloadStatus = status;
        }

        public void SetInstallStatus(InstallTaskStatus status)
        {
            InstallStatus = status;
        }
    }

    /// <summary>
    /// 下载中的临时文件及其断点记录文件
    /// </summary>
    public class TempFilePos
    {
        public TempFilePos()
        {
        }

        public TempFilePos(string filePath)
        {
            TmpFilePath = filePath + ".tmp";
            TmpFileInfoPath = filePath + ".tmp.info";
        }

        public string TmpFilePath { get; set; }
        public string TmpFileInfoPath { get; set; }
    }

    /// <summary>
    /// 静默任务的处理方式
    /// </summary>
    public class SilentInfo
    {
        public bool IsOnlyDownload { get; set; }
        public bool IsInstall { get; set; }
        public bool IsSubmitOrder { get; set; }
    }

    /// <summary>
    /// 单个任务的事件参数
    /// </summary>
    public class TaskArgs : EventArgs
    {
        public TaskArgs(NewTask task)
        {
            Task = task;
        }

        public NewTask Task { get; private set; }
    }

    /// <summary>
    /// 多个任务的事件参数
    /// </summary>
    public class TasksArgs : EventArgs
    {
        public TasksArgs(System.Collections.Generic.List<NewTask> tasks)
        {
            Tasks = tasks;
        }

        public System.Collections.Generic.List<NewTask> Tasks { get; private set; }
    }
}
