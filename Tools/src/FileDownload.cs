using System;
using System.Collections.Generic;
using System.IO;

namespace Tools
{
    /// <summary>
    /// 单个文件的下载：每个任务从 URL 下载到 FilePath（有 MD5 时校验），进度、成功、失败和取消以事件通知
    /// </summary>
    public class FileDownload
    {
        private readonly object mLock = new object();

        private readonly Dictionary<NewTask, DownloadTask> mDownloads = new Dictionary<NewTask, DownloadTask>();

        public event EventHandler<TaskArgs> DownloadFailed;

        public event EventHandler<TaskArgs> DownloadSucceeded;

        public event EventHandler<TasksArgs> Downloading;

        public event EventHandler DownloadCancel;

        /// <summary>
        /// 文件 savepath 是否已下载：文件存在，且 md5 为 fileId（下载任务以它校验；为空时不比较）
        /// </summary>
        public static bool FileIsExists(string savepath, string url, string fileId)
        {
            return File.Exists(savepath) && (string.IsNullOrEmpty(fileId) || fileId.Equals(MD5Helper.GetMd5OfFile(savepath), StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// 加入任务并立即开始下载
        /// </summary>
        public void AddTask(NewTask task)
        {
            string directory = Path.GetDirectoryName(Path.GetFullPath(task.FilePath));
            Directory.CreateDirectory(directory);
            DownloadTask download = new DownloadTask(task.MD5, task.URL, task.FilePath);
            download.ProgressChanged += (already, total) =>
            {
                task.DownloadProgres = total > 0 ? (int)(already * 100 / total) : 0;
                task.SetDownloadStatus(NewTask.DownloadTaskStatus.DOWNLOADING);
                Downloading?.Invoke(this, new TasksArgs(new List<NewTask> { task }));
            };
            download.DownloadSpeed += speed => task.DownloadSpeed = speed;
            download.DownloadSucceeded += (sender, e) =>
            {
                Remove(task);
                task.DownloadProgres = 100;
                task.SetDownloadStatus(NewTask.DownloadTaskStatus.DOWNLOAD_SUCCESS);
                DownloadSucceeded?.Invoke(this, new TaskArgs(task));
            };
            download.DownloadFailed += error =>
            {
                Remove(task);
                task.ErrorInfo = error;
                task.SetDownloadStatus(NewTask.DownloadTaskStatus.DOWNLOAD_FAILED);
                DownloadFailed?.Invoke(this, new TaskArgs(task));
            };
            lock (mLock)
            {
                mDownloads[task] = download;
            }
            task.SetDownloadStatus(NewTask.DownloadTaskStatus.WAITTING_FOR_DOWNLOAD);
            download.Start();
        }

        /// <summary>
        /// 停止全部任务
        /// </summary>
        public void CancelAllTask()
        {
            List<DownloadTask> downloads;
            lock (mLock)
            {
                downloads = new List<DownloadTask>(mDownloads.Values);
                mDownloads.Clear();
            }
            foreach (DownloadTask download in downloads)
            {
                download.Stop();
            }
            DownloadCancel?.Invoke(this, EventArgs.Empty);
        }

        private void Remove(NewTask task)
        {
            lock (mLock)
            {
                mDownloads.Remove(task);
            }
        }
    }
}
