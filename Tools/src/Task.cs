namespace Tools
{
    /// <summary>
    /// 下载队列（ClientUtils.DownloadFilesManager）中的一个文件下载任务
    /// </summary>
    public class Task
    {
        /// <summary>
        /// 下载状态
        /// </summary>
        public enum DownloadTaskStatus
        {
            WaitingDownload,
            Downloading,
            DownloadSucceeded,
            DownloadFailed,
            CancelDownload,
        }

        /// <param name="id">任务ID</param>
        /// <param name="md5">文件md5</param>
        /// <param name="url">下载地址</param>
        /// <param name="filePath">保存路径</param>
        public Task(string id, string md5, string url, string filePath)
        {
            ID = id;
            MD5 = md5;
            URL = url;
            FilePath = filePath;
            DownloadStatus = DownloadTaskStatus.WaitingDownload;
        }

        public string ID { get; private set; }
        public string MD5 { get; private set; }
        public string URL { get; private set; }
        public string FilePath { get; private set; }

        /// <summary>
        /// 下载速度（KB/s）
        /// </summary>
        public double DownloadSpeed { get; set; }

        /// <summary>
        /// 已下载的字节数（含续传前已有的部分）
        /// </summary>
        public long AlreadyDownloadedSize { get; set; }

        /// <summary>
        /// 下载进度（0..100）
        /// </summary>
        public int DownloadProgres { get; set; }

        /// <summary>
        /// 下载失败的原因
        /// </summary>
        public string ErrorInfo { get; set; }

        /// <summary>
        /// 当前下载状态；随 StatusChanged 交给监听者读取
        /// </summary>
        public DownloadTaskStatus DownloadStatus { get; private set; }

        public void SetDownloadStatus(DownloadTaskStatus status)
        {
            DownloadStatus = status;
        }
    }
}
