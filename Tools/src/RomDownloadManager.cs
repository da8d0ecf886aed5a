using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace Tools
{
    /// <summary>
    /// 固件下载状态
    /// </summary>
    public enum RomDownloadStauts
    {
        Waitting,
        Downloading,
        Pause,
        Success
    }

    /// <summary>
    /// 一个固件（ROM）的下载信息
    /// </summary>
    public class RomDownloadInfo
    {
        public RomDownloadInfo()
        {
        }

        public RomDownloadInfo(string productName, string boardId, string fileName, string size, string version,
            string serverPath, string id, string md5, string type, string localPath)
        {
            ModelName = productName;
            PackageName = boardId;
            FileName = fileName;
            Size = size;
            AndroidVersion = version;
            Url = serverPath;
            ID = id;
            MD5 = md5;
            Path = localPath;
        }

        public string ID { get; set; }
        public string FileName { get; set; }
        public string MD5 { get; set; }
        public string Size { get; set; }
        public string Url { get; set; }
        public string Icon { get; set; }
        public string PackageName { get; set; }
        public string StateDate { get; set; }
        public string ModelName { get; set; }
        public string AndroidVersion { get; set; }
        /// <summary>
        /// 本地保存路径
        /// </summary>
        public string Path { get; set; }
        public long Already { get; set; }
        public long Total { get; set; }
        /// <summary>
        /// 下载速度（KB/s）
        /// </summary>
        public double Speed { get; set; }
        public RomDownloadStauts RomDownloadStauts { get; set; }
    }

    /// <summary>
    /// 固件下载管理：下载到保存目录，已下载的固件记录在目录下的 roms.json 中
    /// </summary>
    public class RomDownloadManager
    {
        private readonly object mLock = new object();

        private readonly string mSaveFolder;

        private readonly string mListFilePath;

        private readonly List<RomDownloadInfo> mDownloadedRoms;

        private readonly Dictionary<string, RomDownloadInfo> mDownloadingRoms = new Dictionary<string, RomDownloadInfo>();

        private readonly Dictionary<string, DownloadTask> mDownloadTasks = new Dictionary<string, DownloadTask>();

        /// <summary>
        /// 正在下载的固件的进度
        /// </summary>
        public event Action<List<RomDownloadInfo>> RomDownloadProgress;

        /// <param name="saveFolder">固件保存目录（没有本地路径的固件下载到这里）</param>
        public RomDownloadManager(string saveFolder)
        {
            mSaveFolder = saveFolder;
            mListFilePath = System.IO.Path.Combine(saveFolder, "roms.json");
            mDownloadedRoms = File.Exists(mListFilePath)
                ? JsonConvert.DeserializeObject<List<RomDownloadInfo>>(File.ReadAllText(mListFilePath)) ?? new List<RomDownloadInfo>()
                : new List<RomDownloadInfo>();
        }

        /// <summary>
        /// 已下载完成的固件
        /// </summary>
        public List<RomDownloadInfo> GetDownloadedRoms()
        {
            lock (mLock)
            {
                return new List<RomDownloadInfo>(mDownloadedRoms);
            }
        }

        /// <summary>
        /// 开始（或继续）下载
        /// </summary>
        public void StartDownload(RomDownloadInfo info)
        {
            if (string.IsNullOrEmpty(info.Path))
            {
                info.Path = System.IO.Path.Combine(mSaveFolder, info.FileName);
            }
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(info.Path)));
            DownloadTask task = new DownloadTask(info.MD5, info.Url, info.Path);
            task.ProgressChanged += (already, total) =>
            {
                info.Already = already;
                info.Total = total;
                info.RomDownloadStauts = RomDownloadStauts.Downloading;
                OnProgress();
            };
            task.DownloadSpeed += speed => info.Speed = speed;
            task.DownloadSucceeded += (sender, e) =>
            {
                info.RomDownloadStauts = RomDownloadStauts.Success;
                info.StateDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                lock (mLock)
                {
                    mDownloadingRoms.Remove(info.ID);
                    mDownloadTasks.Remove(info.ID);
                    mDownloadedRoms.RemoveAll(rom => rom.ID == info.ID);
                    mDownloadedRoms.Add(info);
                    SaveDownloadedRoms();
                }
                OnProgress(info);
            };
            task.DownloadFailed += error =>
            {
                Logger.Logger.GetLogger(this).Error("固件下载失败：" + info.ID + " " + error);
                info.RomDownloadStauts = RomDownloadStauts.Pause;
                OnProgress();
            };
            lock (mLock)
            {
                DownloadTask old;
                if (mDownloadTasks.TryGetValue(info.ID, out old))
                {
                    old.Stop();
                }
                info.RomDownloadStauts = RomDownloadStauts.Waitting;
                mDownloadingRoms[info.ID] = info;
                mDownloadTasks[info.ID] = task;
            }
            OnProgress();
            task.Start();
        }

        /// <summary>
        /// 暂停下载（保留已下载的部分）
        /// </summary>
        public void StopDownload(string id)
        {
            RomDownloadInfo info;
            lock (mLock)
            {
                DownloadTask task;
                if (mDownloadTasks.TryGetValue(id, out task))
                {
                    task.Stop();
                }
                if (mDownloadingRoms.TryGetValue(id, out info))
                {
                    info.RomDownloadStauts = RomDownloadStauts.Pause;
                }
            }
            OnProgress();
        }

        /// <summary>
        /// 取消下载并删除已下载的部分
        /// </summary>
        public void CancelDownload(string id)
        {
            RomDownloadInfo info;
            lock (mLock)
            {
                DownloadTask task;
                if (mDownloadTasks.TryGetValue(id, out task))
                {
                    task.Stop();
                    task.Join();
                    mDownloadTasks.Remove(id);
                }
                if (mDownloadingRoms.TryGetValue(id, out info))
                {
                    mDownloadingRoms.Remove(id);
                    File.Delete(info.Path + ".tmp");
                }
            }
            OnProgress();
        }

        /// <summary>
        /// 删除已下载的固件文件及记录，全部删除成功时返回true
        /// </summary>
        public bool DeleteDownloadedRoms(List<string> ids)
        {
            bool result = true;
            lock (mLock)
            {
                foreach (RomDownloadInfo info in mDownloadedRoms.Where(rom => ids.Contains(rom.ID)).ToList())
                {
                    try
                    {
                        File.Delete(info.Path);
                        mDownloadedRoms.Remove(info);
                    }
                    catch (Exception ex)
                    {
                        Logger.Logger.GetLogger(this).Error("删除固件失败：" + info.Path, ex);
                        result = false;
                    }
                }
                SaveDownloadedRoms();
            }
            return result;
        }

        private void SaveDownloadedRoms()
        {
            Directory.CreateDirectory(mSaveFolder);
            File.WriteAllText(mListFilePath, JsonConvert.SerializeObject(mDownloadedRoms));
        }

        private void OnProgress(params RomDownloadInfo[] finished)
        {
            List<RomDownloadInfo> list;
            lock (mLock)
            {
                list = mDownloadingRoms.Values.Concat(finished).ToList();
            }
            RomDownloadProgress?.Invoke(list);
        }
    }
}
