using System;
using Tools;

namespace AutoUpgradeUtils
{
    /// <summary>
    /// 下载一个升级包到 &lt;savePath&gt;&lt;Type&gt;_&lt;VersionCode&gt;.zip（在独立线程上，校验 md5），
    /// 每次下载最后触发 UpgradeSucceeded 或 UpgradeFailed 之一
    /// </summary>
    public class UpgradeTask
    {
        public event Action<object, string> UpgradeFailed;
        public event Action<object, long, long, string> UpgradeProgress;
        public event Action<object, double> UpgradeSpeed;
        public event Action<object> UpgradeSucceeded;

        private DownloadTask mDownloadTask;
        private string mFileName;

        /// <param name="urlRoot">下载根地址，升级包地址为 urlRoot/Path</param>
        /// <param name="savePath">保存目录，以目录分隔符结尾</param>
        public UpgradeTask(string urlRoot, string savePath, PackageVersionInfo packageVersionInfo)
        {
            mFileName = packageVersionInfo.Type + "_" + packageVersionInfo.VersionCode + ".zip";
            string url = urlRoot.TrimEnd('/') + "/" + (packageVersionInfo.Path ?? string.Empty).TrimStart('/');
            mDownloadTask = new DownloadTask(mFileName, packageVersionInfo.Md5, url, savePath);
            mDownloadTask.ProgressChanged += (already, total) =>
            {
                if (UpgradeProgress != null) UpgradeProgress(this, already, total, mFileName);
            };
            mDownloadTask.DownloadSpeed += (speed) =>
            {
                if (UpgradeSpeed != null) UpgradeSpeed(this, speed);
            };
            mDownloadTask.DownloadSucceeded += (sender, e) =>
            {
                if (UpgradeSucceeded != null) UpgradeSucceeded(this);
            };
            mDownloadTask.DownloadFailed += (error) =>
            {
                if (UpgradeFailed != null) UpgradeFailed(this, error);
            };
            // 被 Stop() 停止也算本次下载未成功，等待下载结束的一方才能继续
            mDownloadTask.DownloadPaused += (sender, e) =>
            {
                if (UpgradeFailed != null) UpgradeFailed(this, "下载已停止：" + mFileName);
            };
        }

        /// <summary>
        /// 开始下载
        /// </summary>
        public void Upgrade()
        {
            Logger.Logger.GetLogger(this).Info("下载升级包 " + mFileName);
            mDownloadTask.Start();
        }

        /// <summary>
        /// 停止下载
        /// </summary>
        public void Stop()
        {
            mDownloadTask.Stop();
        }
    }
}
