/*
 * Keeps a local working copy of the device's photo database and thumbnail files, edits that copy,
 * and pushes pictures, albums and the database back to the device through the Form1 file tool and
 * the iOSPhotoATH sync object. The constructor prepares the local cache, and Init downloads the
 * database files, reads entity numbers from Z_PRIMARYKEY and installs bookkeeping triggers.
 * LoadGalleryPictures then fills the shared bucket list and creates the sync object that album and
 * library-photo operations need. New pictures get a remote folder, a numbered file name and a free
 * thumbnail slot, are written locally and into the device thumbnail files, and are recorded in the
 * shared lists held by iOSPhotoCommonData.I. SyncToPhone uploads the edited database under
 * temporary names, swaps them in, and re-creates the triggers it dropped first.
 */
using ID3;
using Nt.Tool;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;

using System.ComponentModel;

namespace iPhoneMedia
{
    public class iOSPhotoManagerEX : IiOSPhotoManager, IiOSGalleryManager, IiOSPictureManager, IiOSPhotoBackupRestore
    {
        /// <summary>
        /// Set to true by local edits that still have to reach the device (an edited picture, a new
        /// album, a deleted picture); only SyncToPhone clears it, at its very end.
        /// </summary>
        private bool m_bNeedSync = false;
        private BackgroundWorker _downloadThumbFileWorker;
        private bool _downloadThumbOK;
        /// <summary>
        /// When true, SyncToPhone also uploads the local thumbnail files; SyncToPhone resets it to
        /// false once the upload and rename are done.
        /// </summary>
        private bool _isUpdateFileOfiThmb;
        private Form1 _device;
        private iOSPhotoReader _PhotoReader;
        /// <summary>
        /// Created in LoadGalleryPictures rather than in the constructor, so album creation on
        /// newer devices, library-photo adds, album deletes, bucket renames and Normal/All photo
        /// deletes need LoadGalleryPictures to have run first.
        /// </summary>
        private iOSPhotoATH _ATH;

        public iOSPhotoManagerEX(Form1 device, string photoFolder)
        {
            this._downloadThumbFileWorker = null;
            this._downloadThumbOK = true;
            this._isUpdateFileOfiThmb = false;
            iOSPhotoCommonData.CreateInstance();

            // A new ReaderWriterLock is installed on the shared data; GetPhotoDataAccess holds it
            // as a reader only while it obtains a connection.
            iOSPhotoCommonData.I.DataAccessLock = new System.Threading.ReaderWriterLock();
            if (!string.IsNullOrEmpty(photoFolder))
            {
                // With photoFolder "C:\P" the cache root becomes "C:\P\Media" and the data root
                // "C:\P\Media\PhotoData\Data".
                iOSPhotoCommonData.I._localCacheRoot = Path.Combine(photoFolder, "Media");

                iOSPhotoCommonData.I.LocalPhotoDataRoot = Path.Combine(iOSPhotoCommonData.I.LocalCacheRoot, @"PhotoData\Data");
                string path = Path.Combine(iOSPhotoCommonData.I.LocalCacheRoot, "PhotoData");
                if (Directory.Exists(path))
                {
                    // Each subfolder of PhotoData that holds the first file named in SqliteFiles
                    // has that database opened and closed once through the data service; the
                    // continue still runs the finally block, so every access object opened here is
                    // disposed.
                    string[] directories = Directory.GetDirectories(path);
                    foreach (string str2 in directories)
                    {
                        string sqlitePath = Path.Combine(str2, iOSPhotoCommonData.I.SqliteFiles[0]);
                        if (File.Exists(sqlitePath))
                        {
                            ILibDataAccess dataAccess = null;
                            try
                            {
                                dataAccess = this.GetPhotoDataAccess(sqlitePath);
                                if (dataAccess != null)
                                {
                                    dataAccess.Close();
                                }
                                continue;
                            }
                            finally
                            {
                                if (dataAccess != null)
                                {
                                    dataAccess.Dispose();
                                }
                            }
                        }
                    }
                }
                // The data folder is cleared and re-created, and the returned path replaces
                // LocalPhotoDataRoot; Init then downloads the database files into it.
                iOSPhotoCommonData.I.LocalPhotoDataRoot = ProviderHelper.ClearAndCreateNewFolder(iOSPhotoCommonData.I.LocalPhotoDataRoot);
            }
            // _device and _PhotoReader must be set before Init, because Init downloads the
            // database through the reader and reads thumbnail formats from the device.
            this._device = device;
            this._PhotoReader = new iOSPhotoReader(device);
            this.Init();
        }

        public System.Drawing.Size DefaultThumbSize
        {
            // Size of the first thumbnail format Init found; Size.Empty when the format list is
            // empty.
            get => 
                ((iOSPhotoCommonData.I.ithmbInfo.Count > 0) ? new System.Drawing.Size(iOSPhotoCommonData.I.ithmbInfo[0].Width, iOSPhotoCommonData.I.ithmbInfo[0].Height) : System.Drawing.Size.Empty);
        }

        public int FastGetPictureCount(Form1 device) => 
            this._PhotoReader.FastGetPictureCount(device);

        public void LoadGalleryPictures(Form1 device, LibDictionaryObservableCollection<string, IBucket> buckets)
        {
            // Library records are loaded before buckets are built. Any exception while building
            // buckets is swallowed, so AllBucket can stay unset, yet _ATH is still created
            // afterwards.
            this._PhotoReader.LoadData(PHOTO_TYPE.LIBRARY);
            try
            {
                this._PhotoReader.LoadAlbumBucketAndPictures(buckets);
                // The master bucket is added to the shared Buckets list before it is filled, and
                // AllBucket is assigned only after it is filled.
                iOSBucket item = PhotoManagerHelper.CreateMasterBucket(buckets, null);
                iOSPhotoCommonData.I.Buckets.Add(item);
                this._PhotoReader.LoadMasterBucketAndPictures(buckets, item);
                iOSPhotoCommonData.I.AllBucket = item;
            }
            catch (Exception)
            {
            }
            this._ATH = new iOSPhotoATH(this._device);
        }

        /// <summary>
        /// Loads the replacement image from disk, passes it to the image overload and disposes it
        /// afterwards; returns null when localPath does not exist.
        /// </summary>
        private iPictures EditPictures(string localPath, iPictures pic)
        {
            if (File.Exists(localPath))
            {
                string thumbiPath = pic.ThumbiPath;
                string piciPath = pic.PiciPath;
                System.Drawing.Image originalImg = ImageHelper.GetImageFormFile(localPath);
                iPictures pictures = this.EditPictures(originalImg, pic);
                originalImg.Dispose();
                return pictures;
            }
            return null;
        }

        /// <summary>
        /// Replaces a picture's content: the local thumbnail and full copies are deleted and
        /// redrawn from newImage, the device metadata file and picture are deleted, the redrawn
        /// full copy is uploaded to PiciPath, and slot thumbnailIndex in the device thumbnail files
        /// is overwritten. The caller keeps ownership of newImage; returns null when it is null.
        /// </summary>
        private iPictures EditPictures(System.Drawing.Image newImage, iPictures pic)
        {
            if (newImage != null)
            {
                string thumbiPath = pic.ThumbiPath;
                string piciPath = pic.PiciPath;
                System.Drawing.Image originalImg = newImage;
                string thumbLocPath = pic.ThumbLocPath;
                string picLocPath = pic.PicLocPath;
                if (File.Exists(thumbLocPath))
                {
                    File.Delete(thumbLocPath);
                }
                if (File.Exists(picLocPath))
                {
                    File.Delete(picLocPath);
                }
                // ReDrawImage writes both local files from one image, so the upload below sends
                // the freshly drawn copy and not the caller's source file.
                PhotoManagerHelper.ReDrawImage(originalImg, thumbLocPath, picLocPath);
                if (!string.IsNullOrEmpty(pic.MetadataPath))
                {
                    // The device metadata file is deleted only when a path is recorded for it.
                    this._device.FileTool.DeleteFile(pic.MetadataPath);
                }
                if (!string.IsNullOrEmpty(pic.PiciPath))
                {
                    this._device.FileTool.DeleteFile(pic.PiciPath);
                }
                this._device.FileTool.SendFile(picLocPath, pic.PiciPath, null);
                // The thumbnail result of WriteToIthmb is not kept here; only the device slot is
                // updated.
                this.WriteToIthmb(originalImg, pic.thumbnailIndex, pic.UUID, false);
                this.m_bNeedSync = true;
                return pic;
            }
            return null;
        }

        public bool SyncData(Form1 device) => 
            true;

        /// <summary>
        /// Drops the nine triggers that InitDatabase creates, as one batch in one transaction. If
        /// any statement fails, for example because a trigger is absent, the batch is rolled back
        /// silently and none are dropped.
        /// </summary>
        private void DropTrigger(ILibDataAccess dataAccess)
        {
            string trigger = " drop trigger {0};";
            string sql = "" + string.Format(trigger, "trggr_after_ins_AAssetAttri") + string.Format(trigger, "trggr_after_del_AAssetAttri") + string.Format(trigger, "trggr_after_ins_GAsset") + string.Format(trigger, "trggr_after_del_GAsset") + string.Format(trigger, "trggr_after_ins_GAlbum") + string.Format(trigger, "trggr_after_del_GAlbum") + string.Format(trigger, "trggr_after_ins_5AlbumList") + string.Format(trigger, "trggr_after_ins_6Assets") + string.Format(trigger, "trggr_after_del_6Assets");
            dataAccess.BeginTransaction();
            try
            {
                dataAccess.ExecuteNonQuery(sql);
                dataAccess.Commit();
            }
            catch (Exception)
            {
                dataAccess.Rollback();
            }
        }

        private void ClearConnections()
        {
            // Called from SyncToPhone after the triggers are dropped and before the local
            // Photos.sqlite is sent to the device.
            DataServiceHelper.DatabaseService.RemoveDatabaseConnections(Path.Combine(iOSPhotoCommonData.I.LocalPhotoDataRoot, "Photos.sqlite"));
        }

        /// <summary>
        /// Uploads each thumbnail file that exists locally under LocalPhotoDataRoot\Thumbnails to
        /// the device thumbnail directory with ".temp" appended, and returns those remote paths for
        /// UpdateRemoteTempFile to rename. A format whose FileName is "t" goes to ThumbDirectory +
        /// "t.temp"; formats without a local file are skipped.
        /// </summary>
        private List<string> UploadiThmbFiles()
        {
            List<string> list = new List<string>();
            foreach (iThmbDB.IthmbInfo info in iOSPhotoCommonData.I.ithmbInfo)
            {
                string srcFile = Path.Combine(iOSPhotoCommonData.I.LocalPhotoDataRoot, "Thumbnails/" + info.FileName);
                if (File.Exists(srcFile))
                {
                    string str2 = iOSPhotoCommonData.I.ThumbDirectory + Path.GetFileName(info.FileName) + ".temp";
                    list.Add(str2);
                    // Any leftover temp file on the device is removed before sending.
                    this._device.FileTool.DeleteFile(str2);
                    // The progress handler is created once and kept in a static field shared by
                    // all instances.
                    if (_thumbTransferProgressHandler == null)
                    {
                        _thumbTransferProgressHandler = new DataTransferProgressHandler(OnThumbFileTransferProgress);
                    }
                    this._device.FileTool.SendFile(srcFile, str2, null);
                }
            }
            return list;
        }

        /// <summary>
        /// Order matters: triggers are dropped and the drop committed, then pooled connections are
        /// cleared, the thumbnail directory and its configuration file are ensured, files are
        /// uploaded under .temp names, swapped in, and finally the triggers are re-created on the
        /// local copy.
        /// </summary>
        private bool SyncToPhone()
        {
            ILibDataAccess dataAccess = this.GetPhotoDataAccess();
            try
            {
                // Dropping the triggers before the upload means the file sent to the device does
                // not carry them.
                this.DropTrigger(dataAccess);
            }
            finally
            {
                if (dataAccess != null)
                    dataAccess.Dispose();
            }
            this.ClearConnections();
            List<string> source = new List<string>();
            if (!this._device.FileTool.Exists(iOSPhotoCommonData.I.ThumbDirectory))
            {
                this._device.FileTool.CreateDirectory(iOSPhotoCommonData.I.ThumbDirectory);
            }
            // The configuration plist is written only when the device has none; a ProductType
            // starting with "iPad2" selects 0x447 for the format key, any other selects 0x448, and
            // the version key is 12.
            if (!this._device.FileTool.Exists(iOSPhotoCommonData.I.ThumbDirectory + "thumbnailConfiguration"))
            {
                Dictionary<object, object> dic = new Dictionary<object, object>();
                dic.Add("PLThumbnailManagerThumbnailFormatKey", this._device.ProductType.StartsWith("iPad2") ? 0x447 : 0x448);
                dic.Add("PLThumbnailManagerVersionKey", 12);
                // A leftover local temp file is deleted so CreatePlistString writes a new one; the
                // plist is uploaded only when creation succeeds, and the local temp file is then
                // removed.
                string tempFileName = ProviderCommonHelper.GetTempFileName();
                if (File.Exists(tempFileName))
                {
                    File.Delete(tempFileName);
                }
                if (this._device.Tool.CreatePlistString(dic, tempFileName))
                {
                    this._device.FileTool.SendFile(tempFileName, iOSPhotoCommonData.I.ThumbDirectory + "thumbnailConfiguration", null);
                    File.Delete(tempFileName);
                }
            }
            if (this._isUpdateFileOfiThmb)
            {
                source.AddRange(this.UploadiThmbFiles());
            }
            // Both database files go up under ".temp" names first; the live files on the device
            // are removed only in UpdateRemoteTempFile, after every upload has been sent.
            string destPath = iOSPhotoCommonData.I.PictureRootDirectory + "PhotoData/Photos.sqlite.temp";
            this._device.FileTool.DeleteFile(destPath);
            this._device.FileTool.SendFile(Path.Combine(iOSPhotoCommonData.I.LocalPhotoDataRoot, "Photos.sqlite"), destPath, null);
            source.Add(destPath);
            destPath = iOSPhotoCommonData.I.PictureRootDirectory + "PhotoData/Photos.sqlite.aside.temp";
            this._device.FileTool.DeleteFile(destPath);
            this._device.FileTool.SendFile(Path.Combine(iOSPhotoCommonData.I.LocalPhotoDataRoot, "Photos.sqlite.aside"), destPath, null);
            source.Add(destPath);
            this.UpdateRemoteTempFile(source);
            this._isUpdateFileOfiThmb = false;
            // The stacked-images cache on the device is deleted when present.
            if (this._device.FileTool.Exists("/PhotoData/Caches/StackedImages"))
            {
                this._device.FileTool.DeleteFile("/PhotoData/Caches/StackedImages");
            }
            // The triggers are re-created on the local copy so later local edits keep Z_PRIMARYKEY
            // and the cached album counts up to date.
            dataAccess = this.GetPhotoDataAccess();
            try
            {
                this.InitDatabase(dataAccess);
            }
            finally
            {
                if (dataAccess != null)
                    dataAccess.Dispose();
            }
            this.m_bNeedSync = false;
            return true;
        }

        /// <summary>
        /// Deletes every live database file named in SqliteFiles on the device, then for each
        /// uploaded path strips the trailing ".temp", deletes anything at that name and renames the
        /// temp file to it. Example: ".../PhotoData/Photos.sqlite.aside.temp" becomes
        /// "Photos.sqlite.aside". Every path in source must end in ".temp"; the method always
        /// returns true.
        /// </summary>
        private bool UpdateRemoteTempFile(List<string> source)
        {
            this.RemoveRemotePhotoSqlites();
            foreach (string str in source)
            {
                // Removes exactly five characters, the length of ".temp".
                string str2 = str.Remove(str.Length - 5, 5);
                this._device.FileTool.DeleteFile(str2);
                this._device.FileTool.Rename(str, Path.GetFileName(str2));
            }
            return true;
        }

        private void RemoveRemotePhotoSqlites()
        {
            string destPath = string.Empty;
            foreach (string str2 in iOSPhotoCommonData.I.SqliteFiles)
            {
                // With a file name "Photos.sqlite" this gives PictureRootDirectory +
                // "PhotoData/Photos.sqlite".
                destPath = string.Format("{0}PhotoData/{1}", iOSPhotoCommonData.I.PictureRootDirectory, str2);
                if (this._device.FileTool.Exists(destPath))
                {
                    this._device.FileTool.DeleteFile(destPath);
                }
            }
        }

        public bool BackupOnePhotoBase(Form1 device, IPhoto photo)
        {
            iOSPhoto tag = photo as iOSPhoto;
            iPictures pictures = tag.Tag as iPictures;
            // Only type 3 (set by AddFile_Camera for camera pictures) and type 0x100 (256, set for
            // library pictures) are downloaded; any other type reports success with no transfer.
            if ((pictures.type == 3) || (pictures.type == 0x100))
            {
                return (this.DownloadOnePhoto(device, photo) == TransferResult.Success);
            }
            return true;
        }

        public void BackupPrepare(string destFolder, IBucket[] buckets)
        {
            PhotoManagerHelper.BackupPrepare(destFolder, buckets);
        }

        public virtual List<IPhoto> GetBackupPhotos(IBucket[] buckets) =>
            PhotoManagerHelper.GetBackupPhotos(buckets);

        public List<IPhoto> GetNomalBucketPhotos(Dictionary<string, List<iOSBucket>> nomalBuckets, List<IPhoto> photos, string destFolder) =>
            null;

        public void RestoreNomalBucketPhotos(Dictionary<string, List<iOSBucket>> nomalBuckets, List<IPhoto> photos, string destFolder)
        {
        }

        /// <summary>
        /// The name "All" returns the shared AllBucket; any other non-empty name gets an in-memory
        /// bucket through NewAlbum.
        /// </summary>
        public IBucket CreateBucketForRestore(string name) =>
            this.NewAlbum(name);

        public int FastGetPhotoCount(Form1 device) =>
            this._PhotoReader.FastGetPhotoCount(device);

        /// <summary>
        /// Runs one SQL batch in its own transaction on a new connection; on failure it rolls back
        /// and rethrows, so callers such as SavePhoto see the error.
        /// </summary>
        private void EditPictureDataBase(string sql)
        {
            ILibDataAccess dataAccess = this.GetPhotoDataAccess();
            try
            {
                dataAccess.BeginTransaction();
                try
                {
                    dataAccess.ExecuteNonQuery(sql);
                    dataAccess.Commit();
                }
                catch (Exception ex)
                {
                    dataAccess.Rollback();
                    throw ex;
                }
            }
            finally
            {
                if (dataAccess != null)
                {
                    dataAccess.Dispose();
                }
            }
        }

        /// <summary>
        /// Re-renders and uploads the picture from localPath, stores any pending orientation,
        /// refreshes the photo item and, for Normal buckets, refreshes every other bucket entry
        /// that shares the same picture record. Always returns true once it completes.
        /// </summary>
        public bool SavePhoto(string localPath, IPhoto photo, LibDictionaryObservableCollection<string, IBucket> buckets)
        {
            iOSPhoto item = photo as iOSPhoto;
            iPictures tag = item.Tag as iPictures;
            iPictures pictures2 = this.EditPictures(localPath, tag);
            // A pending orientation (OrientationNew other than 0) is written for the record's
            // primary key, copied to the picture and the photo, then reset to 0 so it is not
            // applied twice. Example: OrientationNew 6 and primaryKey 42 give "update
            // ZGENERICASSET set ZORIENTATION=6 where  Z_PK=42".
            if (item.OrientationNew != 0)
            {
                string sql = "update ZGENERICASSET set ZORIENTATION=" + item.OrientationNew + " where  Z_PK=" + tag.primaryKey;
                this.EditPictureDataBase(sql);
                pictures2.orientation = item.Orientation = item.OrientationNew;
                item.OrientationNew = 0;
            }
            PhotoManagerHelper.iPictureToPhotoItem(pictures2, item);
            // Other buckets hold their own photo items pointing at the same iPictures tag; those
            // items are updated, and their cached local files, which still hold the old content,
            // are deleted.
            if (photo.Bucket.Type == BucketType.Normal)
            {
                foreach (iOSBucket bucket in buckets.ToArray())
                {
                    if (!ReferenceEquals(bucket, photo.Bucket))
                    {
                        foreach (iOSPhoto photo2 in bucket.Photos.ToArray())
                        {
                            if (photo2.Tag == tag)
                            {
                                PhotoManagerHelper.iPictureToPhotoItem(pictures2, photo2);
                                if (File.Exists(photo2.LocalPath))
                                {
                                    File.Delete(photo2.LocalPath);
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }

        private ILibDataAccess GetPhotoDataAccess(string sqlFile)
        {
            // Waits up to 5000 ms for the reader lock; if it is not granted, AcquireReaderLock
            // throws before the try block and the exception reaches the caller. The lock is
            // released before the returned connection is used.
            iOSPhotoCommonData.I.DataAccessLock.AcquireReaderLock(5000);
            ILibDataAccess access;
            try
            {
                try
                {
                    access = DataServiceHelper.DatabaseService.GetDataAccess(LibDatabaseKind.SQLite, sqlFile);
                }
                catch
                {
                    // Any failure in the data service yields null, so callers must allow for a
                    // null access object.
                    access = null;
                }
            }
            finally
            {
                iOSPhotoCommonData.I.DataAccessLock.ReleaseReaderLock();
            }
            return access;
        }

        public TransferResult DownloadOnePhoto(Form1 device, IPhotoBase photoBase)
        {
            return (this.DownLoadPictures((photoBase as iOSPhoto).Tag as iPictures, false, null, null) ? TransferResult.Success : TransferResult.Fail);
        }

        /// <summary>
        /// Picks the thumbnail or full-size local and device paths; returns true at once when the
        /// local file already exists. A thumbnail with a valid slot is built by CreatThumb;
        /// anything else is copied from the device with DowFile. Exceptions are rethrown unchanged.
        /// </summary>
        private bool DownLoadPictures(iPictures pic, bool isThumb, DataTransferProgressHandler progressCallback, DataTransferCompletedHandler completedCallback)
        {
            bool flag = false;
            try
            {
                string path = string.Empty;
                string srcPath = string.Empty;
                if (isThumb)
                {
                    path = pic.ThumbLocPath;
                    srcPath = pic.ThumbiPath;
                }
                else
                {
                    path = pic.PicLocPath;
                    srcPath = pic.PiciPath;
                }
                if (!File.Exists(path))
                {
                    string directoryName = Path.GetDirectoryName(path);
                    if (!Directory.Exists(directoryName))
                    {
                        // The local folder is created first so both the download and CreatThumb
                        // can write into it.
                        Directory.CreateDirectory(directoryName);
                    }
                    // A thumbnailIndex of -1 means no slot, so such thumbnails are downloaded from
                    // ThumbiPath like full pictures.
                    if (isThumb && (pic.thumbnailIndex != -1))
                    {
                        if (this.CreatThumb(pic) != null)
                        {
                            flag = true;
                        }
                    }
                    else
                    {
                        this._device.FileTool.DowFile(srcPath, path, null);
                        // Returns true once DowFile returns, without checking the local file.
                        return true;
                    }
                }
                else
                {
                    flag = true;
                }
            }
            catch (Exception)
            {
                throw;
            }
            return flag;
        }

        /// <summary>
        /// Builds a thumbnail for a picture: first from its slot in the device thumbnail files,
        /// trying each format in list order; failing that, from the downloaded full picture scaled
        /// to ProviderCommonHelper.PhotoSize. The result is also saved to ThumbLocPath when that
        /// file is absent, with save errors ignored; returns null if neither source works.
        /// </summary>
        private System.Drawing.Image CreatThumb(iPictures pic)
        {
            int thumbnailIndex = pic.thumbnailIndex;
            System.Drawing.Image o = null;
            this._device.ModelName.ToLower();
            foreach (iThmbDB.IthmbInfo info in iOSPhotoCommonData.I.ithmbInfo)
            {
                o = this.GetImageFromIthmbInfoWhenUSB(thumbnailIndex, info);
                if (o != null)
                {
                    // The first format that yields an image wins; later formats are not read.
                    break;
                }
            }
            // DownLoadPictures with isThumb false downloads the full picture to PicLocPath, which
            // is then read and scaled.
            if ((o == null) && this.DownLoadPictures(pic, false, null, null))
            {
                o = ImageHelper.MakeThumbnail(ImageHelper.GetImageFormFile(pic.PicLocPath), (int)ProviderCommonHelper.PhotoSize.Width, (int)ProviderCommonHelper.PhotoSize.Height);
            }
            if (!File.Exists(pic.ThumbLocPath))
            {
                try
                {
                    string directoryName = Path.GetDirectoryName(pic.ThumbLocPath);
                    if (!Directory.Exists(directoryName))
                    {
                        Directory.CreateDirectory(directoryName);
                    }
                    if (o != null)
                    {
                        o.Save(pic.ThumbLocPath);
                    }
                }
                catch (Exception)
                {
                }
            }
            return o;
        }

        /// <summary>
        /// Returns null when there is no photo or no thumbnail format; otherwise PhotoManagerHelper
        /// builds the thumbnail at the first format's size, using CreatThumb as the generator.
        /// </summary>
        public System.Drawing.Image DownloadThumbnail(IPhoto photo) =>
            ((((photo == null) || (iOSPhotoCommonData.I.ithmbInfo.Count == 0)) ? null : PhotoManagerHelper.DownloadThumbnail(photo, this._device, new System.Drawing.Size(iOSPhotoCommonData.I.ithmbInfo[0].Width, iOSPhotoCommonData.I.ithmbInfo[0].Height), new PhotoManagerHelper.GenerateThumbHandle(this.CreatThumb))));

        /// <summary>
        /// Reads one thumbnail from one device thumbnail file at slot imageIndex; returns null when
        /// the file is missing on the device or any step throws.
        /// </summary>
        private System.Drawing.Image GetImageFromIthmbInfoWhenUSB(int imageIndex, iThmbDB.IthmbInfo info)
        {
            System.Drawing.Image image = null;
            try
            {
                if (!this._device.FileTool.Exists(iOSPhotoCommonData.I.ThumbDirectory + info.FileName))
                {
                    return image;
                }
                // Note that the existence check above uses ThumbDirectory, while the stream is
                // opened on ThumbDirectoryUSB.
                using (System.IO.Stream fileStream = iPhoneFile.Open(this._device.IphonePrt, this._device.FileTool.afcHandle, iOSPhotoCommonData.I.ThumbDirectoryUSB + info.FileName, FileAccess.Read))
                {
                    image = iThmbDB.iThmb2Img(fileStream, info, imageIndex);
                }
            }
            catch (Exception)
            {
            }
            return image;
        }

        /// <summary>
        /// Prepares the local data folder, downloads the database files, loads the thumbnail
        /// formats, supplies a bundled database when none was downloaded, then reads entity numbers
        /// and installs triggers. Returns false when the download fails or any step throws.
        /// </summary>
        private bool Init()
        {
            try
            {
                if (!Directory.Exists(iOSPhotoCommonData.I.LocalCacheRoot))
                {
                    Directory.CreateDirectory(iOSPhotoCommonData.I.LocalCacheRoot);
                }
                if (!Directory.Exists(iOSPhotoCommonData.I.LocalPhotoDataRoot))
                {
                    Directory.CreateDirectory(iOSPhotoCommonData.I.LocalPhotoDataRoot);
                }
                // DownloadFiles fetches every file named in SqliteFiles; a false result stops Init
                // before any formats are loaded.
                if (!this._PhotoReader.DownloadFiles(iOSPhotoCommonData.I.SqliteFiles))
                {
                    return false;
                }
                // AddRange appends to the shared list; its first entry sets DefaultThumbSize and
                // the size DownloadThumbnail uses.
                iOSPhotoCommonData.I.ithmbInfo.AddRange(PhotoManagerHelper.GetThumbInfos(this._device).ToArray());
                this._downloadThumbOK = true;
                // When no Photos.sqlite was downloaded, the bytes of the Photos50 resource are
                // written in its place so the steps below always have a database to open.
                if (!System.IO.File.Exists(System.IO.Path.Combine(iOSPhotoCommonData.I.LocalPhotoDataRoot, "Photos.sqlite")))
                {
                    byte[] buffer = Resources.Photos50;
                    using (System.IO.FileStream stream2 = new System.IO.FileStream(System.IO.Path.Combine(iOSPhotoCommonData.I.LocalPhotoDataRoot, "Photos.sqlite"), FileMode.Create))
                    {
                        stream2.Write(buffer, 0, buffer.Length);
                        stream2.Flush();
                    }
                }
                ILibDataAccess dataAccess = this.GetPhotoDataAccess();
                try
                {
                    // InitParamsByDB must run before InitDatabase, because the trigger text is
                    // formatted with the entity numbers it fills in.
                    this.InitParamsByDB(dataAccess);
                    this.InitDatabase(dataAccess);
                }
                finally
                {
                    if (dataAccess != null)
                        dataAccess.Dispose();
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        private ILibDataAccess GetPhotoDataAccess() =>
            this.GetPhotoDataAccess(Path.Combine(iOSPhotoCommonData.I.LocalPhotoDataRoot, "Photos.sqlite"));

        /// <summary>
        /// Reads the entity number (Z_ENT) of seven entity names from Z_PRIMARYKEY into the shared
        /// data; returns false on any error, including a null table or a non-numeric value.
        /// </summary>
        private bool InitParamsByDB(ILibDataAccess dataAccess)
        {
            try
            {
                string[] strArray = new string[] { "Album", "GenericAsset", "GenericAlbum", "Asset", "WallpaperAsset", "AdditionalAssetAttributes", "AlbumList" };
                // The loop joins one test per name with " or ", giving "select [Z_ENT],[Z_NAME]
                // from [Z_PRIMARYKEY] where ([Z_NAME]='Album' or ... or [Z_NAME]='AlbumList');".
                string sql = "select [Z_ENT],[Z_NAME] from [Z_PRIMARYKEY] where (";
                for (int i = 0; i < strArray.Length; i++)
                {
                    sql = sql + string.Format("[Z_NAME]='{0}'", strArray[i]);
                    if ((i + 1) < strArray.Length)
                    {
                        sql = sql + " or ";
                    }
                }
                sql = sql + ");";
                DataTable table = null;
                // The query runs on a fresh connection from GetPhotoDataAccess, not on the
                // dataAccess argument.
                ILibDataAccess access = this.GetPhotoDataAccess();
                try
                {
                    table = access.ExecuteDataTable(sql);
                }
                finally
                {
                    if (access != null)
                        access.Dispose();
                }
                // Each row is matched by name; a name absent from the table leaves its shared
                // field unchanged.
                foreach (DataRow row in table.Rows)
                {
                    if (row[1].ToString() == strArray[0])
                    {
                        iOSPhotoCommonData.I.iAlbumENT = int.Parse(row[0].ToString());
                    }
                    else if (row[1].ToString() == strArray[1])
                    {
                        iOSPhotoCommonData.I.iGenericAssetENT = int.Parse(row[0].ToString());
                    }
                    else if (row[1].ToString() == strArray[2])
                    {
                        iOSPhotoCommonData.I.iGenericAlbumENT = int.Parse(row[0].ToString());
                    }
                    else if (row[1].ToString() == strArray[3])
                    {
                        iOSPhotoCommonData.I.iAssetENT = int.Parse(row[0].ToString());
                    }
                    else if (row[1].ToString() == strArray[4])
                    {
                        iOSPhotoCommonData.I.iWallpaperAssetENT = int.Parse(row[0].ToString());
                    }
                    else if (row[1].ToString() == strArray[5])
                    {
                        iOSPhotoCommonData.I.iAdditionalAssetAttributesEnt = int.Parse(row[0].ToString());
                    }
                    else if (row[1].ToString() == strArray[6])
                    {
                        iOSPhotoCommonData.I.iAlbumListENT = int.Parse(row[0].ToString());
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Installs nine triggers on the local database in one transaction. They keep
        /// Z_PRIMARYKEY.Z_MAX, the additional-attributes rows, the album-list links, the
        /// album-asset join ordering and the cached album counts consistent when rows are inserted
        /// or deleted. CREATE TRIGGER fails if a trigger of the same name exists, so the triggers
        /// must be absent; on failure the transaction rolls back and the exception is rethrown.
        /// </summary>
        private bool InitDatabase(ILibDataAccess dataAccess)
        {
            // Attribute triggers: an insert moves Z_MAX to the new key and links the asset to its
            // attribute row; a delete recomputes Z_MAX as the largest remaining key, or 0 when the
            // table is empty.
            string sql = "Create Trigger [trggr_after_ins_AAssetAttri] AFTER INSERT On [ZADDITIONALASSETATTRIBUTES] FOR EACH ROW \r\nBEGIN \r\nupdate [Z_PRIMARYKEY] SET Z_MAX=new.Z_PK where Z_ENT={5}; \r\nupdate [ZGENERICASSET] SET ZADDITIONALATTRIBUTES=new.Z_PK where Z_PK=new.ZASSET;\r\nEND;\r\nCreate Trigger [trggr_after_del_AAssetAttri] AFTER DELETE On [ZADDITIONALASSETATTRIBUTES] FOR EACH ROW \r\nBEGIN \r\nupdate [Z_PRIMARYKEY] SET Z_MAX=(\r\nselect case \r\nwhen (select count(*) from [ZADDITIONALASSETATTRIBUTES])=0 then 0\r\nelse max(Z_PK) \r\nend as x from [ZADDITIONALASSETATTRIBUTES])\r\nwhere Z_ENT={5}; \r\nEND;";
            // Asset triggers: an insert adds a matching attributes row, updates Z_MAX and
            // refreshes the cached video, photo and total counts of albums with ZKIND 1000 or
            // 1504; a delete removes the attributes row and the album join rows of that asset,
            // then refreshes the same counts.
            sql = sql + "Create Trigger [trggr_after_ins_GAsset] AFTER INSERT On [ZGENERICASSET] FOR EACH ROW \r\nBEGIN \r\nInsert Into [ZADDITIONALASSETATTRIBUTES] ([Z_ENT],[Z_OPT],[ZHIGHDYNAMICRANGETYPE],[ZORIGINALORIENTATION],[ZORIGINALHEIGHT],[ZORIGINALWIDTH],[ZASSET],[Z{1}_ASSET],[ZORIGINALFILENAME],[ZORIGINALPATH],[ZIMPORTSESSIONID],[ZORIGINALASSETSUUID]) \r\nvalues ({5},1,1,1, new.ZHEIGHT,new.ZWIDTH,new.Z_PK,new.Z_ENT,new.ZFILENAME,new.ZDIRECTORY,null,null);\r\nupdate [Z_PRIMARYKEY] SET Z_MAX=new.Z_PK where Z_ENT={1}; \r\nupdate [ZGENERICALBUM] set \r\nZCACHEDVIDEOSCOUNT=(select count(*) From MAIN.[ZGENERICASSET] WHERE ZKIND=1  AND Z_ENT={3} AND ZSAVEDASSETTYPE=3),\r\nZCACHEDPHOTOSCOUNT=(select count(*) From MAIN.[ZGENERICASSET] WHERE ZKIND=0  AND Z_ENT={3} AND ZSAVEDASSETTYPE=3),\r\nZCACHEDCOUNT= (select count(*) From MAIN.[ZGENERICASSET] WHERE (Z_ENT={3} AND ZSAVEDASSETTYPE=3))\r\nWHERE (ZKIND=1000 OR ZKIND=1504);\r\nEND;\r\nCreate Trigger [trggr_after_del_GAsset] AFTER DELETE On [ZGENERICASSET] FOR EACH ROW \r\nBEGIN \r\nupdate [Z_PRIMARYKEY] SET Z_MAX=(\r\nselect case \r\nwhen (select count(*) from [ZGENERICASSET])=0 then 0\r\nelse max(Z_PK) \r\nend as x from [ZGENERICASSET])\r\nwhere Z_ENT={1}; \r\ndelete from [ZADDITIONALASSETATTRIBUTES] where Z_PK=old.ZADDITIONALATTRIBUTES;\r\ndelete from [Z_{0}ASSETS] where [Z_{1}ASSETS]=old.Z_PK;\r\nupdate ZGENERICALBUM set \r\nZCACHEDVIDEOSCOUNT=(select count(*) From MAIN.[ZGENERICASSET] WHERE ZKIND=1  AND Z_ENT={3} AND ZSAVEDASSETTYPE=3),\r\nZCACHEDPHOTOSCOUNT=(select count(*) From MAIN.[ZGENERICASSET] WHERE ZKIND=0  AND Z_ENT={3} AND ZSAVEDASSETTYPE=3),\r\nZCACHEDCOUNT= (select count(*) From MAIN.[ZGENERICASSET]WHERE (Z_ENT={3} AND ZSAVEDASSETTYPE=3))\r\nWHERE (ZKIND=1000 OR ZKIND=1504);\r\nEND;";
            // Album triggers: an insert adds an album-list link with placeholder values -1 and 0,
            // which the album-list trigger then replaces with the list whose ZIDENTIFIER is 0 and
            // an ordering key of the current maximum plus 1024; a delete removes the album's links
            // and join rows.
            sql = sql + "Create Trigger [trggr_after_ins_GAlbum] AFTER INSERT On [ZGENERICALBUM] FOR EACH ROW \r\nBEGIN \r\ninsert into [Z_{2}ALBUMLISTS] ([Z_{2}ALBUMS],[Z_{6}ALBUMLISTS],[Z_FOK_{2}ALBUMS]) values(new.[Z_PK],-1,0);\r\nupdate [Z_PRIMARYKEY] SET Z_MAX=new.Z_PK where Z_ENT={2}; \r\nEND;\r\nCreate Trigger [trggr_after_del_GAlbum] AFTER DELETE On [ZGENERICALBUM] FOR EACH ROW \r\nBEGIN \r\ndelete from [Z_{2}ALBUMLISTS] where [Z_{2}ALBUMS]=old.[Z_PK];\r\ndelete from [Z_{0}ASSETS] where [Z_{0}ALBUMS]=old.[Z_PK];\r\nupdate [Z_PRIMARYKEY] SET Z_MAX=(select max(Z_PK) from [ZGENERICALBUM]) where Z_ENT={2}; \r\nEND;\r\nCreate Trigger [trggr_after_ins_5AlbumList] AFTER INSERT On [Z_{2}ALBUMLISTS] FOR EACH ROW \r\nBEGIN \r\nupdate [Z_{2}ALBUMLISTS] SET \r\n[Z_{6}ALBUMLISTS]=(select [Z_PK] from [ZALBUMLIST] where [ZIDENTIFIER]=0),\r\n[Z_FOK_{2}ALBUMS]=(select MAX(Z_FOK_{2}ALBUMS)+1024 from [Z_{2}ALBUMLISTS] where [Z_{6}ALBUMLISTS]=(select [Z_PK] from [ZALBUMLIST] where [ZIDENTIFIER]=0))\r\nwhere [Z_{6}ALBUMLISTS]=new.[Z_{6}ALBUMLISTS]; \r\nEND;";
            // Join triggers: inserting an album-asset row recounts that album, makes the new asset
            // its key asset and gives the row an ordering key of the current maximum plus 1024;
            // deleting recounts and makes the largest remaining asset key the key asset.
            sql = sql + "Create Trigger [trggr_after_ins_6Assets] AFTER INSERT On [Z_{0}ASSETS] FOR EACH ROW\r\nBEGIN\r\nupdate [ZGENERICALBUM] SET \r\n[ZCACHEDCOUNT]=(select count(*) from [Z_{0}ASSETS] where [Z_{0}ALBUMS]=new.[Z_{0}ALBUMS]),\r\n[ZCACHEDPHOTOSCOUNT]=(select count() from [ZGENERICASSET] join [Z_{0}ASSETS] on [Z_PK]=[Z_{1}ASSETS] where ([Z_{0}ASSETS].[Z_{0}ALBUMS]=new.[Z_{0}ALBUMS] AND [ZGENERICASSET].[ZKIND]=0)),\r\n[ZCACHEDVIDEOSCOUNT]=(select count() from [ZGENERICASSET] join [Z_{0}ASSETS] on [Z_PK]=[Z_{1}ASSETS] where ([Z_{0}ASSETS].[Z_{0}ALBUMS]=new.[Z_{0}ALBUMS] AND [ZGENERICASSET].[ZKIND]=1)),\r\n[ZKEYASSET] = (new.[Z_{1}ASSETS]),\r\n[Z{1}_KEYASSET] = {3}\r\nWHERE [Z_PK]=new.[Z_{0}ALBUMS];\r\nupdate [Z_{0}ASSETS] SET [Z_FOK_{1}ASSETS]=(SELECT MAX([Z_FOK_{1}ASSETS])+1024 from [Z_{0}ASSETS] WHERE [Z_{0}ALBUMS]=new.[Z_{0}ALBUMS]) \r\nWHERE ([Z_{0}ALBUMS]=new.[Z_{0}ALBUMS] AND [Z_{1}ASSETS]=new.[Z_{1}ASSETS]);\r\nEND;\r\nCreate Trigger [trggr_after_del_6Assets] AFTER DELETE On [Z_{0}ASSETS] FOR EACH ROW\r\nBEGIN\r\nupdate [ZGENERICALBUM] SET \r\n[ZCACHEDCOUNT]=(select count(*) from [Z_{0}ASSETS] where [Z_{0}ALBUMS]=old.[Z_{0}ALBUMS]),\r\n[ZCACHEDPHOTOSCOUNT]=(select count() from [ZGENERICASSET] join [Z_{0}ASSETS] on [Z_PK]=[Z_{1}ASSETS] where ([Z_{0}ASSETS].[Z_{0}ALBUMS]=old.[Z_{0}ALBUMS] AND [ZGENERICASSET].[ZKIND]=0)),\r\n[ZCACHEDVIDEOSCOUNT]=(select count() from [ZGENERICASSET] join [Z_{0}ASSETS] on [Z_PK]=[Z_{1}ASSETS] where ([Z_{0}ASSETS].[Z_{0}ALBUMS]=old.[Z_{0}ALBUMS] AND [ZGENERICASSET].[ZKIND]=1)),\r\n[ZKEYASSET]=(select Max(Z_{1}ASSETS) from [Z_{0}ASSETS] where [Z_{0}ALBUMS]=old.[Z_{0}ALBUMS])\r\nWHERE [Z_PK]=old.[Z_{0}ALBUMS];\r\nEND;";
            // Placeholder n takes element n of this array: {0} album, {1} generic asset, {2}
            // generic album, {3} asset, {5} attributes, {6} album list. With iAlbumENT 6,
            // "[Z_{0}ASSETS]" becomes "[Z_6ASSETS]".
            object[] args = new object[] { iOSPhotoCommonData.I.iAlbumENT, iOSPhotoCommonData.I.iGenericAssetENT, iOSPhotoCommonData.I.iGenericAlbumENT, iOSPhotoCommonData.I.iAssetENT, iOSPhotoCommonData.I.iWallpaperAssetENT, iOSPhotoCommonData.I.iAdditionalAssetAttributesEnt, iOSPhotoCommonData.I.iAlbumListENT };
            sql = string.Format(sql, args);
            dataAccess.BeginTransaction();
            try
            {
                dataAccess.ExecuteNonQuery(sql);
                dataAccess.Commit();
            }
            catch (Exception ex)
            {
                dataAccess.Rollback();
                throw ex;
            }
            return true;
        }

        /// <summary>
        /// Inserts an album row into the local database, then wraps the resulting folder in a
        /// Normal bucket; returns null when the insert fails.
        /// </summary>
        public IBucket CreateBucket(string name)
        {
            PhotoFolder folder = this.AddAlbum(name);
            if (folder != null)
            {
                iOSBucket bucket = new iOSBucket();
                this.PhotoFolder2Bucket(folder, bucket);
                return bucket;
            }
            return null;
        }

        /// <summary>
        /// Walks the array from the last element to the first and deletes only Normal buckets. The
        /// result is that of the last DeleteAlbum call, which is the Normal bucket with the lowest
        /// index; false when none is Normal.
        /// </summary>
        public bool DeleteBucket(params IBucket[] buckets)
        {
            bool flag = false;
            for (int i = buckets.Length - 1; i >= 0; i--)
            {
                iOSBucket bucket = buckets[i] as iOSBucket;
                if (bucket.Type == BucketType.Normal)
                {
                    flag = this.DeleteAlbum(bucket);
                }
            }
            return flag;
        }

        /// <summary>
        /// Collects every photo of the shared bucket with the same uuid and a deletion manifest for
        /// each, then asks the device to delete them. Only on PhoneNoneError are the photos cleared
        /// and the bucket and its folder removed from the shared lists; with no matching uuid the
        /// lists stay empty and the sync still runs.
        /// </summary>
        private bool DeleteAlbum(iOSBucket bucket)
        {
            List<AssetManifest> photos = new List<AssetManifest>();
            List<iOSPhoto> list2 = new List<iOSPhoto>();
            foreach (iOSBucket bucket2 in iOSPhotoCommonData.I.Buckets)
            {
                if (bucket2.uuid == bucket.uuid)
                {
                    foreach (iOSPhoto photo in bucket2.Photos)
                    {
                        photos.Add(this._ATH.GetDelAssetManifestEx(photo));
                        list2.Add(photo);
                    }
                    // Only the first bucket with a matching uuid is used.
                    break;
                }
            }
            if (this._ATH.SyncDelPhoto(bucket, list2, photos) == PhotoErrors.PhoneNoneError)
            {
                bucket.Photos.Clear();
                iOSPhotoCommonData.I.Buckets.Remove(bucket);
                iOSPhotoCommonData.I.FolderList.Remove(bucket.Tag as PhotoFolder);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Doubles single quotes for an SQL literal, so "Tom's" becomes "Tom''s"; null and empty
        /// text come back unchanged.
        /// </summary>
        private string ReplaceSql(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                text = text.Replace("'", "''");
            }
            return text;
        }

        /// <summary>
        /// Inserts a local album row and returns a folder for it, or null when the insert fails.
        /// The title goes into the SQL text after quote doubling; the UUID is passed as the single
        /// "?" parameter. The new row key becomes PlaylistId and the folder is added to the shared
        /// FolderList.
        /// </summary>
        private PhotoFolder AddAlbum(string name)
        {
            // The key-asset column name embeds the generic asset entity number, while its value is
            // the asset entity number; entity numbers come from InitParamsByDB.
            string sql = "Insert Into [ZGENERICALBUM] ([Z_ENT],[Z_OPT],[ZCACHEDCOUNT],[ZCACHEDPHOTOSCOUNT],[ZCACHEDVIDEOSCOUNT],\r\n[ZKIND],[ZPENDINGITEMSCOUNT],[ZPENDINGITEMSTYPE],[Z" + iOSPhotoCommonData.I.iGenericAssetENT + "_KEYASSET],[ZTITLE],[ZIMPORTSESSIONID],[ZUUID]) values (" + iOSPhotoCommonData.I.iAlbumENT + ",2,0,0,0, 2,0,1," + iOSPhotoCommonData.I.iAssetENT + ",'{0}','',?);";
            sql = string.Format(sql, this.ReplaceSql(name));
            List<SQLiteParameter> parameters = new List<SQLiteParameter>();
            string newUUID = null;
            // Version numbers from 800 upward take a new UUID string from the sync object, so _ATH
            // must exist; older versions store a random GUID as 16 bytes and leave the folder's
            // UUID null.
            if (this._device.VersionNumber >= 800)
            {
                List<string> uUIDList = this._ATH.GetUUIDList();
                newUUID = this._ATH.GetNewUUID(uUIDList);
                parameters.Add(new SQLiteParameter(DbType.Object, newUUID));
            }
            else
            {
                parameters.Add(new SQLiteParameter(DbType.Object, Guid.NewGuid().ToByteArray()));
            }
            ILibDataAccess dataAccess = this.GetPhotoDataAccess();
            try
            {
                dataAccess.BeginTransaction();
                try
                {
                    dataAccess.ExecuteNonQuery(sql, CommandType.Text, parameters.ToArray());
                    dataAccess.Commit();
                }
                catch (Exception)
                {
                    dataAccess.Rollback();
                    return null;
                }
                // last_insert_rowid is per connection, so this query must use the same dataAccess
                // that ran the insert.
                string cmdText = "select last_insert_rowid()";
                DataTable table = dataAccess.ExecuteDataTable(cmdText);
                PhotoFolder folder = null;
                if (table != null)
                {
                    folder = new PhotoFolder(false);
                    folder.FolderName = name;
                    folder.PlaylistId = int.Parse(table.Rows[0][0].ToString());
                    folder.IsMaster = false;
                    folder.UUID = newUUID;
                    iOSPhotoCommonData.I.FolderList.Add(folder);
                }
                this.m_bNeedSync = true;
                return folder;
            }
            finally
            {
                if (dataAccess != null)
                {
                    dataAccess.Dispose();
                }
            }
        }

        /// <summary>
        /// The album key is the database row key as text, and the UUID serves both as bucket uuid
        /// and as RemoteSourceFolderPath.
        /// </summary>
        private void PhotoFolder2Bucket(PhotoFolder folder, iOSBucket bucket)
        {
            bucket.Name = folder.FolderName;
            bucket.Key = folder.PlaylistId.ToString();
            bucket.Type = BucketType.Normal;
            bucket.uuid = folder.UUID;
            bucket.RemoteSourceFolderPath = folder.UUID;
            bucket.Tag = folder;
        }

        /// <summary>
        /// Creates an in-memory bucket with NewAlbum and adds one library photo from path; the
        /// bucket is returned even when the photo add fails.
        /// </summary>
        public IBucket CreateBucket(string name, string path)
        {
            iOSBucket bucket = this.NewAlbum(name);
            this.NewOneLibraryPhoto(bucket, path);
            return bucket;
        }

        /// <summary>
        /// Adds one file as a library photo, but only to Normal or All buckets. A new UUID is taken
        /// from the device's existing ones, a local record and manifest are built, and the photo is
        /// sent with SyncAddPhoto. Only on PhoneNoneError is it put first in the bucket and, when
        /// the bucket is not AllBucket itself, first in AllBucket; returns null otherwise.
        /// </summary>
        private IPhoto NewOneLibraryPhoto(IBucket bucket, string file)
        {
            if ((bucket.Type == BucketType.Normal) || (bucket.Type == BucketType.All))
            {
                List<string> existUUID = this._ATH.GetUUIDList();
                List<AssetManifest> photos = new List<AssetManifest>();
                string item = this._ATH.GetNewUUID(existUUID);
                // The new UUID joins the local list only; the list is not reused after this call.
                existUUID.Add(item);
                iOSPhoto photo = this.CreateiOSPhoto(file, item);
                AssetManifest assetManifest = this._ATH.GetAssetManifestEx(photo);
                photos.Add(assetManifest);
                photo.Bucket = bucket;
                // Logs the AllBucket photo count before and after the add.
                Console.WriteLine("添加前图库图片数量" + iOSPhotoCommonData.I.AllBucket.Photos.Count.ToString());
                if (this._ATH.SyncAddPhoto(photo, photos) == PhotoErrors.PhoneNoneError)
                {
                    bucket.Photos.Insert(0, photo);
                    if (!ReferenceEquals(bucket, iOSPhotoCommonData.I.AllBucket))
                    {
                        iOSPhotoCommonData.I.AllBucket.Photos.Insert(0, photo);
                    }
                    Console.WriteLine("添加后图库图片数量" + iOSPhotoCommonData.I.AllBucket.Photos.Count.ToString());
                    return photo;
                }
            }
            return null;
        }

        /// <summary>
        /// Builds a library photo item (type 0x100) for a file: AddFile_ATH creates the local copy,
        /// device path and record, and its dates, size, dimensions, paths and orientation are
        /// copied over. The record becomes the photo's Tag.
        /// </summary>
        private iOSPhoto CreateiOSPhoto(string file, string uuid)
        {
            System.Drawing.Image image;
            iOSPhoto photo = new iOSPhoto
            {
                uuid = uuid,
                title = Path.GetFileName(file),
                type = 0x100
            };
            iPictures photo2 = this.AddFile_ATH(file, true, out image);
            photo.zmodificationdate = photo2.zmodificationdate;
            photo.LastWriteTime_OnDB = photo2.lastWriteDate_OnDB;
            photo.captureTime = photo2.captureTime;
            photo.Name = photo2.filename;
            photo.FileSize = photo2.FileSize;
            photo.width = photo2.width;
            photo.height = photo2.height;
            photo.LocalPath = photo2.PicLocPath;
            photo.Thumbnail.LocalPath = photo2.ThumbLocPath;
            photo.Size = new System.Drawing.Size(photo.width, photo.height);
            photo.Orientation = photo2.orientation;
            photo.Tag = photo2;
            return photo;
        }

        /// <summary>
        /// Finds a camera folder on the device by trying names from 100APPLE to 999APPLE and
        /// stopping at the first that does not exist or is not full. Example: 100APPLE exists and
        /// is full, 101APPLE is absent, so groupID is 101 and 101APPLE is created. Past 999,
        /// groupID is -1, which makes callers return null.
        /// </summary>
        private string GetCameraFolder1(out int groupID)
        {
            int num = 99;
            string format = iOSPhotoCommonData.I.CamaraRootDirectory + "{0:000}APPLE/";
            string str2 = string.Empty;
            do
            {
                if (++num > 0x3e7)
                {
                    num = -1;
                    break;
                }
                str2 = string.Format(format, num);
            }
            while (this._device.FileTool.Exists(str2) && PhotoManagerHelper.IsFull(iOSPhotoCommonData.I.PicturesList, str2));
            if (!this._device.FileTool.Exists(str2))
            {
                this._device.FileTool.CreateDirectory(str2);
                // From version number 300 upward a ".MISC" subfolder is created inside a new
                // camera folder.
                if (this._device.VersionNumber >= 300)
                {
                    string destPath = str2 + "/.MISC";
                    this._device.FileTool.CreateDirectory(destPath);
                }
            }
            groupID = num;
            return str2;
        }

        /// <summary>
        /// Same search as GetCameraFolder1 over SYNCD folders under LibraryRootDirectory, judged
        /// against LibraryList; no subfolder is created.
        /// </summary>
        private string GetLibraryFolder1(out int groupID)
        {
            int num = 99;
            string format = iOSPhotoCommonData.I.LibraryRootDirectory + "{0:000}SYNCD/";
            string str2 = string.Empty;
            do
            {
                if (++num > 0x3e7)
                {
                    num = -1;
                    break;
                }
                str2 = string.Format(format, num);
            }
            while (this._device.FileTool.Exists(str2) && PhotoManagerHelper.IsFull(iOSPhotoCommonData.I.LibraryList, str2));
            if (!this._device.FileTool.Exists(str2))
            {
                this._device.FileTool.CreateDirectory(str2);
            }
            groupID = num;
            return str2;
        }

        /// <summary>
        /// Returns the first i from 1 to 999 whose file number has no JPG, PNG or MOV entry in
        /// LibraryList, or -1 when all are taken. The number is (groupID - 100) * 1000 + i, so
        /// groupID 101 and i 1 test "IMG_1001"; from groupID 110 upward the numbers have five
        /// digits, since "0000" only sets a minimum width.
        /// </summary>
        private int GetLibraryID(string iPath, int groupID)
        {
            for (int i = 1; i <= 999; i++)
            {
                string str = iPath + string.Format("IMG_{0:0000}.JPG", (groupID - 100) * 0x3e8 + i);
                string str2 = iPath + string.Format("IMG_{0:0000}.PNG", (groupID - 100) * 0x3e8 + i);
                string str3 = iPath + string.Format("IMG_{0:0000}.MOV", (groupID - 100) * 0x3e8 + i);
                bool flag = false;
                foreach (iPictures pictures in iOSPhotoCommonData.I.LibraryList)
                {
                    string piciPath = pictures.PiciPath;
                    if (((piciPath == str) || (piciPath == str2)) || (piciPath == str3))
                    {
                        flag = true;
                    }
                }
                if (!flag)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Same search as GetLibraryID, checked against PicturesList for camera folders.
        /// </summary>
        private int GetPictureID(string iPath, int groupID)
        {
            for (int i = 1; i <= 999; i++)
            {
                string str = iPath + string.Format("IMG_{0:0000}.JPG", (groupID - 100) * 0x3e8 + i);
                string str2 = iPath + string.Format("IMG_{0:0000}.PNG", (groupID - 100) * 0x3e8 + i);
                string str3 = iPath + string.Format("IMG_{0:0000}.MOV", (groupID - 100) * 0x3e8 + i);
                bool flag = false;
                foreach (iPictures pictures in iOSPhotoCommonData.I.PicturesList)
                {
                    string piciPath = pictures.PiciPath;
                    if (((piciPath == str) || (piciPath == str2)) || (piciPath == str3))
                    {
                        flag = true;
                    }
                }
                if (!flag)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Creates a new picture record for a file: picks a device folder and free file number,
        /// writes the local copy, fills dates, GPS, size and thumbnail slot, writes the thumbnail
        /// into the device files and adds the record to LibraryList or PicturesList. Returns null
        /// when no folder or number is free, the image cannot be read, or saving fails.
        /// </summary>
        private iPictures AddFile_ATH(string file, bool bIsLib, out System.Drawing.Image thumbImg)
        {
            thumbImg = null;
            int groupID = -1;
            int num2 = -1;
            string iPath = bIsLib ? this.GetLibraryFolder1(out groupID) : this.GetCameraFolder1(out groupID);
            if (groupID >= 0)
            {
                num2 = bIsLib ? this.GetLibraryID(iPath, groupID) : this.GetPictureID(iPath, groupID);
                if (num2 < 0)
                {
                    return null;
                }
                System.Drawing.Image originalImg = ImageHelper.GetImageFormFile(file);
                if (originalImg == null)
                {
                    return null;
                }
                // Example: groupID 101 and num2 7 give number 1007, a local path ending
                // "101SYNCD\IMG_1007.JPG" for the library and the device path iPath +
                // "IMG_1007.JPG".
                int num3 = ((groupID - 100) * 0x3e8) + num2;
                string cLocalCamaraRoot = bIsLib ? Path.Combine(iOSPhotoCommonData.I.LocalPhotoDataRoot, "Sync") : iOSPhotoCommonData.I.LocalCamaraRoot;
                string path = Path.Combine(cLocalCamaraRoot, string.Format("{0:000}{1}\\IMG_{2:0000}.{3}", new object[] { groupID, bIsLib ? "SYNCD" : "APPLE", num3, (originalImg.RawFormat.Guid == ImageFormat.Png.Guid) ? "PNG" : "JPG" }));
                string str3 = iPath + string.Format("IMG_{0:0000}.{1}", num3, (originalImg.RawFormat.Guid == ImageFormat.Png.Guid) ? "PNG" : "JPG");
                // PNG files are copied byte for byte under a ".PNG" name; any other format is
                // re-saved by SaveImage under a ".JPG" name.
                if (originalImg.RawFormat.Guid == ImageFormat.Png.Guid)
                {
                    if (!Directory.Exists(Path.GetDirectoryName(path)))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(path));
                    }
                    File.Copy(file, path, true);
                }
                else if (!PhotoManagerHelper.SaveImage(originalImg, path, file))
                {
                    return null;
                }
                iPictures pictures = new iPictures
                {
                    PiciPath = str3,
                    PicLocPath = path
                };
                DateTime shootTime = DateTime.Now;
                FileInfo info = new FileInfo(file);
                // The shooting time from the image metadata is used when available, otherwise the
                // file's last write time.
                if (!PhotoManagerHelper.GetShootTime(originalImg, ref shootTime))
                {
                    shootTime = info.LastWriteTime;
                }
                FileInfo info2 = new FileInfo(path);
                pictures.FileSize = info2.Length;
                pictures.captureTime = Common.GetPhoneTime(shootTime);
                // zmodificationdate is the whole seconds from the local-time conversion of new
                // DateTime(0x7b2, 1, 1) to the shooting time, plus 2082844800, stored as text.
                DateTime time2 = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(0x7b2, 1, 1));
                TimeSpan span = shootTime - time2;
                long num5 = (long)span.TotalSeconds;
                pictures.zmodificationdate = (num5 + 2082844800L).ToString();
                pictures.recordModDate = shootTime;
                pictures.lastWriteDate_OnDB = shootTime;
                GPSData gPSInfo = ImageGPSInfoHelper.GetGPSData(originalImg);
                if (gPSInfo != null)
                {
                    double num6;
                    // Each coordinate is set only when its text parses as a double; unparsable
                    // values leave the field unchanged.
                    if (double.TryParse(gPSInfo.Latitude, out num6))
                    {
                        pictures.GPS_Latitude = num6;
                    }
                    if (double.TryParse(gPSInfo.Longitude, out num6))
                    {
                        pictures.GPS_Longitude = num6;
                    }
                }
                pictures.width = originalImg.Width;
                pictures.height = originalImg.Height;
                pictures.type = bIsLib ? 0x100 : 3;
                // SetPicturesInfo fills its fields only when PicLocPath exists, which the copy or
                // save above provides.
                this.SetPicturesInfo(ref pictures);
                pictures.ThumbLocPath = Path.Combine(bIsLib ? iOSPhotoCommonData.I.LocalPhotoDataRoot : iOSPhotoCommonData.I.LocalCamaraRoot, @"Thumbnails\" + pictures.title + ".THM");
                // No thumbnail is written when GetNextThumbIndex found no free slot (-1).
                if (pictures.thumbnailIndex >= 0)
                {
                    thumbImg = this.WriteToIthmb(originalImg, pictures.thumbnailIndex, pictures.UUID, false);
                }
                originalImg.Dispose();
                // The record joins its list before GetNextThumbIndex is called for another
                // picture, so the next new picture gets a different slot.
                if (bIsLib)
                {
                    iOSPhotoCommonData.I.LibraryList.Add(pictures);
                }
                else
                {
                    iOSPhotoCommonData.I.PicturesList.Add(pictures);
                }
                pictures.MetadataPath = iOSPhotoCommonData.I.PictureMetadataPath + pictures.directory + "/" + pictures.title + ".JPG";
                // The cache copy is named "<primaryKey>_<zmodificationdate>_<filename>" under the
                // record's directory in LocalCacheRoot; copy errors are ignored.
                string str4 = Path.Combine(iOSPhotoCommonData.I.LocalCacheRoot, pictures.directory.Replace("/", @"\") + @"\" + pictures.primaryKey + "_" + pictures.zmodificationdate + "_" + pictures.filename);
                try
                {
                    if (!Directory.Exists(Path.GetDirectoryName(str4)))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(str4));
                    }
                    if (System.IO.File.Exists(pictures.PicLocPath))
                    {
                        System.IO.File.Copy(pictures.PicLocPath, str4, true);
                    }
                }
                catch (Exception)
                {
                }
                // PicLocPath is switched to the cache path, and ThumbLocPath is rebuilt under
                // LocalCamaraThumbnailsRoot, replacing the value set before the thumbnail write.
                pictures.PicLocPath = str4;
                pictures.ThumbLocPath = Path.Combine(iOSPhotoCommonData.I.LocalCamaraThumbnailsRoot, Path.Combine(pictures.directory.Replace("/", @"\"), string.Concat(new object[] { pictures.primaryKey, "_", pictures.zmodificationdate, "_", pictures.title, ".THM" })));
                return pictures;
            }
            return null;
        }

        /// <summary>
        /// Derives title, file name and device directory from the two paths and sets defaults:
        /// orientation 6, no duration, no flag, rating 0 and the next free thumbnail slot. Nothing
        /// is changed when PicLocPath is missing; the method always returns true.
        /// </summary>
        private bool SetPicturesInfo(ref iPictures photo)
        {
            if (File.Exists(photo.PicLocPath))
            {
                photo.title = Path.GetFileNameWithoutExtension(photo.PicLocPath);
                photo.filename = Path.GetFileName(photo.PicLocPath);
                // When PiciPath contains PictureRootDirectory, that prefix is cut off; the file
                // name is then removed and trailing '/' trimmed, so root + "A/B/IMG_1001.JPG"
                // gives "A/B".
                if (photo.PiciPath.IndexOf(iOSPhotoCommonData.I.PictureRootDirectory) >= 0)
                {
                    photo.directory = photo.PiciPath.Substring(iOSPhotoCommonData.I.PictureRootDirectory.Length).Replace(photo.filename, "").TrimEnd(new char[] { '/' });
                }
                else
                {
                    photo.directory = photo.PiciPath.Replace(photo.filename, "").TrimEnd(new char[] { '/' });
                }
                photo.orientation = 6;
                photo.duration = 0L;
                photo.flagged = 0;
                photo.thumbnailIndex = this.GetNextThumbIndex();
                photo.userRating = 0;
            }
            return true;
        }

        /// <summary>
        /// Returns the smallest slot from 0 to 9998 that no record in PicturesList or LibraryList
        /// uses, or -1 when all 9999 are taken. Example: used slots 0, 1 and 3 give 2.
        /// </summary>
        private int GetNextThumbIndex()
        {
            int num2;
            bool flag = false;
            for (num2 = 0; num2 < 0x270f; num2++)
            {
                flag = false;
                foreach (iPictures pictures in iOSPhotoCommonData.I.PicturesList)
                {
                    if (pictures.thumbnailIndex == num2)
                    {
                        flag = true;
                        break;
                    }
                }
                if (!flag)
                {
                    foreach (iPictures pictures2 in iOSPhotoCommonData.I.LibraryList)
                    {
                        if (pictures2.thumbnailIndex == num2)
                        {
                            flag = true;
                            break;
                        }
                    }
                }
                if (!flag)
                {
                    break;
                }
            }
            if (num2 == 0x270f)
            {
                return -1;
            }
            return num2;
        }

        /// <summary>
        /// Creates an in-memory Normal bucket and folder only; no database row is written. The
        /// exact name "All" returns the shared AllBucket, and null or empty names return null after
        /// the UUID list is fetched.
        /// </summary>
        private iOSBucket NewAlbum(string name)
        {
            if (name == "All")
            {
                return iOSPhotoCommonData.I.AllBucket;
            }
            List<string> existUUID = this._ATH.GetUUIDList();
            PhotoFolder tag = null;
            if (!string.IsNullOrEmpty(name))
            {
                tag = new PhotoFolder(false);
                tag.FolderName = name;
                tag.IsMaster = false;
                iOSBucket item = new iOSBucket();
                // Other spellings of "all" or "camera", compared case-insensitively, get fixed
                // display names instead of the given name.
                if (name.ToLower() == "all")
                {
                    item.Name = "图片图库";
                }
                else if (name.ToLower() == "camera")
                {
                    item.Name = "照相机1";
                }
                else
                {
                    item.Name = name;
                }
                item.uuid = this._ATH.GetNewUUID(existUUID);
                // The bucket key is "NT" followed by the display name, so two buckets with the
                // same name get the same key.
                item.Key = "NT" + item.Name;
                item.Type = BucketType.Normal;
                item.RemoteSourceFolderPath = item.uuid;
                item.Tag = tag;
                iOSPhotoCommonData.I.Buckets.Add(item);
                iOSPhotoCommonData.I.FolderList.Add(tag);
                return item;
            }
            return null;
        }

        /// <summary>
        /// Writes img into slot idx of every device thumbnail file that exists and returns one
        /// combined thumbnail built from the first format that succeeded, or null. Errors on any
        /// one file are ignored and the loop goes on to the next.
        /// </summary>
        private System.Drawing.Image WriteToIthmb(System.Drawing.Image img, int idx, Guid uuid, bool erase)
        {
            System.Drawing.Image image = null;
            foreach (iThmbDB.IthmbInfo info in iOSPhotoCommonData.I.ithmbInfo)
            {
                System.Drawing.Image image2 = null;
                try
                {
                    if (!this._device.FileTool.Exists(iOSPhotoCommonData.I.ThumbDirectory + info.FileName))
                    {
                        continue;
                    }
                    // The file is opened for reading and writing so WriteIthmb can overwrite the
                    // slot in place.
                    using (System.IO.Stream fileStream = iPhoneFile.Open(this._device.IphonePrt, this._device.FileTool.afcHandle, iOSPhotoCommonData.I.ThumbDirectoryUSB + info.FileName, FileAccess.ReadWrite))
                    {
                        image2 = iThmbDB.WriteIthmb(fileStream, img, info, idx, uuid, erase);
                    }
                }
                catch (Exception)
                {
                }
                // The first returned image is drawn centred on a RealWidth by RealHeight bitmap;
                // with RealWidth 120 and Width 100 the horizontal offset is 10. Images from later
                // formats are disposed.
                if ((image2 != null) && (image == null))
                {
                    image = new System.Drawing.Bitmap(info.RealWidth, info.RealHeight);
                    using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(image))
                    {
                        graphics.DrawImage(image2, (info.RealWidth - info.Width) / 2, (info.RealHeight - info.Height) / 2, new System.Drawing.Rectangle((info.RealWidth - info.Height) / 2, (info.RealHeight - info.Height) / 2, info.Width, info.Height), System.Drawing.GraphicsUnit.Pixel);
                    }
                    continue;
                }
                if (image2 != null)
                {
                    image2.Dispose();
                }
            }
            return image;
        }

        /// <summary>
        /// Normal and All buckets delete through the sync object and then remove the first empty
        /// Normal bucket from the list. For other bucket types the picture is removed from the
        /// database either from its album only or entirely, other buckets showing the same record
        /// are cleaned up, and the photo leaves its own bucket.
        /// </summary>
        public bool DeleteOnePhoto(IPhoto photo, LibDictionaryObservableCollection<string, IBucket> buckets, IBucket theBucket)
        {
            switch (theBucket.Type)
            {
                case BucketType.Normal:
                case BucketType.All:
                    {
                        var lNoneError = _ATH.RemovePhotos(new iOSPhoto[] { photo as iOSPhoto });
                        foreach (iOSBucket subBucket in buckets)
                        {
                            // Only one empty bucket is removed; the loop stops there instead of
                            // continuing over the changed collection.
                            if (subBucket.Photos.Count == 0 && subBucket.Type == BucketType.Normal)
                            {
                                buckets.Remove(subBucket);
                                break;
                            }
                        }
                        return lNoneError;
                    }
            }
            // Blocks, checking once a second, until _downloadThumbOK is true.
            while (!this._downloadThumbOK)
            {
                Thread.Sleep(0x3e8);
            }
            iPictures tag = (photo as iOSPhoto).Tag as iPictures;
            PhotoFolder folder = (photo.Bucket as iOSBucket).Tag as PhotoFolder;
            if (folder != null)
            {
                folder.PlaylistId.ToString();
            }
            // The keys of other buckets holding the picture are read before any database change.
            List<string> list = this.ExistInOtherBucket(photo as iOSPhoto);
            // A photo whose own bucket is Normal loses only its album link; any other photo is
            // deleted from the database and its files, then removed from every bucket whose key
            // was listed.
            if (photo.Bucket.Type == BucketType.Normal)
            {
                this.DeleteFalsePictures(tag, folder.PlaylistId.ToString());
            }
            else
            {
                this.DeleteTruePictures(tag);
                if (list.Count > 0)
                {
                    List<iOSPhoto> list2 = new List<iOSPhoto>();
                    foreach (iOSBucket bucket in buckets.ToArray())
                    {
                        if (list.Contains(bucket.Key))
                        {
                            list2.Clear();
                            foreach (iOSPhoto photo2 in bucket.Photos.ToArray())
                            {
                                // Matches by the shared iPictures reference, so every item for the
                                // same record is removed.
                                if (photo2.Tag == tag)
                                {
                                    list2.Add(photo2);
                                }
                            }
                            foreach (iOSPhoto photo3 in list2)
                            {
                                bucket.Photos.Remove(photo3);
                            }
                        }
                    }
                }
            }
            photo.Bucket.Photos.Remove(photo);
            return true;
        }

        public List<string> ExistInOtherBucket(iOSPhoto photo) =>
            this._PhotoReader.ExistInOtherBucket(photo);

        /// <summary>
        /// Deletes the one join row linking the album to the asset; any failure rolls back and is
        /// not reported.
        /// </summary>
        private void DeleteFalsePictures(iPictures pic, string albumID)
        {
            string cmdText = "";
            ILibDataAccess dataAccess = this.GetPhotoDataAccess();
            try
            {
                dataAccess.BeginTransaction();
                // With iAlbumENT 6, iGenericAssetENT 4, album "12" and key 42 this gives "DELETE
                // FROM Z_6ASSETS WHERE Z_6ALBUMS = 12 AND z_4assets == 42;".
                cmdText = "DELETE FROM Z_" + iOSPhotoCommonData.I.iAlbumENT + "ASSETS WHERE Z_" + iOSPhotoCommonData.I.iAlbumENT + "ALBUMS = {0} AND z_" + iOSPhotoCommonData.I.iGenericAssetENT + "assets == {1};";
                dataAccess.ExecuteNonQuery(string.Format(cmdText, albumID, pic.primaryKey));
                dataAccess.Commit();
            }
            catch (Exception)
            {
                dataAccess.Rollback();
            }
            finally
            {
                if (dataAccess != null)
                {
                    dataAccess.Dispose();
                }
            }
        }

        /// <summary>
        /// Removes every album link of the asset and then the asset itself in one transaction; any
        /// failure rolls back and is not reported.
        /// </summary>
        private void DeleteTruePictures(iPictures pic)
        {
            string cmdText = "";
            ILibDataAccess dataAccess = this.GetPhotoDataAccess();
            try
            {
                dataAccess.BeginTransaction();
                cmdText = "delete from Z_" + iOSPhotoCommonData.I.iAlbumENT + "ASSETS where z_" + iOSPhotoCommonData.I.iGenericAssetENT + "assets={0}; ";
                dataAccess.ExecuteNonQuery(string.Format(cmdText, pic.primaryKey));
                this.DeletePictures(pic, dataAccess);
                dataAccess.Commit();
            }
            catch (Exception)
            {
                dataAccess.Rollback();
            }
            finally
            {
                if (dataAccess != null)
                {
                    dataAccess.Dispose();
                }
            }
        }

        /// <summary>
        /// Deletes the asset row on the given connection, removes the record from the shared lists
        /// and folders, deletes its local thumbnail and full copy, and marks the state as needing
        /// sync. Once the triggers are installed, the asset delete also removes its attributes row
        /// and join rows.
        /// </summary>
        private void DeletePictures(iPictures pic, ILibDataAccess dataAccessPhoto)
        {
            bool flag = false;
            string sql = string.Format("delete from [ZGENERICASSET] where [Z_PK]={0}", pic.primaryKey);
            dataAccessPhoto.ExecuteNonQuery(sql);
            if (iOSPhotoCommonData.I.LibraryList.Contains(pic))
            {
                iOSPhotoCommonData.I.LibraryList.Remove(pic);
            }
            if (iOSPhotoCommonData.I.PicturesList.Contains(pic))
            {
                flag = true;
                iOSPhotoCommonData.I.PicturesList.Remove(pic);
            }
            foreach (PhotoFolder folder in iOSPhotoCommonData.I.FolderList)
            {
                folder.RemoveItem(pic.primaryKey);
            }
            if (File.Exists(pic.ThumbLocPath))
            {
                File.Delete(pic.ThumbLocPath);
            }
            if (File.Exists(pic.PicLocPath))
            {
                File.Delete(pic.PicLocPath);
            }
            // The device file is deleted only for records that were not in PicturesList.
            if (!flag)
            {
                this._device.FileTool.DeleteFile(pic.PiciPath);
            }
            this.m_bNeedSync = true;
        }

        /// <summary>
        /// Renames only buckets tagged with a non-master PhotoFolder, then sends an empty manifest
        /// through the sync object. The new name is set before the sync and kept whatever the sync
        /// returns; the result is true only on PhoneNoneError.
        /// </summary>
        public bool EditBucket(string name, IBucket bucket)
        {
            bool flag = false;
            PhotoFolder tag = (bucket as iOSBucket).Tag as PhotoFolder;
            if ((tag != null) && !tag.IsMaster)
            {
                bucket.Name = name;
                List<AssetManifest> photos = new List<AssetManifest>();
                AssetManifest assetManifest = this._ATH.GetEmptyAssetManifestEx();
                photos.Add(assetManifest);
                if (this._ATH.SyncPhoto(photos) == PhotoErrors.PhoneNoneError)
                {
                    flag = true;
                }
            }
            return flag;
        }

        public void LoadCameraPictures(Form1 device, LibDictionaryObservableCollection<string, IBucket> buckets)
        {
            this._downloadThumbOK = true;
            this._PhotoReader.LoadCameraPictures(device, buckets);
        }

        /// <summary>
        /// Copies a photo into another bucket by downloading it and adding the local file through
        /// NewOnePhoto; the source is not removed. MOV pictures go only to Normal buckets.
        /// </summary>
        public bool MoveTo(IBucket bucket, IPhoto photo, LibDictionaryObservableCollection<string, IBucket> buckets, IBucket allBucket)
        {
            bool flag = false;
            iPictures tag = (photo as iOSPhoto).Tag as iPictures;
            PhotoFolder folder = (bucket as iOSBucket).Tag as PhotoFolder;
            if (tag.PiciPath.ToLower().EndsWith("mov") && (bucket.Type != BucketType.Normal))
            {
                return false;
            }
            // Camera pictures (type 3), or any target that is neither All nor Normal, take this
            // path; false when the download leaves no local file or the add fails.
            if ((tag.type == 3) || ((bucket.Type != BucketType.All) && (bucket.Type != BucketType.Normal)))
            {
                this.DownloadOnePhoto(this._device, photo);
                if (File.Exists(photo.LocalPath))
                {
                    if (this.NewOnePhoto(bucket, allBucket, photo.LocalPath) == null)
                    {
                        return false;
                    }
                    flag = true;
                }
                return flag;
            }
            // Library pictures (0x100) or Normal targets take this path; any other combination
            // returns false.
            if ((tag.type == 0x100) || (bucket.Type == BucketType.Normal))
            {
                this.DownloadOnePhoto(this._device, photo);
                if (File.Exists(photo.LocalPath) && (this.NewOnePhoto(bucket, allBucket, photo.LocalPath) != null))
                {
                    flag = true;
                }
            }
            return flag;
        }

        /// <summary>
        /// Gallery buckets (All or Normal) get a library photo; any other bucket gets a camera
        /// photo.
        /// </summary>
        public IPhoto NewOnePhoto(IBucket bucket, IBucket allBucket, string file)
        {
            if (this.IsGalleryBucket(bucket))
            {
                if (allBucket == null)
                {
                    allBucket = iOSPhotoCommonData.I.AllBucket;
                }
                return this.NewOneLibraryPhoto(bucket, file);
            }
            return this.NewOneCameraPhoto(bucket, allBucket, file);
        }

        private bool IsGalleryBucket(IBucket bucket)
        {
            if (bucket.Type != BucketType.All)
            {
                return (bucket.Type == BucketType.Normal);
            }
            return true;
        }

        /// <summary>
        /// Adds a file as a camera photo to a non-gallery bucket; returns null for gallery buckets
        /// or when the record cannot be built. The thumbnail returned by the slot write is saved
        /// locally and attached before the photo joins the bucket.
        /// </summary>
        private IPhoto NewOneCameraPhoto(IBucket bucket, IBucket allBucket, string path)
        {
            // Waits until _downloadThumbOK is true.
            while (!this._downloadThumbOK)
            {
            }
            System.Drawing.Image thumbImg = null;
            if (this.IsGalleryBucket(bucket))
            {
                return null;
            }
            iPictures pictures = this.AddFile_Camera(path, false, out thumbImg);
            iOSPhoto photo = null;
            if (pictures != null)
            {
                photo = new iOSPhoto
                {
                    Bucket = bucket
                };
                PhotoManagerHelper.iPictureToPhotoItem(pictures, photo);
                // The reported size is that of the source file, not of the local copy.
                photo.FileSize = new FileInfo(path).Length;
                if (thumbImg != null)
                {
                    try
                    {
                        if (File.Exists(photo.Thumbnail.LocalPath))
                        {
                            File.Delete(photo.Thumbnail.LocalPath);
                        }
                        string directoryName = Path.GetDirectoryName(photo.Thumbnail.LocalPath);
                        if (!Directory.Exists(directoryName))
                        {
                            Directory.CreateDirectory(directoryName);
                        }
                        thumbImg.Save(photo.Thumbnail.LocalPath);
                    }
                    catch (Exception)
                    {
                    }
                    photo.Thumbnail.ThumbImage = thumbImg;
                }
                bucket.Photos.Add(photo);
            }
            // DownloadThumbnail returns null at once when photo is null.
            this.DownloadThumbnail(photo);
            return photo;
        }

        /// <summary>
        /// This method builds the picture record and returns it, or null when it cannot be
        /// built.
        /// </summary>
        private iPictures AddFile_Camera(string file, bool bIsLib, out System.Drawing.Image thumbImg)
        {
            thumbImg = null;
            int groupID = -1;
            int num2 = -1;
            string iPath = bIsLib ? this.GetLibraryFolder1(out groupID) : this.GetCameraFolder1(out groupID);
            if (groupID >= 0)
            {
                num2 = bIsLib ? this.GetLibraryID(iPath, groupID) : this.GetPictureID(iPath, groupID);
                if (num2 < 0)
                {
                    return null;
                }
                System.Drawing.Image originalImg = ImageHelper.GetImageFormFile(file);
                if (originalImg == null)
                {
                    return null;
                }
                int num3 = ((groupID - 100) * 0x3e8) + num2;
                string cLocalCamaraRoot = bIsLib ? Path.Combine(iOSPhotoCommonData.I.LocalPhotoDataRoot, "Sync") : iOSPhotoCommonData.I.LocalCamaraRoot;
                string path = Path.Combine(cLocalCamaraRoot, string.Format("{0:000}{1}\\IMG_{2:0000}.{3}", new object[] { groupID, bIsLib ? "SYNCD" : "APPLE", num3, (originalImg.RawFormat.Guid == ImageFormat.Png.Guid) ? "PNG" : "JPG" }));
                string str3 = iPath + string.Format("IMG_{0:0000}.{1}", num3, (originalImg.RawFormat.Guid == ImageFormat.Png.Guid) ? "PNG" : "JPG");
                if (originalImg.RawFormat.Guid == ImageFormat.Png.Guid)
                {
                    if (!Directory.Exists(Path.GetDirectoryName(path)))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(path));
                    }
                    File.Copy(file, path, true);
                }
                else if (!PhotoManagerHelper.SaveImage(originalImg, path, file))
                {
                    return null;
                }
                iPictures pictures = new iPictures
                {
                    PiciPath = str3,
                    PicLocPath = path
                };
                // Unlike AddFile_ATH, the capture time is the current time, not a time read from
                // the image.
                DateTime now = DateTime.Now;
                new FileInfo(file);
                FileInfo info2 = new FileInfo(path);
                pictures.FileSize = info2.Length;
                pictures.captureTime = Common.GetPhoneTime(now);
                GPSData gPSInfo = ImageGPSInfoHelper.GetGPSData(originalImg);
                if (gPSInfo != null)
                {
                    double num5;
                    if (double.TryParse(gPSInfo.Latitude, out num5))
                    {
                        pictures.GPS_Latitude = num5;
                    }
                    if (double.TryParse(gPSInfo.Longitude, out num5))
                    {
                        pictures.GPS_Longitude = num5;
                    }
                }
                // zmodificationdate here is the phone capture time as text.
                pictures.zmodificationdate = pictures.captureTime.ToString();
                pictures.recordModDate = now;
                pictures.lastWriteDate_OnDB = now;
                pictures.width = originalImg.Width;
                pictures.height = originalImg.Height;
                pictures.type = bIsLib ? 0x100 : 3;
                this.SetPicturesInfo(ref pictures);
                pictures.ThumbLocPath = Path.Combine(bIsLib ? iOSPhotoCommonData.I.LocalPhotoDataRoot : iOSPhotoCommonData.I.LocalCamaraRoot, @"Thumbnails\" + pictures.title + ".THM");
                if (pictures.thumbnailIndex >= 0)
                {
                    thumbImg = this.WriteToIthmb(originalImg, pictures.thumbnailIndex, pictures.UUID, false);
                }
                originalImg.Dispose();
                // Camera records get rating 5 and always join PicturesList, whatever bIsLib is,
                // and no cache copy is made.
                pictures.userRating = 5;
                iOSPhotoCommonData.I.PicturesList.Add(pictures);
                return pictures;
            }
            return null;
        }

        /// <summary>
        /// Created lazily by UploadiThmbFiles and shared by all instances.
        /// </summary>
        private static DataTransferProgressHandler _thumbTransferProgressHandler;

        /// <summary>
        /// Reports thumbnail upload progress to the async context of the current thread, out of
        /// 100, and shows the remote file name without ".temp". Does nothing when the thread has no
        /// context.
        /// </summary>
        private static void OnThumbFileTransferProgress(DataTransferProgressrEventArgs e)
        {
            VMAsyncContext bizObject = VMAsyncTransHelper.GetThreadTransObject();
            if (bizObject != null)
            {
                bizObject.MaxValue = 100.0;
                bizObject.Progress = ProviderHelper.GetCurrentStep(e.Total, e.Transfered);
                bizObject.DisplayText = string.Format(ResxManager.GetString(MFBizBaseFuncResx.SynciThmbFile), Path.GetFileName(e.RemotePath).Replace(".temp", ""));
            }
            // A cancelled context sets e.Cancel, which asks the transfer to stop.
            if (bizObject != null && bizObject.State == BizExecuteState.Canceled)
            {
                e.Cancel = true;
            }
        }
    }
}
