using System.IO;

namespace UiResource
{
    /// <summary>
    /// UI package of a client: downloaded as a zip next to the save folder (save folder + ".zip") and unpacked into
    /// the save folder. Progress goes out as (clientName, uiVersion = name of the save folder, percent, speed, message);
    /// the percent is -1 when the job failed, the message then tells why.
    /// </summary>
    public class UiResourcePackage : ResourcePackage
    {
        /// <summary>
        /// Downloads and unpacks a UI package; a call while one is running is ignored.
        /// </summary>
        /// <param name="clientName">客户端名称</param>
        /// <param name="url">下载地址（服务器地址 + UI 版本）</param>
        /// <param name="savePath">解压目录</param>
        public override void DownloadResourcePackage(string clientName, string url, string savePath)
        {
            if (mIsWorking)
            {
                Logger.Logger.GetLogger(this).Info("UI包正在下载，忽略 " + url);
                return;
            }
            mIsWorking = true;
            mMd5 = null;
            mSavePath = Path.GetFullPath(savePath);
            mFileName = Path.GetFileName(mSavePath.TrimEnd('/', '\\'));
            mZipFilePath = mSavePath.TrimEnd('/', '\\') + ".zip";
            string uiVersion = mFileName;
            mPackageDownloader = new ResourcePackageDownloader();
            mPackageDownloader.ProgressChanged += (percent, speed) => OnResourcePackageProgress(clientName, uiVersion, percent, speed, "");
            mPackageDownloader.Finished += (success, error) =>
            {
                mIsWorking = false;
                if (success)
                {
                    Logger.Logger.GetLogger(this).Info("UI包已解压到 " + mSavePath);
                    OnResourcePackageProgress(clientName, uiVersion, 100, "0KB/s", "");
                }
                else
                {
                    Logger.Logger.GetLogger(this).Error("UI包下载失败：" + error);
                    OnResourcePackageProgress(clientName, uiVersion, -1, "0KB/s", error);
                }
            };
            mPackageDownloader.Start(mMd5, url, mZipFilePath, mSavePath);
        }
    }
}
