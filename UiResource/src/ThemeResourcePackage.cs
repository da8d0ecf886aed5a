using System;
using System.IO;

namespace UiResource
{
    /// <summary>
    /// Theme package: downloaded as a zip to the given file path (its md5 checked when given) and unpacked into the
    /// themes folder of <see cref="UiResourceManager"/> under <see cref="ThemePackageName"/>. Progress goes out as
    /// (ThemePackageName, zip file name, percent, speed, message); the percent is -1 when the job failed. The last
    /// message is built by <see cref="ToJsonDataString"/> when it is set.
    /// </summary>
    public class ThemeResourcePackage : ResourcePackage
    {
        /// <summary>
        /// 主题包名称，即解压后的主题目录名
        /// </summary>
        public string ThemePackageName { get; set; }

        /// <summary>
        /// 生成结束消息的 JSON：(是否成功, 数据)
        /// </summary>
        public Func<bool, object, string> ToJsonDataString { get; set; }

        /// <summary>
        /// Downloads and unpacks a theme package; a call while one is running is ignored.
        /// </summary>
        /// <param name="url">下载地址</param>
        /// <param name="filePath">zip 保存路径</param>
        /// <param name="md5">zip 的 md5，为空时不校验</param>
        public override void DownloadResourcePackage(string url, string filePath, string md5)
        {
            if (mIsWorking)
            {
                Logger.Logger.GetLogger(this).Info("主题包正在下载，忽略 " + url);
                return;
            }
            mIsWorking = true;
            mMd5 = md5;
            mZipFilePath = Path.GetFullPath(filePath);
            mFileName = Path.GetFileName(mZipFilePath);
            string themeName = ThemePackageName;
            mSavePath = UiResourceManager.GetInstance().GetThemePath(themeName);
            string savePath = mSavePath;
            string fileName = mFileName;
            mPackageDownloader = new ResourcePackageDownloader();
            mPackageDownloader.ProgressChanged += (percent, speed) => OnResourcePackageProgress(themeName, fileName, percent, speed, "");
            mPackageDownloader.Finished += (success, error) =>
            {
                mIsWorking = false;
                object data;
                if (success)
                {
                    data = new { themePackageName = themeName, path = savePath };
                }
                else
                {
                    Logger.Logger.GetLogger(this).Error("主题包下载失败：" + error);
                    data = new { themePackageName = themeName, error = error };
                }
                string message = ToJsonDataString != null ? ToJsonDataString(success, data) : (success ? "" : error);
                OnResourcePackageProgress(themeName, fileName, success ? 100 : -1, "0KB/s", message);
            };
            mPackageDownloader.Start(mMd5, url, mZipFilePath, mSavePath);
        }
    }
}
