using System;
using Tools;

namespace HttpDownloader
{
    /// <summary>
    /// 在后台下载一个文件到目录，校验 md5；进度由 ProgressChanged（AddTask.ProgressEventArgs）报告，
    /// 结束由 DownloadFinished（DownloadFinishedEventArgs）报告
    /// </summary>
    public class NewDownloader
    {
        private readonly DownloadTask mTask;

        public event EventHandler ProgressChanged;

        public event EventHandler DownloadFinished;

        public NewDownloader(string fileName, string dir, string md5, string url)
        {
            mTask = new DownloadTask(fileName, md5, url, dir);
            mTask.ProgressChanged += (already, total) => raise(ProgressChanged, new AddTask.ProgressEventArgs(already, total));
            mTask.DownloadSucceeded += (sender, e) => raise(DownloadFinished, new DownloadFinishedEventArgs(true));
            mTask.DownloadFailed += error => raise(DownloadFinished, new DownloadFinishedEventArgs(false));
        }

        /// <summary>
        /// 开始下载，不等它结束
        /// </summary>
        public void download()
        {
            mTask.Start();
        }

        /// <summary>
        /// 停止下载，之后不再报告结束
        /// </summary>
        public void cancel()
        {
            mTask.Stop();
        }

        private void raise(EventHandler handler, EventArgs e)
        {
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public class DownloadFinishedEventArgs : EventArgs
        {
            public DownloadFinishedEventArgs(bool isSuccess)
            {
                IsSuccess = isSuccess;
            }

            public bool IsSuccess { get; private set; }
        }
    }
}
