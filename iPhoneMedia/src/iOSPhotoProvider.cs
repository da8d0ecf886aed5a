/*
 * Keeps a device's photo buckets in memory and routes each edit to one of two managers: gallery
 * buckets go to the gallery manager, all other buckets to the picture manager. DoLoading must run
 * first, because it builds the bucket collection, fills it from the camera side and then the
 * gallery side, and records the All and Album buckets that later calls use as defaults. Edits set
 * a shared pending-sync flag, and Sync writes pending work back to the device, wrapping non-camera
 * syncs in the file system's StartSync and EndSync. Helpers also check which camera files still
 * exist and sort local photo files by shooting time.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using MusicBeeIPod.IPodDevice.FileSystems;

using Nt.Tool;

namespace iPhoneMedia
{
    public class iOSPhotoProvider
    {
        /// <summary>
        /// Folder handed to the iOSPhotoManagerEX built by CreateiOSPhotoManager.
        /// </summary>
        protected string _photoFolder = UTool.TempTempPath;

        /// <summary>
        /// Only stores the device form and resets state; both managers and the special buckets stay
        /// null until DoLoading assigns them.
        /// </summary>
        public iOSPhotoProvider(Form1 _Mobile)
        {
            Mobile = _Mobile;
            _pictureManager = null;
            _galleryManager = null;
            _isNeedSync = false;
            _allBucket = null;
            _cameraBucket = null;
            _videoBucket = null;
            _albumBucket = null;
            _LoadWallPaperWorker = null;
            this._MoveOnePhonePhoto_SyncType = iPhoneMedia.SyncType.Both;
            _dictNomalBucketsRetore = new Dictionary<string, List<iOSBucket>>();
            _sourceFolderRetore = "";
        }

        public LibDictionaryObservableCollection<string, IBucket> Buckets
        {
            get { return mBuckets; }
        }

        #region Utility Method

        /// <summary>
        /// Disposes each bucket's photos and the bucket itself before emptying the collection; a
        /// null collection is ignored.
        /// </summary>
        private void ClearBuckets(LibDictionaryObservableCollection<string, IBucket> buckets)
        {
            if (buckets != null)
            {
                foreach (IBucket item in buckets)
                {
                    ClearBucket(item);
                }

                buckets.Clear();
            }
        }

        /// <summary>
        /// Photos are disposed before their list is cleared, then the bucket is disposed; a bucket
        /// whose photo list is null is only disposed.
        /// </summary>
        protected virtual void ClearBucket(IBucket item)
        {
            if (item.Photos != null)
            {
                foreach (IPhoto photo in item.Photos)
                {
                    photo.Dispose();
                }

                item.Photos.Clear();
            }


            item.Dispose();
        }

        #endregion

        #region API Methods

        public void DoLoading()
        {
            // Locking the provider keeps two loads from rebuilding the bucket collection and the
            // cached bucket fields at the same time.
            lock (this)
            {
                mBuckets = new LibDictionaryObservableCollection<string, IBucket>();
                ClearBuckets(mBuckets);
                // When the helper reports the device as above 500, one manager object serves as
                // both the picture manager and the gallery manager.
                if (PhotoManagerHelper.IsDeviceViersionAbove500(Mobile))
                {
                    IiOSPhotoManager mgr = CreateiOSPhotoManager();
                    _pictureManager = mgr;
                    _galleryManager = mgr;
                }

                // Refresh Pictures
                _pictureManager.LoadCameraPictures(Mobile, Buckets);
                // Camera pictures are loaded before the gallery, so the bucket at index 0 is taken
                // as the camera bucket; the as-cast gives null if that bucket is not an iOSBucket.
                _cameraBucket = Buckets[0] as iOSBucket;

                // Refresh Gallery
                _galleryManager.LoadGalleryPictures(Mobile, Buckets);

                // Every bucket in the collection must be an iOSBucket, since the foreach casts
                // each one; if several buckets share the All or Album type, the last one found is
                // kept.
                foreach (iOSBucket bucket in Buckets)
                {
                    if (bucket.Type == BucketType.All)
                    {
                        _allBucket = bucket;
                    }
                    else if (bucket.Type == BucketType.Album)
                    {
                        _albumBucket = bucket;
                    }
                }

                RaiseLoadBucketCompleted();
            }
        }

        protected void RaiseLoadBucketCompleted()
        {
            if (LoadCompleted != null)
            {
                // Raises LoadCompleted with a fresh object as sender and null arguments; nothing
                // happens when no handler is attached.
                LoadCompleted(new object(), null);
            }
        }

        protected virtual IiOSPhotoManager CreateiOSPhotoManager()
        {
            return new iOSPhotoManagerEX(Mobile, _photoFolder);
        }

        /// <param name="type">Sync Type</param>
        /// <returns>Is Success</returns>
        public bool Sync(SyncType type)
        {
            // Starts true, so Sync reports success when no change is pending.
            bool success = true;

            if (_isNeedSync)
            {
                // Camera-only syncs skip the StartSync and EndSync bracket; PhotoDB and Both syncs
                // run inside it.
                if (type != SyncType.Camera)
                {
                    ((DeviceFileSystem)(Mobile.filesytme)).StartSync();
                }

                SendAsyncProgressInfo(ResxManager.GetString(MCBizProviderImpResx.CommonSyncToiOS));
                switch (type)
                {
                    case SyncType.Camera:
                        success = _pictureManager.SyncData(Mobile);
                        break;
                    case SyncType.PhotoDB:
                        success = _galleryManager.SyncData(Mobile);
                        break;
                    case SyncType.Both:
                        success = _pictureManager.SyncData(Mobile);
                        // The gallery sync runs even after a failed picture sync because it is
                        // called before the && test; the result is true only if both succeed.
                        success = _galleryManager.SyncData(Mobile) && success;
                        break;
                }

                // The pending flag is cleared whether or not the sync succeeded.
                _isNeedSync = false;

                //删除截图删除不成功的问题
                string tempPhotoPrefsPath = Mobile.CommPath.iTunesControlFolder + "/iTunes/PhotosFolderPrefs";
                // After the writes, the PhotosFolderPrefs file under the iTunes control folder is
                // removed when it exists.
                if (Mobile.FileTool.Exists(tempPhotoPrefsPath))
                {
                    ((DeviceFileSystem)(Mobile.filesytme)).DeleteFile(tempPhotoPrefsPath);
                }

                if (type != SyncType.Camera)
                {
                    ((DeviceFileSystem)(Mobile.filesytme)).EndSync();
                }
            }

            return success;
        }

        private bool IsGalleryBucket(IBucket bucket)
        {
            return PhotoManagerHelper.IsGalleryBucket(bucket);
        }

        public bool DeleteOnePhoto(IPhoto photo)
        {
            // For a local-library photo the local file is deleted first, before the
            // bucket-specific handling below.
            if (photo.Bucket != null && photo.Bucket.Type == BucketType.LocalLibrary)
            {
                File.Delete(photo.LocalPath);
            }

            bool success = false;
            if (photo.Bucket != null)
            {
                if (IsGalleryBucket(photo.Bucket))
                {
                    success = _galleryManager.DeleteOnePhoto(photo, Buckets, _allBucket);
                }
                else if (photo.Bucket.Type == BucketType.Album)
                {
                    // Photos in an Album bucket are not deleted here; the call reports failure.
                    return false;
                }
                else
                {
                    // Camera-side deletion happens only with iOSPhotoManagerEX: the file is
                    // checked on the device, an empty result means failure, and otherwise the
                    // photo is removed from its bucket's list; with any other picture manager
                    // success stays false.
                    if (_pictureManager is iOSPhotoManagerEX)
                    {
                        IPhoto[] objPhotoForExistChecking = { photo };
                        // CheckCameraFileIsExist returns photos.Length + 3 zeros when no name was
                        // collected, so only an empty array from the deleter fails here; for
                        // example, one photo that is neither video nor camera yields long[4] and
                        // counts as success.
                        long[] checkResults = CheckCameraFileIsExist(objPhotoForExistChecking);
                        iOSCamerDeleter.Instance.FreeItemList();
                        if (checkResults.Length == 0)
                        {
                            return false;
                        }

                        success = true;
                        photo.Bucket.Photos.Remove(photo);
                    }
                }

                return success;
            }

            return false;
        }

        /// <summary>
        /// The base value is the IMEIDefault resource string; it is the device id passed to the
        /// deleter's existence check.
        /// </summary>
        public virtual string Device_id
        {
            get
            {
                return ResxManager.GetString(EDeviceInfo.IMEIDefault);
            }
        }

        /// <summary>
        /// Sized photos.Length + 3 and left at zeros when no name qualifies; for example, two
        /// photos from an Album bucket return long[5] of zeros.
        /// </summary>
        public long[] CheckCameraFileIsExist(IPhoto[] photos)
        {
            long[] result = new long[photos.Length + 3];

            List<string> lstExistChkPhotoNames = new List<string>();
            for (int i = 0; i < photos.Length; i++)
            {
                if (photos[i].Bucket.Type == BucketType.Video)
                {
                    // Video names are checked as the photo's Name with .MOV appended, while camera
                    // photos use the file name taken from RemotePath; photos in other bucket types
                    // are skipped.
                    lstExistChkPhotoNames.Add(photos[i].Name + ".MOV");
                }
                else if (photos[i].Bucket.Type == BucketType.Camera)
                {
                    lstExistChkPhotoNames.Add(Path.GetFileName(photos[i].RemotePath));
                }
            }
            if (lstExistChkPhotoNames.Count > 0)
            {
                result = iOSCamerDeleter.Instance.CheckIsExist(Device_id, lstExistChkPhotoNames.ToArray());
                iOSCamerDeleter.Instance.FreeItemList();
            }

            return result;
        }

        /// <summary>
        /// Sorts a copy, so the caller's array is left unchanged; each file's shoot time is cached
        /// in the dictionary, so it is read at most once per sort.
        /// </summary>
        public static string[] SortLocalPhotoFiles(string[] source, bool isAsc)
        {
            List<string> lstRtn = new List<string>(source);

            Dictionary<string, DateTime> dictShootTime = new Dictionary<string, DateTime>();

            Comparison<string> comparison = delegate(string file1, string file2)
            {
                // An identical path compares equal without reading its shoot time.
                if (file1 == file2)
                {
                    return 0;
                }

                // Starts at DateTime.MinValue and keeps that value if GetShootTime leaves the
                // reference unchanged.
                DateTime file1ShootTime = DateTime.MinValue;
                DateTime file2ShootTime = DateTime.MinValue;
                if (dictShootTime.ContainsKey(file1))
                {
                    file1ShootTime = dictShootTime[file1];
                }
                else
                {
                    PhotoManagerHelper.GetShootTime(file1, ref file1ShootTime);
                    dictShootTime.Add(file1, file1ShootTime);
                }

                if (dictShootTime.ContainsKey(file2))
                {
                    file2ShootTime = dictShootTime[file2];
                }
                else
                {
                    PhotoManagerHelper.GetShootTime(file2, ref file2ShootTime);
                    dictShootTime.Add(file2, file2ShootTime);
                }

                int rtn = 0;
                //按拍摄日期对照片进⾏升序排列
                if (file1ShootTime.Subtract(file2ShootTime).TotalSeconds > 0)
                {
                    rtn = 1;
                }
                else if (file1ShootTime.Subtract(file2ShootTime).TotalSeconds == 0)
                {
                    // Equal shoot times fall back to comparing file names without extension, so
                    // a.jpg and a.png taken at the same moment compare equal.
                    rtn = Path.GetFileNameWithoutExtension(file1).CompareTo(Path.GetFileNameWithoutExtension(file2));
                }
                else
                {
                    rtn = -1;
                }

                // Descending order flips every result, including the name tie-break; for example,
                // a.jpg at 10:00 and b.jpg at 09:00 give b, a ascending and a, b descending.
                if (!isAsc)
                {
                    rtn = rtn * -1;
                }

                return rtn;
            };

            lstRtn.Sort(comparison);

            return lstRtn.ToArray();

        }

        #endregion

#region new implement

        private IiOSGalleryManager _galleryManager;
        private IiOSPictureManager _pictureManager;
        private iOSBucket _cameraBucket;
        /// <summary>
        /// Set by edits and cleared by Sync; Sync does nothing while it is false.
        /// </summary>
        private bool _isNeedSync;
        /// <summary>
        /// Default target when NewOnePhonePhoto gets a null bucket, and passed to the managers for
        /// new photos and deletions.
        /// </summary>
        private iOSBucket _allBucket;
        private iOSBucket _videoBucket;
        private iOSBucket _albumBucket;
        /// <summary>
        /// Size passed to CreateThumbnail when SavePhoto1 rebuilds a local-library thumbnail.
        /// </summary>
        protected Size ThumbailSize;

        private BackgroundWorker _LoadWallPaperWorker;
        private SyncType _MoveOnePhonePhoto_SyncType;


        private Dictionary<string, List<iOSBucket>> _dictNomalBucketsRetore;

        private string _sourceFolderRetore;
        private Form1 Mobile;
        protected LibDictionaryObservableCollection<string, IBucket> mBuckets;
        private EventHandler LoadCompleted;

        /// <summary>
        /// Returns null when the storage check fails, when the manager creates no photo, or when
        /// any exception is thrown, since the catch swallows it after unwrapping; a null bucket
        /// means the All bucket.
        /// </summary>
        public IPhoto NewOnePhonePhoto(IBucket iBucket, string localPath)
        {
            IPhoto photo = null;
            try
            {
                if (!ProviderCommonHelper.CheckMemoryStorage(Mobile, new string[] { localPath }))
                {
                    return photo;
                }

                if (iBucket == null)
                {
                    iBucket = _allBucket;
                }

                if (IsGalleryBucket(iBucket))
                {
                    photo = _galleryManager.NewOnePhoto(iBucket, _allBucket, localPath);
                }
                else
                {
                    photo = _pictureManager.NewOnePhoto(iBucket, _allBucket, localPath);
                }

                if (photo == null)
                {
                    return photo;
                }

                _isNeedSync = true;

                // With iOSPhotoManagerEX no later sync is requested; with other picture managers
                // the next Sync writes the new photo.
                if (_pictureManager is iOSPhotoManagerEX)
                {
                    _isNeedSync = false;
                }
            }
            catch (System.Exception exp)
            {
                photo = null;
                LibException.GetOriginalInnerException(exp);
            }

            return photo;
        }

        /// <summary>
        /// Only local-library photos are handled: the file is overwritten and the thumbnail rebuilt
        /// from it; other bucket types return false.
        /// </summary>
        public virtual bool SavePhoto1(string localPath, IPhoto photo)
        {
            if (photo.Bucket.Type == BucketType.LocalLibrary)
            {
                File.Copy(localPath, photo.LocalPath, true);
                photo.Thumbnail.ThumbImage = ProviderHelper.CreateThumbnail(photo.LocalPath, photo.Thumbnail.LocalPath, ThumbailSize);
                return true;
            }

            return false;
        }

        /// <summary>
        /// A null bucket returns false; otherwise the bucket picks the manager and the sync type,
        /// and on success details are filled in and, unless the device is above 500, that sync runs
        /// at once.
        /// </summary>
        public bool SavePhoto(string localPath, IPhoto photo)
        {
            bool success = false;
            if (photo.Bucket != null)
            {
                SyncType type;
                if (IsGalleryBucket(photo.Bucket))
                {
                    type = SyncType.PhotoDB;
                    _isNeedSync = true;
                    success = _galleryManager.SavePhoto(localPath, photo, Buckets);
                }
                else
                {
                    type = SyncType.Camera;
                    _isNeedSync = true;
                    success = _pictureManager.SavePhoto(localPath, photo, Buckets);
                }

                if (success)
                {
                    ProviderHelper.FillPhotoDetailInfo(Mobile, photo);

                    if (!IsDeviceViersionAbove500())
                    {
                        Sync(type);
                    }
                }
            }

            return success;
        }

        public void SendAsyncProgressInfo(string currentDisplayText)
        {
            // Progress text goes to whichever async context the current thread carries; both may
            // be updated, and a missing one is skipped.
            ILibThreadTransObject threadTransObj = LibThreadTransHelper.GetThreadTransObject();
            if (threadTransObj != null)
            {
                ProviderAsyncObject asyncProvider = threadTransObj.AsyncObject as ProviderAsyncObject;
                if (asyncProvider != null && asyncProvider.AsyncProgressObj != null)
                {
                    asyncProvider.AsyncProgressObj.DisplayText = currentDisplayText;
                }
            }

            VMAsyncContext context = VMAsyncTransHelper.GetThreadTransObject();
            if (context != null && context.isNotify)
            {
                context.DisplayText = currentDisplayText;
            }
        }

        /// <summary>
        /// Adds the bucket to the collection only when the gallery manager created one.
        /// </summary>
        private IBucket CreateBucketPrivate(string name)
        {
            IBucket bucket = _galleryManager.CreateBucket(name);

            if (bucket != null)
            {
                Buckets.Add(bucket);
            }

            return (bucket);
        }

        public bool IsDeviceViersionAbove500()
        {
            return ProviderCommonHelper.IsDeviceViersionAbove500(Mobile);
        }

        public IBucket CreateBucket(string name)
        {
            IBucket bucket = CreateBucketPrivate(name);

            //这样高版本将直接在内存中生效
            //而需要在内存中直接生效后续也不需要release resource
            if (!IsDeviceViersionAbove500())
            {
                // The flag is set first because Sync does nothing without it.
                _isNeedSync = true;

                Sync(SyncType.PhotoDB);
            }

            return (bucket);
        }

        /// <summary>
        /// Creates a gallery bucket for the given path and adds it to the collection; unlike
        /// CreateBucket, no sync flag is set and no sync runs.
        /// </summary>
        private IBucket CreateBuckForATH(string name, string path)
        {
            IBucket bucket = _galleryManager.CreateBucket(name, path);

            if (bucket != null)
            {
                Buckets.Add(bucket);
            }

            return (bucket);
        }

        public IBucket NewBucket(string name, string path)
        {
            IBucket bucket = CreateBuckForATH(name, path);

            return bucket;
        }
#endregion

    }
}
