/*
 * Runs a periodic upgrade cycle: a timer asks VersionInfo for the latest version, and when its
 * code differs from the local one a worker thread downloads that version's packages with
 * UpgradeTask, one after another, then unpacks the Installer package. Progress, speed, failures
 * and status changes reach the UI through events. UpgradeStatus is the shared gate: checks run
 * only while it is Waiting, are skipped during UpgradeChecking or Upgrading, and stay skipped
 * after AllDownloadFinished unless a caller sets the public property back. InstallUpgrade is
 * called from outside to launch the unpacked Installer.exe, with arguments chosen from the build
 * mode and client type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using Logger;
using AutoUpgradeUtils;
using Newtonsoft.Json;
using System.Web;

namespace NewAutoUpgrade
{
    public class UpgradeManager
    {
        /// <summary>
        /// Every event passes this manager as its first argument; the matching On methods below
        /// raise an event only when a handler is attached, so none of them needs subscribers.
        /// </summary>
        public event Action<Object, UpgradeStatus> ShowUpgradeStatus;
        public event Action<Object, String> ShowNoUpgrade;
        public event Action<Object, VersionInfo> ShowDiscoveryUpgrade;
        public event Action<Object, long, long, String> ShowUpgradeProgress;
        public event Action<Object, long, long> ShowUpgradeTotalProgress;
        public event Action<Object, Double> ShowUpgradeSpeed;
        public event Action<Object, String> ShowUpgradeFail;
        public event Action<Object> ShowStartDownloadUpgrade;
        public event Action<Object> ShowDownloadUpgradeFinished;
        public event Action<Object> ShowUnZipUpgradeSucceeded;

        protected void OnShowUpgradeStatus(UpgradeStatus status)
        {
            if (ShowUpgradeStatus != null) ShowUpgradeStatus(this, status);
        }

        protected void OnShowNoUpgrade(String errMsg)
        {
            if (ShowNoUpgrade != null) ShowNoUpgrade(this, errMsg);
        }

        protected void OnShowDiscoveryUpgrade(VersionInfo versionInfo)
        {
            if (ShowDiscoveryUpgrade != null) ShowDiscoveryUpgrade(this, versionInfo);
        }

        protected void OnShowUpgradeTotalProgress(long already, long total)
        {
            if (ShowUpgradeTotalProgress != null) ShowUpgradeTotalProgress(this, already, total);
        }

        protected void OnShowUpgradeProgress(long already, long total, String name)
        {
            if (ShowUpgradeProgress != null) ShowUpgradeProgress(this, already, total, name);
        }

        protected void OnShowUpgradeSpeed(Double speed)
        {
            if (ShowUpgradeSpeed != null) ShowUpgradeSpeed(this, speed);
        }

        protected void OnShowUpgradeFail(String errMsg)
        {
            if (ShowUpgradeFail != null) ShowUpgradeFail(this, errMsg);
        }

        protected void OnShowDownloadUpgradeFinished()
        {
            if (ShowDownloadUpgradeFinished != null) ShowDownloadUpgradeFinished(this);
        }

        protected void OnShowUnZipUpgradeSucceeded()
        {
            if (ShowUnZipUpgradeSucceeded != null) ShowUnZipUpgradeSucceeded(this);
        }

        protected void OnShowStartDownloadUpgrade()
        {
            if (ShowStartDownloadUpgrade != null) ShowStartDownloadUpgrade(this);
        }

        private UpgradeStatus upgradeStatus;
        private System.Threading.Timer mAutoUpgradeTimer;
        private VersionInfo mCurrentVersionInfo;
        private VersionInfo mLatestVersionInfo;
        /// <summary>
        /// Selects the check interval in Reset and decides whether InstallUpgrade passes the test
        /// argument.
        /// </summary>
        private bool isPub = false;

        /// <summary>
        /// 安装文件
        /// </summary>
        private String mInstallerFile;

        /// <summary>
        /// 保存下载安装包的路径
        /// </summary>
        private String mSavePath = String.Empty;

        /// <summary>
        /// 是否喜欢参加改进程序计划
        /// </summary>
        private int iLikeIt = 0;

        /// <summary>
        /// 升级器ID
        /// </summary>
        private String monitorId = String.Empty;

        public Dictionary<String, Object> CheckUpdateParam = new Dictionary<string, Object>();

        public UpgradeStatus UpgradeStatus
        {
            get { return upgradeStatus; }
            // ShowUpgradeStatus is raised on every assignment, even when the value does not
            // change, so setting the same status still notifies listeners.
            set { upgradeStatus = value; OnShowUpgradeStatus(value); }
        }

        public int ILikeIt
        {
            get { return iLikeIt; }
            set { iLikeIt = value; }
        }

        /// <summary>
        /// 升级任务
        /// </summary>
        private UpgradeTask upgradeTask;

        public UpgradeManager(bool isPub)
        {
            this.isPub = isPub;
            // A null result is treated as unreadable local configuration and ends the whole
            // process with exit code 0, because every later step compares against this version.
            mCurrentVersionInfo = VersionInfo.GetCurrentVersionInfo(String.Empty);
            if (mCurrentVersionInfo == null)
            {
                String errMsg = "读取本地配置文件出错。";
                Logger.Logger.GetLogger(this).Error(errMsg);
                Application.Exit();
                Environment.Exit(0);
                return;
            }

            DirectoryInfo directory = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // Downloads go into an UpgradeFile folder beside the application's own folder. The
            // trailing separator is needed because later paths are built by plain string
            // concatenation.
            mSavePath = Path.Combine(directory.Parent.FullName, "UpgradeFile") + Path.DirectorySeparatorChar;
            UpgradeStatus = UpgradeStatus.Waiting;
            // The timer is created without a due time, so it stays idle until Start or Reset calls
            // Change; each tick runs doUpgradeJudge on a thread-pool thread.
            mAutoUpgradeTimer = new System.Threading.Timer((param) =>
            {
                doUpgradeJudge();
            });
        }

        /// <summary>
        /// 启动自动升级程序
        /// </summary>
        public void Start()
        {
            // Starting only schedules the timer, and the first check runs immediately as set in
            // Reset.
            Reset();
        }

        /// <summary>
        /// 停止自动升级程序
        /// </summary>
        public void Stop()
        {
            // Change(-1, -1) disables both the due time and the period; a check that is already
            // running is not interrupted.
            if (mAutoUpgradeTimer != null) mAutoUpgradeTimer.Change(-1, -1);
        }

        /// <summary>
        /// 重置自动升级程序
        /// </summary>
        public void Reset()
        {
            if (mAutoUpgradeTimer != null)
            {
                // A zero due time triggers a check at once. The period is 30 minutes (1,800,000
                // ms) for published builds and 5 minutes (300,000 ms) otherwise.
                if (isPub)
                {
                    mAutoUpgradeTimer.Change(0, 1000 * 60 * 30);
                }
                else
                {
                    mAutoUpgradeTimer.Change(0, 1000 * 5 * 60);
                }
            }
        }

        /// <summary>
        /// 重启下载升级
        /// </summary>
        public void RestartUpgrading()
        {
            // The status is set to Upgrading before the thread starts, so timer ticks that arrive
            // meanwhile leave doUpgradeJudge without checking again.
            this.UpgradeStatus = UpgradeStatus.Upgrading;
            Thread t = new Thread(new ThreadStart(doUpgrade));
            t.Start();
        }

        /// <summary>
        /// 停止下载升级
        /// </summary>
        public void StopUpgrading()
        {
            // Acts on the task for the package currently downloading, because UpgradePackage
            // replaces this field for each package.
            if (upgradeTask != null) upgradeTask.Stop();
        }

        private void doUpgrade()
        {
            if (mCurrentVersionInfo == null || mLatestVersionInfo == null) return;
            // Needs a successful doUpgradeJudge first. The latest version info is written to
            // Configuration.xml in the download folder before any comparison or download.
            String fileName = mSavePath + "Configuration.xml";
            VersionInfo.SaveVersionInfo(mLatestVersionInfo, fileName);

            // Downloads only when the server code is strictly higher. An equal or lower code, or a
            // version without packages, puts the status back to Waiting so the next tick checks
            // again.
            if (mCurrentVersionInfo.VersionCode < mLatestVersionInfo.VersionCode)
            {
                OnShowDiscoveryUpgrade(mLatestVersionInfo);
                List<PackageVersionInfo> upgradePackages = mLatestVersionInfo.PackageConfigInfo;
                if (upgradePackages.Count > 0)
                {
                    UpgradePackage(upgradePackages);
                }
                else UpgradeStatus = UpgradeStatus.Waiting;
            }
            else UpgradeStatus = UpgradeStatus.Waiting;
        }

        /// <summary>
        /// 检查是否启动了Install
        /// </summary>
        private bool checkHasInstall()
        {
            bool hasInstall = false;

            try
            {
                // Looks for processes named Installer, the same name unZipInstaller kills and
                // InstallUpgrade launches.
                Process[] processRunning = Process.GetProcessesByName("Installer");
                if (processRunning != null && processRunning.Length > 0)
                {
                    hasInstall = true;
                }
            }
            catch (System.InvalidOperationException ioe)
            {
                // When processes cannot be enumerated the method answers true, so InstallUpgrade
                // skips the launch.
                hasInstall = true;
                Logger.Logger.GetLogger(this).Error("检查是否有Install异常", ioe);
            }
            return hasInstall;
        }

        private object mInstallUpgradeLock = new object();

        public void InstallUpgrade()
        {
            // The lock and the running-process check together keep two callers from starting
            // Installer at once. Nothing is launched until unZipInstaller has set mInstallerFile
            // and that file exists.
            lock (mInstallUpgradeLock)
            {
                if (checkHasInstall()) return;

                String filePath = mInstallerFile;
                if (!String.IsNullOrEmpty(filePath))
                {
                    if (File.Exists(filePath))
                    {
                        ProcessStartInfo installProcessStartInfo = new ProcessStartInfo();
                        installProcessStartInfo.FileName = filePath;
                        String arg = String.Empty;
                        // Arguments are space-padded tokens appended in order; for example, a
                        // non-published build of client type MM gets " test  countdown ".
                        if (!isPub) arg = " test ";
                        if (mLatestVersionInfo != null)
                    {
                        if (mLatestVersionInfo.ClientType == "newFBSCM" || mLatestVersionInfo.ClientType == "MM" || mLatestVersionInfo.ClientType == "FZSCM" || mLatestVersionInfo.ClientType == "MMCM")
                        {
                            arg += " countdown ";
                        }
                    }
                        installProcessStartInfo.Arguments = arg;
                        Process.Start(installProcessStartInfo);
                    }
                    else
                    {
                        Logger.Logger.GetLogger(this).Error("找不到Installer.exe");
                    }
                }
            }
        }

        /// <summary>
        /// 每次检测Installer是否存在，如不存在则解压Installer压缩包
        /// </summary>
        private bool unZipInstaller()
        {
            PackageVersionInfo install = null;
            // The installer package is matched on Type compared case-insensitively through
            // ToLower. A version without one cannot be installed and returns false.
            install = mLatestVersionInfo.PackageConfigInfo.Find((item) => { return item.Type.ToLower() == "installer"; });
            if (install == null)
            {
                Logger.Logger.GetLogger(this).Error("升级包错误的不包含Installer");
                return false;
            }
            String installerPath = Path.Combine(mSavePath, "Installer") + Path.DirectorySeparatorChar;
            String autoInstallFilePath = Path.Combine(installerPath, "Installer.exe");
            // mInstallerFile is set before the zip and extraction checks, so it can name a file
            // that was never extracted; InstallUpgrade then logs that Installer.exe is missing.
            mInstallerFile = autoInstallFilePath;
            // The zip name keeps Type as delivered, so a Type of Installer with VersionCode 12 is
            // looked for as Installer_12.zip in the download folder.
            String zipFilePath = mSavePath + install.Type + "_" + install.VersionCode + ".zip";
            if (!File.Exists(zipFilePath))
            {
                Logger.Logger.GetLogger(this).Error("找不到Installer的zip包");
                return false;
            }

            // Running Installer processes are killed first because the old folder is deleted next,
            // and files of a running executable cannot be removed.
            Process[] processRunning = Process.GetProcessesByName("Installer");
            if (processRunning != null && processRunning.Length > 0)
            {
                for (int count = 0; count < processRunning.Length; count++)
                {
                    try
                    {
                        processRunning[count].Kill();
                    }
                    catch (Exception e)
                    {
                        Logger.Logger.GetLogger(this).Error("杀installer异常", e);
                    }

                }
            }

            // If the delete fails, the method returns false here instead of extracting over
            // leftover files.
            if (Directory.Exists(installerPath))
            {
                try
                {
                    Directory.Delete(installerPath, true);
                }
                catch (System.IO.IOException ioe)
                {
                    Logger.Logger.GetLogger(this).Error("删除Installer文件夹失败", ioe);
                    return false;
                }
                catch (Exception e)
                {
                    Logger.Logger.GetLogger(this).Error("删除Installer文件夹失败", e);
                    return false;
                }
            }
            bool unZipResult = UnZip(zipFilePath, installerPath);
            // ShowUnZipUpgradeSucceeded is raised only when the whole archive was extracted
            // without an exception.
            if (unZipResult) OnShowUnZipUpgradeSucceeded();
            return unZipResult;
        }

        #region 检查当前是否最新版本
        private object upgradeJudgeLock = new object();
        private void doUpgradeJudge()
        {
            lock (upgradeJudgeLock)
            {
                // Returns at once unless the status is Waiting, so no check starts while another
                // check or a download is running, or after all downloads finished. The lock also
                // serializes overlapping ticks.
                if (this.UpgradeStatus != UpgradeStatus.Waiting) return;

                UpgradeStatus = UpgradeStatus.UpgradeChecking;
                String errMsg = String.Empty;

                // The id is read from disk only while it is still empty, so a missing or
                // unreadable id file is retried on every tick.
                if (String.IsNullOrEmpty(monitorId))
                {
                    monitorId = GetMonitorId();
                }

                Dictionary<String, Object> dic = new Dictionary<string,object>();
                // Null values from Arg are sent as empty strings, and ILikeIt is sent as its
                // integer text, for example 0 as "0".
                dic.Add("ilikeit", this.ILikeIt.ToString());
                dic.Add("userid", Arg.UserId ?? String.Empty);
                dic.Add("channelId", Arg.ChannelId ?? String.Empty);
                dic.Add("regionId", Arg.RegionId ?? String.Empty);
                dic.Add("clientVersionId", Arg.ClientVersionId ?? String.Empty);

                // errMsg comes back from VersionInfo by reference and is what the user sees in the
                // last branch when no version info is returned.
                mLatestVersionInfo = VersionInfo.GetLatestVersionInfo(mCurrentVersionInfo, monitorId, dic, ref errMsg);
                // Any difference in VersionCode starts the download thread, but doUpgrade
                // downloads only for a higher code. A server code of 5 against a local 7 therefore
                // goes to Upgrading and straight back to Waiting.
                if (mLatestVersionInfo != null && mLatestVersionInfo.VersionCode != mCurrentVersionInfo.VersionCode)
                {
                    Logger.Logger.GetLogger(this).InfoFormat("当前版本： {0} 最新版本： {1}", mCurrentVersionInfo.Version, mLatestVersionInfo.Version);
                    UpgradeStatus = UpgradeStatus.Upgrading;
                    Thread t = new Thread( new ThreadStart( doUpgrade));
                    t.Start();
                }
                else if (mLatestVersionInfo != null && mLatestVersionInfo.VersionCode == mCurrentVersionInfo.VersionCode)
                {
                    UpgradeStatus = UpgradeStatus.Waiting;
                    OnShowNoUpgrade("当前版本是最新版本，不需要更新。");
                }
                else
                {
                    UpgradeStatus = UpgradeStatus.Waiting;
                    OnShowNoUpgrade(errMsg);
                }
            }
        }

        private String GetMonitorId()
        {
            String monitorId = String.Empty;

            try
            {
                // The id file is JSON holding a string map, and only its id entry is used. Any
                // read or parse error is logged and yields an empty id.
                String monitorInfoFile = Path.Combine(Tools.CommonHelper.GetMyDocumentPathOrCurrentDrivePath(), "monitor.velrinix");
                if(File.Exists(monitorInfoFile))
                {
                    String readContent = String.Empty;
                    using (FileStream fs = new FileStream(monitorInfoFile, System.IO.FileMode.Open))
                    {
                        StreamReader sr = new StreamReader(fs);
                        readContent = sr.ReadToEnd();
                        sr.Close();
                    }
                    Dictionary<String, String> dicInfo = JsonConvert.DeserializeObject<Dictionary<String, String>>(readContent);
                    if(dicInfo.ContainsKey("id"))
                    {
                        monitorId = dicInfo["id"];
                    }
                }
            }
            catch (System.Exception e)
            {
                Logger.Logger.GetLogger(this).Error(e.Message);
            }
            return monitorId;
        }
        #endregion

        #region 辅助方法
        /// <summary>
        /// Cuts UrlRoot down to a base address taken from its path query value. The text after the
        /// first '?' is split on '=', and its first part must equal path in any case. The second
        /// part is URL-decoded and split on '/', and the result runs to the end of the first
        /// occurrence of the second segment in the raw url. For example, path=%2Fpkg%2Fv2 decodes
        /// to /pkg/v2, so the url is cut just after its first pkg. Input of any other shape yields
        /// an empty string.
        /// </summary>
        private String ExplainToUrlRoot(String url)
        {
            String urlRootAddress = String.Empty;
            if (!String.IsNullOrEmpty(url))
            {
                String[] arrayStr_1 = url.Split(new Char[] { '?' });

                if (arrayStr_1.Length > 1)
                {
                    String arg = arrayStr_1[1];
                    String[] array = arg.Split(new Char[] { '=' });
                    if (array.Length > 1 && array[0].ToLower() == "path")
                    {
                        String tempStr = HttpUtility.UrlDecode(array[1]);
                        String[] array_1 = tempStr.Split(new Char[] { '/' });
                        if (array_1.Length > 1) urlRootAddress = url.Substring(0, url.IndexOf(array_1[1]) + array_1[1].Length);
                    }
                }
            }
            return urlRootAddress;
        }
        #endregion

        #region 解压缩zip文件
        /// <summary>
        /// Extracts every entry of the zip into unZipDir and returns true only when the whole
        /// archive was read without an exception. An empty or missing zip path returns false, and
        /// an empty target falls back to the zip's own folder.
        /// </summary>
        private bool UnZip(string zipFilePath, string unZipDir)
        {
            bool result = false;
            if (zipFilePath == string.Empty || !File.Exists(zipFilePath)) return result;

            if (unZipDir == string.Empty) unZipDir = zipFilePath.Replace(Path.GetFileName(zipFilePath), "");
            if (!unZipDir.EndsWith(Path.DirectorySeparatorChar.ToString())) unZipDir += Path.DirectorySeparatorChar;
            if (!Directory.Exists(unZipDir)) Directory.CreateDirectory(unZipDir);

            try
            {
                string fullUnZipDir = Path.GetFullPath(unZipDir);
                using (ZipInputStream splitZipInputStream = new ZipInputStream(File.OpenRead(zipFilePath)))
                {
                    ZipEntry theEntry;
                    while ((theEntry = splitZipInputStream.GetNextEntry()) != null)
                    {
                        string directoryName = Path.GetDirectoryName(theEntry.Name);
                        string fileName = Path.GetFileName(theEntry.Name);

                        // Each entry is resolved to a full path and skipped when it would land
                        // outside the target folder, for example a name that begins with two dots
                        // and a separator.
                        string entryFullPath = Path.GetFullPath(unZipDir + theEntry.Name);
                        if (!entryFullPath.StartsWith(fullUnZipDir, StringComparison.OrdinalIgnoreCase)) continue;

                        if (directoryName.Length > 0) Directory.CreateDirectory(unZipDir + directoryName);
                        if (!directoryName.EndsWith("//")) directoryName += "//";
                        // Entries without a file name are directory entries and only get their
                        // folder created. File entries are copied in 2048-byte chunks until Read
                        // returns 0.
                        if (fileName != String.Empty)
                        {
                            using (FileStream streamWriter = File.Create(unZipDir + theEntry.Name))
                            {
                                int size = 2048;
                                byte[] data = new byte[2048];
                                while (true)
                                {
                                    size = splitZipInputStream.Read(data, 0, data.Length);
                                    if (size > 0)
                                    {
                                        streamWriter.Write(data, 0, size);
                                    }
                                    else break;
                                }
                            }
                        }
                    }
                }
                result = true;
            }
            catch (Exception)
            {
                // Files written before the exception stay on disk; only the result reports that
                // extraction failed.
                result = false;
            }
            return result;
        }
        #endregion

        #region 升级，下载。。
        /// <summary>
        /// Downloads the packages one at a time on the calling thread. Each UpgradeTask is started,
        /// and the loop polls isFinish every 100 ms until the task's success or failure handler
        /// sets it. A failure ends the loop, so later packages are not tried.
        /// </summary>
        private void UpgradePackage(List<PackageVersionInfo> upgradePackages)
        {
            bool isFail = false;
            bool isFinish = false;
            int downloadedCount = 0;

            String urlRootAddress = ExplainToUrlRoot(mLatestVersionInfo.UrlRoot);

            long baseAlready = 0, totalAlready = 0, totalTotal = 0;
            upgradePackages.ForEach((item) =>
            {
                // The sizes of all packages are summed first, so total progress is reported
                // against one fixed denominator.
                totalTotal += item.Size;
            });

            if (!String.IsNullOrEmpty(urlRootAddress))
            {
                if (!System.IO.Directory.Exists(mSavePath)) AutoUpgradeUtils.FileDirectory.CreateFolderPath(mSavePath);

                if (upgradePackages.Count == 0) return;

                OnShowStartDownloadUpgrade();

                foreach (PackageVersionInfo pvi in upgradePackages)
                {
                    Action<Object> action = null;

                    isFinish = false;
                    upgradeTask = new UpgradeTask(urlRootAddress, mSavePath, pvi);
                    upgradeTask.UpgradeFailed += (sender, error) =>
                    {
                        isFinish = true;
                        OnShowUpgradeFail(error);
                        isFail = true;
                    };
                    // Total progress adds the current package's bytes to the sizes of packages
                    // already finished. With sizes 100 and 50, 20 bytes into the second package
                    // reports 120 of 150.
                    upgradeTask.UpgradeProgress += (sender, already, total, fileName) =>
                    {
                        OnShowUpgradeProgress(already, total, fileName);
                        totalAlready = baseAlready + already;
                        OnShowUpgradeTotalProgress(totalAlready, totalTotal);
                    };
                    upgradeTask.UpgradeSpeed += (sender, speed) =>
                    {
                        OnShowUpgradeSpeed(speed);
                    };
                    upgradeTask.UpgradeSucceeded += action = (sender) =>
                    {
                        // The handler captures this iteration's pvi, so the finished package's own
                        // size is added to the base.
                        baseAlready += pvi.Size;
                        isFinish = true;
                        downloadedCount++;
                        // After the last package, the server is told on a separate thread that the
                        // upgrade finished. The status then becomes AllDownloadFinished, which
                        // keeps doUpgradeJudge from checking again, and the Installer package is
                        // unpacked for InstallUpgrade.
                        if (downloadedCount >= upgradePackages.Count)
                        {
                            Thread run = new Thread(new ThreadStart(() =>
                            {
                                VersionInfo.Upgradefinish(monitorId, mLatestVersionInfo.UpgradeId, Arg.UserId ?? String.Empty);
                            }));
                            run.Start();
                            UpgradeStatus = UpgradeStatus.AllDownloadFinished;
                            OnShowDownloadUpgradeFinished();
                            unZipInstaller();
                        }
                    };
                    upgradeTask.Upgrade();
                    while (!isFinish) Thread.Sleep(100);
                    if (isFail) break;
                }
            }
            // A failed download, or a UrlRoot that yields no base address, returns the status to
            // Waiting so the next tick checks again. On success the status stays
            // AllDownloadFinished.
            if (isFail || String.IsNullOrEmpty(urlRootAddress)) UpgradeStatus = UpgradeStatus.Waiting;
        }
        #endregion
    }
}
