using System;
using System.IO;

namespace UiResource
{
    /// <summary>
    /// Downloader of a UI or theme resource package, held by <see cref="ResourcePackage"/>.
    /// Downloads one zip over <see cref="Tools.DownloadTask"/> and unpacks it into a folder.
    /// </summary>
    public class ResourcePackageDownloader
    {
        /// <summary>
        /// Progress: percent downloaded and speed text such as "120KB/s"; at most 99, as the package is whole only
        /// once unpacked.
        /// </summary>
        public event Action<int, string> ProgressChanged;

        /// <summary>
        /// The run ended: success, and the error text on failure.
        /// </summary>
        public event Action<bool, string> Finished;

        private Tools.DownloadTask mTask;
        private string mSpeed = "0KB/s";

        /// <summary>
        /// Downloads the zip at the url to zipPath (md5 checked when not empty), then unpacks it into unpackDir,
        /// replacing what the folder held. Runs on the download thread; reports through the events.
        /// </summary>
        public void Start(string md5, string url, string zipPath, string unpackDir)
        {
            mSpeed = "0KB/s";
            mTask = new Tools.DownloadTask(md5, url, zipPath);
            mTask.DownloadSpeed += speed => mSpeed = ((int)speed) + "KB/s";
            mTask.ProgressChanged += (already, total) =>
            {
                if (total > 0 && ProgressChanged != null)
                {
                    ProgressChanged((int)Math.Min(99, already * 100 / total), mSpeed);
                }
            };
            mTask.DownloadFailed += error => OnFinished(false, error);
            mTask.DownloadSucceeded += (sender, e) =>
            {
                Tools.CommonHelper.DeleteWhaterverOnExist(unpackDir);
                if (Tools.CommonHelper.unzipAsDir(zipPath, unpackDir))
                {
                    OnFinished(true, null);
                }
                else
                {
                    OnFinished(false, "unzip failed: " + Path.GetFileName(zipPath));
                }
            };
            mTask.Start();
        }

        /// <summary>
        /// Waits until the running download ends.
        /// </summary>
        public void Join()
        {
            mTask?.Join();
        }

        private void OnFinished(bool success, string error)
        {
            if (Finished != null)
            {
                Finished(success, error);
            }
        }
    }
}
