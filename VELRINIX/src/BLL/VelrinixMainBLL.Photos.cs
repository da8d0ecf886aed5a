/*
 * Lets a script front end browse, copy, import, export and delete photos on a connected iPhone,
 * and also hosts a few device utility calls. Photos are found by walking photoProvider's buckets,
 * and each photo's Tag is read as an iPictures record that holds its device paths and local paths.
 * Progress goes back to the script as JSON of the same eight-key dictionary passed to the named
 * callback through CallJs. Folder import keeps its file list, position and cancel flag in
 * FirmwareInstallState, so ImportPhotoFolder must run before Retry, Skip or Cancel. On the Mac
 * platform the import and export calls return at once, and the conversion to MediaInfo yields
 * null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tools;
using System.Runtime.CompilerServices;
using System.IO;
using iPhoneMedia;
using WelraLix;
using System.Threading;

namespace VELRINIX.BLL
{
    public abstract partial class VelrinixMainBLL
    {
        #region private method

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<MediaInfo> GetPhotos()
        {
            // Reloads the provider first, so the buckets walked below reflect the device now
            // rather than an earlier load.
            photoProvider.DoLoading();
            List<MediaInfo> ret = new List<MediaInfo>();
            foreach (IBucket bucket in photoProvider.Buckets)
            {
                foreach (IPhoto photo in bucket.Photos)
                {
                    // Assumes every photo is an iOSPhoto whose Tag is an iPictures; any other
                    // photo makes this line throw a NullReferenceException.
                    iPictures iObj = (photo as iOSPhoto).Tag as iPictures;
                    // Only the folder for the thumbnail is prepared here; the thumbnail file
                    // itself is downloaded later by ShowThumb.
                    if (!Directory.Exists(Path.GetDirectoryName(iObj.ThumbLocPath)))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(iObj.ThumbLocPath));
                    }
                    // On Mac, ConvertToMediaInfo returns null, so the list then holds one null
                    // entry per photo.
                    MediaInfo item = ConvertToMediaInfo(iObj, iObj.ThumbLocPath);
                    ret.Add(item);
                }
            }
            return ret;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ShowThumb(String id)
        {
            // A null result means no bucket holds a photo with this id, or the match is not an
            // iOSPhoto.
            iOSPhoto iphoto = GetPhotosIPictures(id);
            if (iphoto == null)
            {
                FileNotFoundException ex = new FileNotFoundException(MyLanguageBLL.GetInstanace().FileIsNotExistInDeviceNoChange);
                throw ex;
            }
            iPictures iObj = iphoto.Tag as iPictures;
            if (!Directory.Exists(Path.GetDirectoryName(iObj.ThumbLocPath)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(iObj.ThumbLocPath));
            }
            // The device thumbnail path is the fixed Thumbs prefix, then PiciPath, then ".JPG".
            // For example, a PiciPath of "/a/b" gives ".../PhotoData/Thumbs/a/b.JPG".
            String piciPath = "/private/var/mobile/Media/PhotoData/Thumbs" + iObj.PiciPath + ".JPG";                        
            mForm.FileTool.DownFromPhone(piciPath, iObj.ThumbLocPath);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ShowPhoto(String id)
        {
            // Unlike ShowThumb, this reports a missing photo with the plain FileIsNotExistInDevice
            // message.
            iOSPhoto iphoto = GetPhotosIPictures(id);
            if (iphoto == null)
            {
                FileNotFoundException ex = new FileNotFoundException(MyLanguageBLL.GetInstanace().FileIsNotExistInDevice);
                throw ex;
            }
            iPictures iObj = iphoto.Tag as iPictures;
            // Copies the full image from its device path PiciPath to the local PicLocPath, and
            // does not create the target folder first.
            mForm.FileTool.DownFromPhone(iObj.PiciPath, iObj.PicLocPath);
        }

        #endregion  private method

        #region private method
        /// <summary>
        /// root路径存放的是iPictures对象，缩略图数据库存放的是MediaInfo格式数据，需要将iPictures转成MediaInfo来打开文件
        /// </summary>
        /// <param name="obj">iPictures对象</param>
        /// <param name="thumbLocPath">缩略图路径</param>
        /// <returns>MediaInfo对象</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private MediaInfo ConvertToMediaInfo(iPictures obj, String thumbLocPath)
        {
            // The Mac build gets no MediaInfo, and callers receive null.
            if (FileBackupPlatform.Mac == BuildConfiger.CurrentPlatform)
            {
                return null;
            }
            MediaInfo ret = new MediaInfo();
            ret.artist = "";
            ret.canRead = true;
            ret.canWrite = true;
            ret.count = 0;
            // The record's primaryKey becomes dbId. Size, name and local path are taken over,
            // while the media-only fields stay empty or zero.
            ret.dbId = obj.primaryKey;
            ret.duration = 0;
            ret.fileName = obj.filename;
            ret.filePath = obj.PicLocPath;
            ret.fileSize = obj.FileSize;
            ret.isDir = false;
            ret.mimetype = "";
            // The time is stored as the value GetLongTimeSecond computes, not as a DateTime.
            ret.modifiedDate = GetLongTimeSecond(obj.lastWriteDate_OnDB);
            ret.suffix = "";
            ret.thumbsPath = thumbLocPath;
            return ret;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private long GetLongTimeSecond(DateTime time)
        {
            // Ticks count 100-nanosecond units, so dividing the difference by 10000 gives
            // milliseconds since 1970-01-01. For example, a UTC time one second after the base
            // gives 10,000,000 ticks, and dividing by 10000 gives 1000.
            DateTime baseTime = new DateTime(1970,1,1);
            long ret = (time.ToUniversalTime().Ticks - baseTime.Ticks)/10000;
            return ret;
        }
        #endregion

        #region import and export

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ImportPhoto(String file, String progress_callback)
        {
            if (FileBackupPlatform.Mac == BuildConfiger.CurrentPlatform)
            {
                return;
            }
            Dictionary<String, Object> dic = new Dictionary<String, Object>();
            try
            {
                // All eight keys are added first, so every JSON message has the same shape even
                // when most values are null.
                dic.Add("isDone", true);
                dic.Add("fileName", null);
                dic.Add("index", null);
                dic.Add("count", null);
                dic.Add("action", null);
                dic.Add("strategy", null);
                dic.Add("status", null);
                dic.Add("msg", null);

                dic["fileName"] = file;
                // A single-file import always reports index 1 and count 0. The folder loop instead
                // reports a zero-based index and the real count.
                dic["index"] = 1;
                dic["count"] = 0;
                dic["action"] = MyLanguageBLL.GetInstanace().RestoringFile;
                // Status 2 is sent before the copy and status 4 after it. If the copy fails, the
                // catch block sends status 3 and then rethrows.
                dic["status"] = 2;

                String result = ToJson(true, dic);
                dynamic[] args = new dynamic[1];
                args[0] = result;
                CallJs(progress_callback, args);
                // Passes null as the first argument and the local file path as the second.
                photoProvider.NewOnePhonePhoto(null, file);
                dic["action"] = MyLanguageBLL.GetInstanace().Arrangeing;
                dic["status"] = 4;
                result = ToJson(true, dic);
                args[0] = result;
                CallJs(progress_callback, args);
            }
            catch (Exception ex)
            {
                // The dictionary still holds whatever values were set before the failure, so the
                // script sees the last fileName and action together with status 3.
                dic["status"] = 3;
                String result = ToJson(true, dic);
                dynamic[] args = new dynamic[1];
                args[0] = result;
                CallJs(progress_callback, args);
                throw ex;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ImportPhotoFolder(String folder, String progress_callback)
        {
            if (FileBackupPlatform.Mac == BuildConfiger.CurrentPlatform)
            {
                return;
            }
            // A missing folder is rejected with an exception, before any progress message is sent.
            if (!Directory.Exists(folder))
            {
                throw new Exception(MyLanguageBLL.GetInstanace().FolderIsNotExists);
            }
            // Searches all subfolders with the pattern from the language resources, then keeps
            // only the extensions listed below.
            String[] files = Directory.GetFiles(folder, MyLanguageBLL.GetInstanace().AllPicFilter, SearchOption.AllDirectories);
            // The comparison is exact and case-sensitive, so only all-lower or all-upper forms
            // pass. A file named "x.Jpg" is dropped.
            var picQuery =
                from file in files
                let fileExtension = Path.GetExtension(file)
                where fileExtension == ".jpg" 
                || fileExtension == ".png" 
                || fileExtension == ".gif" 
                || fileExtension == ".dib" 
                || fileExtension == ".jpeg" 
                || fileExtension == ".jp2" 
                || fileExtension == ".j2k" 
                || fileExtension == ".bmp" 
                || fileExtension == ".ico" 
                || fileExtension == ".tiff"
                || fileExtension == ".JPG" 
                || fileExtension == ".PNG" 
                || fileExtension == ".GIF" 
                || fileExtension == ".DIB" 
                || fileExtension == ".JPEG" 
                || fileExtension == ".JP2" 
                || fileExtension == ".J2K" 
                || fileExtension == ".BMP" 
                || fileExtension == ".ICO" 
                || fileExtension == ".TIFF"
                select file;
            String[] vedios = picQuery.ToArray();

            // A new ActionState replaces the state of any earlier folder run, including its
            // position and cancel flag.
            FirmwareInstallState = new ActionState();
            FirmwareInstallState.Files = vedios;
            FirmwareInstallState.Callback = progress_callback;
            ImportPhotoFolderLoop();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ImportPhotoFolderLoop()
        {
            // On Mac the loop does nothing, so no callback is ever called.
            if (FileBackupPlatform.Mac != BuildConfiger.CurrentPlatform)
            {
                Dictionary<String, Object> dic = new Dictionary<String, Object>();
                dic.Add("isDone", true);
                dic.Add("fileName", null);
                dic.Add("index", null);
                dic.Add("count", null);
                dic.Add("action", null);
                dic.Add("strategy", null);
                dic.Add("status", null);
                dic.Add("msg", null);
                // An empty file list is reported once with status 6 and action 0. The for loop
                // below then runs zero times.
                if (FirmwareInstallState.Files.Length == 0)
                {
                    dic["status"] = 6;
                    dic["action"] = 0;
                    String result0 = ToJson(true, dic);
                    dynamic[] args0 = new dynamic[1];
                    args0[0] = result0;
                    CallJs(FirmwareInstallState.Callback, args0);
                }
                // Resumes from FirmwareInstallState.Index, which moves past each imported file. A retry
                // therefore restarts at the file that failed, and skip passes over it.
                int index = FirmwareInstallState.Index;
                int count = FirmwareInstallState.Files.Length;
                for (int i = index; i < count; i++)
                {
                    String file = FirmwareInstallState.Files[i];
                    // Cancel is checked before each file and again after each copy. It is only
                    // noticed between steps and does not stop a copy already in progress.
                    if (FirmwareInstallState.IsCancel)
                    {
                        break;
                    }
                    try
                    {
                        dic["fileName"] = file;
                        // Reports i, which is zero-based. The first of three files is sent as
                        // index 0 with count 3.
                        dic["index"] = i;
                        dic["count"] = count;
                        dic["action"] = MyLanguageBLL.GetInstanace().RestoringFile;
                        dic["status"] = 2;
                        String result = ToJson(true, dic);
                        dynamic[] args = new dynamic[1];
                        args[0] = result;
                        CallJs(FirmwareInstallState.Callback, args);
                        // Blocks until the provider has added this file to the device.
                        photoProvider.NewOnePhonePhoto(null, file);
                        if (FirmwareInstallState.IsCancel)
                        {
                            // When cancel is seen here, Index is not advanced, so Index still
                            // points at a file that was already copied.
                            break;
                        }
                        dic["action"] = MyLanguageBLL.GetInstanace().Arrangeing;
                        dic["status"] = 4;
                        result = ToJson(true, dic);
                        args[0] = result;
                        CallJs(FirmwareInstallState.Callback, args);
                        // Index moves forward only after the success message. For example, if a
                        // failure happens at i=1 of 3 files, Index stays 1.
                        FirmwareInstallState.Index += 1;
                    }
                    catch (Exception)
                    {
                        // The failed file is reported with status 3 and the loop stops. The
                        // exception is not passed on, and the script decides whether to retry,
                        // skip or cancel.
                        dic["status"] = 3;
                        String result = ToJson(true, dic);
                        dynamic[] args = new dynamic[1];
                        args[0] = result;
                        CallJs(FirmwareInstallState.Callback, args);
                        break;
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ImportPhotoFolderRetry()
        {
            // Re-enters the loop at the stored Index, so the failed file is tried again. This
            // needs an earlier ImportPhotoFolder call to have set FirmwareInstallState.
            ImportPhotoFolderLoop();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ImportPhotoFolderSkip()
        {
            // Moves past the failed file before resuming. For example, with 3 files and a failure
            // at Index 1, Index becomes 2 and only the last file is imported.
            FirmwareInstallState.Index += 1 ;
            ImportPhotoFolderLoop();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ImportPhotoFolderCancel()
        {
            // Only sets the flag, which the running or next loop pass checks between steps.
            // Nothing in this code clears it.
            FirmwareInstallState.IsCancel = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ExportPhoto(String id, String folder, String progress_callback)
        {
            if (FileBackupPlatform.Mac == BuildConfiger.CurrentPlatform)
            {
                return;
            }
            Dictionary<String, Object> dic = new Dictionary<String, Object>();
            try
            {
                // Export messages carry isDone false and a strategy text, while import messages
                // carry isDone true.
                dic.Add("isDone", false);
                dic.Add("fileName", null);
                dic.Add("index", null);
                dic.Add("count", null);
                dic.Add("action", null);
                dic.Add("strategy", MyLanguageBLL.GetInstanace().BackuppIsRequired);
                // Status 2 is sent before the photo lookup, so an unknown id still produces a
                // status 2 message, then a status 3 message, and then the exception.
                dic.Add("status", 2);
                dic.Add("msg", null);

                String result = ToJson(true, dic);
                dynamic[] args = new dynamic[1];
                args[0] = result;
                CallJs(progress_callback, args);

                iOSPhoto iphoto = GetPhotosIPictures(id);
                if (iphoto == null)
                {
                    FileNotFoundException ex = new FileNotFoundException(MyLanguageBLL.GetInstanace().FileIsNotExistInDevice);
                    throw ex;
                }
                iPictures iObj = iphoto.Tag as iPictures;
                String piciPath = iObj.PiciPath;
                // The target keeps the photo's device file name inside the chosen folder.
                String path = Path.Combine(folder, iObj.filename);
                mForm.FileTool.DownFromPhone(piciPath, path);

                dic["fileName"] = path;
                dic["status"] = 4;
                dic["action"] = MyLanguageBLL.GetInstanace().Arrangeing;
                result = ToJson(true, dic);
                args[0] = result;
                CallJs(progress_callback, args);
            }
            catch (Exception ex)
            {
                dic["status"] = 3;
                String result = ToJson(true, dic);
                dynamic[] args = new dynamic[1];
                args[0] = result;
                CallJs(progress_callback, args);
                throw ex;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeletePhoto(String id)
        {
            iOSPhoto iphoto = GetPhotosIPictures(id);
            if (iphoto == null)
            {
                FileNotFoundException ex = new FileNotFoundException(MyLanguageBLL.GetInstanace().FileIsNotExistInDevice);
                throw ex;
            }
            // Photos in the roll album bucket are refused, and only photos in other buckets reach
            // the provider's delete.
            if (iphoto.Bucket.Type == BucketType.RollAlbum)
            {
                throw new NotSupportedException(MyLanguageBLL.GetInstanace().RollAlbumCannotBeDelete);
            }

            photoProvider.DeleteOnePhoto(iphoto);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private iOSPhoto GetPhotosIPictures(String id)
        {
            // Every bucket is scanned without stopping early, so if an id appears more than once,
            // the last match wins.
            IPhoto photo = null;
            foreach (IBucket bucket in photoProvider.Buckets)
            {
                foreach (IPhoto p in bucket.Photos)
                {
                    if (p.ID == id)
                    {
                        photo = p;
                    }
                }
            }
            return photo as iOSPhoto;
        }

        #endregion import and export

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RepairFlashback(String callback)
        {
            // Runs on a thread-pool thread, so the method returns at once and completion is
            // reported only through the callback.
            ThreadPool.QueueUserWorkItem(new WaitCallback(delegate
                {
                    // Creates an empty marker file and then waits, checking every 200 ms, until
                    // something removes it. There is no timeout, so the worker waits for as long
                    // as the file exists.
                    File.Create(FileConstant.RepairFlashbackFile).Close();
                    String command = FileConstant.FileBackupIpodServer;
                    while (true)
                    {
                        if (!File.Exists(FileConstant.RepairFlashbackFile))
                        {
                            break;
                        }
                        Thread.Sleep(200);
                    }

                    // Starts the command with no extra arguments, after the marker file is gone.
                    Tools.ProcessHelper.SilentRun(command, "");

                    // Polls every 200 ms until the IPodService process is listed. It also has no
                    // timeout, so the callback never fires if that process never appears.
                    while (true)
                    {
                        Thread.Sleep(200);
                        if (Tools.ProcessHelper.IsProcessExist(
                            FileConstant.IPodService)
                        )
                        {
                            break;
                        }
                    }
                    // The callback receives the JSON of the string "succ" directly, not wrapped in
                    // an args array as in the other callbacks here.
                    CallJs(callback, ToJson(true, "succ"));
                }));
        }

        /// <summary>
        /// 检查是否有iTunes
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CheckItunes()
        {
            return ItunesDetector.CheckItunes();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RefreshStorageInfo(String callback)
        {
            // Runs on the calling thread, and the callback is called before this method returns.
            StorageInfo storageInfo = mVelrinixClient.RefreshStorageInfo();
            dynamic[] args = new dynamic[1];
            Dictionary<String, String> ht = new Dictionary<String, String>();

            // Both sizes are sent as strings produced by ToString, not as numbers.
            ht.Add("sdAvailableSize", storageInfo.SdAvailableSize.ToString());
            ht.Add("memoryAvailableSize", storageInfo.MemoryAvailableSize.ToString());
            args[0] = ToJson(true, ht);
            CallJs(callback, args);
        }
    }
}
