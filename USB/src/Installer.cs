/*
 * Runs a driver install from a package description. It checks the local package, downloads it if
 * needed, then decrypts, unzips and picks an OS-specific folder before a subclass's excuteCommand
 * runs the file. Listener callbacks mark each stage, and onInstallFinished deletes decrypted
 * intermediates before reporting. Order matters: isNeedToDownload makes mDownloadedPath absolute
 * before downloadAction or installAction use it. Work runs on the caller's thread, on a thread
 * from installAsyn, or on whichever thread raises DownloadFinished.
 */
using System;
using System.Threading;
using AssistantDataProvider;
using Tools;
using System.IO;
using System.Security.Cryptography;
using ResourceHelperUtil;
using HttpDownloader;
using System.Collections.Generic;
using USBUtil;

namespace USB
{
    public abstract class Installer
    {
        protected Thread mThread;
        protected OnDriverInstallListener mListener;

        /// <summary>
        /// Holds the relative path from the driver info until isNeedToDownload roots it under the
        /// resource folder.
        /// </summary>
        protected string mDownloadedPath;        
        protected string mZipFullPath;
        protected string mPath;
        protected string mDownloadUrl;
        protected string mFileName;
        protected string mName;
        /// <summary>
        /// mUnzipPath is the folder holding the package, and mLastDirPath is the folder where the
        /// executable was found; installAction sets both.
        /// </summary>
        protected string mUnzipPath;
        protected string mLastDirPath;
        protected long mTotal;
        protected NewDownloader _downloader;
        protected string mMD5;

        /// <summary>
        /// Decrypted files and extraction folders to delete when finished. Entries are never
        /// removed, so a second run deletes them again.
        /// </summary>
        private List<string> mListNeedDelete = new List<string>();

        private PhoneInfo m_phoneInfo;

        /// <summary>
        /// Called only once mPath names an existing file, and its result is reported as the install
        /// outcome.
        /// </summary>
        protected abstract bool excuteCommand();

        /// <summary>
        /// Returns null for an empty file name. A name ending in ".inf" in any case gets
        /// InfDriverInstaller, and anything else, such as "setup.EXE", gets EXEDriverInstaller. The
        /// subclasses read PhoneInfo in excuteCommand, so it must be set here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Installer createDriverInstaller(PhoneInfo phoneInfo)
        {
            Installer installer = null;

            String VID = phoneInfo.mobileInfo.VID;            
            String fileName = phoneInfo.driverInfo.DRIVER_EXE_NAME;
            if (fileName == null || fileName.Length == 0)
            {
                return null;
            }
            fileName = fileName.ToLower();
            if (fileName.EndsWith(".inf"))
            {
                installer = new InfDriverInstaller(phoneInfo);
            }
            else
            {
                installer = new EXEDriverInstaller(phoneInfo);
            }

            if (installer != null)
            {
                installer.PhoneInfo = phoneInfo;                
            }

            return installer;
        }

        public PhoneInfo PhoneInfo
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return m_phoneInfo;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                m_phoneInfo = value;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string getName()
        {
            return mName;
        }

        /// <summary>
        /// Each call starts a new thread and overwrites mThread, so cancel can abort only the
        /// latest one.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void installAsyn( OnDriverInstallListener listener)
        {
            mListener = listener;
            mThread = new Thread(new ThreadStart(run));
            mThread.Start();
        }

        /// <summary>
        /// Later callbacks are dropped, but the download and install keep running.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void cancel_listen()
        {
            mListener = null;
        }

        /// <summary>
        /// When a download is needed, the install step runs from the downloader's DownloadFinished
        /// handler.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void installSyn(OnDriverInstallListener listener)
        {
            mListener = listener;
            install();
        }
                
        /// <summary>
        /// A run started by installSyn has no thread here, so only its download is cancelled.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual void cancel()
        {
            if (_downloader != null)
            {
                _downloader.cancel();
            }

            if (mThread != null)
            {
                mThread.Abort();
                mThread = null;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void run()
        {
            install();
        }

        /// <summary>
        /// The bytes AB 01 give "AB-01", then "ab01", the same lowercase form as mMD5.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string getFileMD5(string sFileName)
        {
            FileStream get_file = new FileStream(sFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            MD5CryptoServiceProvider get_md5 = new MD5CryptoServiceProvider();
            byte[] hash_byte = get_md5.ComputeHash(get_file);
            string resule = System.BitConverter.ToString(hash_byte);
            resule = resule.Replace("-", "");
            get_file.Close();
            return resule.ToLower();
        }

        /// <summary>
        /// Strips leading backslashes, then leading slashes, so "\drivers\pkg.zip" becomes
        /// "drivers\pkg.zip" under the resource path. Returns true when the local copy fails
        /// validation against mMD5.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool isNeedToDownload()
        {
            string name = mDownloadedPath;
            name = name.TrimStart(new char[] { '\\' });
            name = name.TrimStart(new char[] { '/' });
            mDownloadedPath = Path.Combine(ResourceHelper.getResourcePath(), name);

            return !ResourceHelper.validateLocalResource(Directory.GetCurrentDirectory(), name, mMD5);            
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected virtual void install()
        {
            if (isNeedToDownload())
            {
                downloadAction();
            }
            else
            {
                installAction();
            }
        }

        /// <summary>
        /// Only a backslash after index 0 counts. The first block creates the parent folder and the
        /// second deletes it recursively, so earlier content is gone before the download. An
        /// exception gives onDownloadFinish(false), while success sends no onDownloadFinish, so the
        /// listener next hears onInstallStart.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected void downloadAction()
        {
            if (mListener != null)
            {
                mListener.onDownloadStart(mName);
            }

            try
            {
                int index = mDownloadedPath.LastIndexOf(@"\");
                if (index > 0)
                {
                    string path = mDownloadedPath.Substring(0, index);
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                }

                int secIndex = mDownloadedPath.LastIndexOf(@"\");
                if (secIndex > 0)
                {
                    string temp = mDownloadedPath.Substring(0, secIndex);
                    if (Directory.Exists(temp))
                    {
                        Directory.Delete(temp, true);
                    }
                }

                _downloader = new NewDownloader(Path.GetFileName(mDownloadedPath),
                    Path.GetDirectoryName(mDownloadedPath), mMD5, mDownloadUrl);
                _downloader.ProgressChanged += new EventHandler(downloader_ProgressChanged);
                _downloader.DownloadFinished += new EventHandler(downloader_DownloadFinished);
                _downloader.download();
            }
            catch
            {
                if (mListener != null)
                {
                    mListener.onDownloadFinish(mName, false);
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void downloader_DownloadFinished(object sender, EventArgs e)
        {
            // Other argument types make de null and throw here.
            NewDownloader.DownloadFinishedEventArgs de = e as NewDownloader.DownloadFinishedEventArgs;
            if (de.IsSuccess)
            {
                installAction();
            }
            else
            {
                if (mListener != null)
                {
                    mListener.onDownloadFinish(mName, false);
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void downloader_ProgressChanged(object sender, EventArgs e)
        {
            if (mListener != null)
            {
                AddTask.ProgressEventArgs de = e as AddTask.ProgressEventArgs;
                mListener.onDownloadProgress(mName, de.Value, de.MaxValue);
            }
        }
       
        /// <summary>
        /// For "...\res\drv\pkg.zip.smarta", mUnzipPath is "...\res\drv" and mZipFullPath is
        /// "...\res\drv\pkg.zip"; any other name is used as the zip itself. Each failure path shown
        /// ends in onInstallFinished(false).
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected virtual void installAction()
        {
            if (mListener != null)
            {
                mListener.onInstallStart(mName);
            }

            int hasLastIndex = mDownloadedPath.LastIndexOf(@"\");
            if (hasLastIndex < 0)
            {
                onInstallFinished(mName, false);
                return;
            }

            mUnzipPath = mDownloadedPath.Substring(0, hasLastIndex);
            // Decryption is skipped when the zip already exists, and both the zip and the folder
            // are queued for deletion.
            if (mDownloadedPath.EndsWith(@".zip.smarta"))
            {
                mZipFullPath = mDownloadedPath.Substring(0, mDownloadedPath.LastIndexOf(@"."));
                mListNeedDelete.Add(mZipFullPath);
                mListNeedDelete.Add(mUnzipPath);
                if (!File.Exists(mZipFullPath))
                {
                    EnciphermentUtils.EnciphermentUtils.DecryptData(mDownloadedPath, mZipFullPath);
                }
            }
            else
            {
                mZipFullPath = mDownloadedPath;
            }

            // An empty leftover folder is removed so extraction runs again, while a folder with
            // content is kept and extraction is skipped.
            if (Directory.Exists(mUnzipPath))
            {
                DirectoryInfo dirInfo = new DirectoryInfo(mUnzipPath);
                if (dirInfo.GetFiles().Length == 0 && dirInfo.GetDirectories().Length == 0)
                {
                    dirInfo.Delete(true);
                }
            }

            if (!Directory.Exists(mUnzipPath) && !CommonHelper.unzipAsDir(mZipFullPath, mUnzipPath))
            {
                onInstallFinished(mName, false);
                return;
            }

            string tmpPath = getExcutePath();
            if (tmpPath != null)
            {
                mLastDirPath = tmpPath;
                mPath = Path.Combine(tmpPath, mFileName);
                // When the plain file is missing, its ".smarta" copy is decrypted beside it, and
                // the plain file is queued for deletion.
                string encFile = mPath + ".smarta";
                if (File.Exists(encFile))
                {
                    mListNeedDelete.Add(mPath);
                    if (!File.Exists(mPath))
                    {
                        EnciphermentUtils.EnciphermentUtils.DecryptData(encFile, mPath);
                    }
                }
                if (!File.Exists(mPath))
                {
                    onInstallFinished(mName, false);
                    return;
                }

                bool b = excuteCommand();
                onInstallFinished(mName, b);
            }
            else
            {
                onInstallFinished(mName, false);
            }
        }
        /// <summary>
        /// Cleanup runs before the listener hears the result, on success and failure alike.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected void onInstallFinished(string name, bool isSucceed)
        {
            foreach (string s in mListNeedDelete)
            {
                CommonHelper.DeleteWhaterverOnExist(s);
            }
            
            if (mListener != null)
            {
                mListener.onInstallFinished(name, isSucceed);
            }
        }

        /// <summary>
        /// getPreferredPath returns a subfolder name or mUnzipPath itself, and Equals tells them
        /// apart so the folder is not joined to itself. A null result fails the install.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected string getExcutePath()
        {
            string excutePath = null;
            String version = CheckWinVersion.getOSInfo();
            String path = getPreferredPath(version);
            if (path != null)
            {
                if (path.Equals(mUnzipPath))
                {
                    excutePath = mUnzipPath;
                }
                else
                {
                    excutePath = Path.Combine(mUnzipPath, path);
                }
            }

            return excutePath;
        }

        /**
         * 根据osInfo获取当前驱动应该使用的路径，避免32位操作系统使用64位驱动。
         * 当不存在相应驱动时，返回应该使用的路径，上层调用代码会认为驱动包安装错误
         * */
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected string getPreferredPath(string osInfo)
        {
            // Takes the first subfolder, in GetDirectories order, whose name contains osInfo
            // case-sensitively. Only when none matches does it use mUnzipPath itself, and only if
            // that folder holds files; otherwise it returns null.
            string prePath = null;
            DirectoryInfo dirInfo = new DirectoryInfo(mUnzipPath + @"\");
            DirectoryInfo[] dirs = dirInfo.GetDirectories();
            if (dirs != null && dirs.Length > 0)
            {
                foreach (DirectoryInfo dir in dirs)
                {
                    if (dir.Name.Contains(osInfo))
                    {
                        prePath = dir.Name;
                        break;
                    }
                }
            }

            if (prePath == null)
            {
                FileInfo[] files = dirInfo.GetFiles();
                if (files != null && files.Length > 0)
                {
                    prePath = mUnzipPath;
                }
            }

            return prePath;
        }
    }
}
