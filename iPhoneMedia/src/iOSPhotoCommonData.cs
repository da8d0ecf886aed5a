/*
 * Holds the shared photo state for one connected iOS device. It builds device-side photo paths,
 * which change with the IsJB flag, and local cache paths under LocalCacheRoot. It also keeps the
 * lists of pictures, library items, folders, buckets and thumbnail database info that other code
 * fills and reads. All callers share one object through I, and CreateInstance replaces that object
 * with a fresh one holding default values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Threading;
namespace iPhoneMedia
{
    public class iOSPhotoCommonData
    {
        private static iOSPhotoCommonData instance = null;
        private static object locker = new object();
        //判断是否是越狱的IOS设备
        public bool IsJB = false;

        internal static iOSPhotoCommonData CreateInstance()
        {
            instance = null;
            if (instance == null)
            {
                lock (locker)
                {
                    if (instance == null)
                    {
                        instance = new iOSPhotoCommonData();
                    }
                }
            }
            return instance;
        }

        /// <summary>
        /// Creates the object lazily under a double-checked lock and returns the same one on every
        /// call until CreateInstance replaces it.
        /// </summary>
        internal static iOSPhotoCommonData I
        {
            get
            {
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new iOSPhotoCommonData();
                        }
                    }
                }
                return instance;
            }
        }

        //photodata的本地缓存地址
        private string _LocalPhotoDataRoot;
        public string LocalPhotoDataRoot
        {
            get
            {
                return this._LocalPhotoDataRoot;
            }
            set
            {
                this._LocalPhotoDataRoot = value;
            }
        }
        
        //本地缓存目录
        public string _localCacheRoot;
        /// <summary>
        /// Read-only, so the root is set through the public _localCacheRoot field; it is empty
        /// until something assigns it.
        /// </summary>
        public string LocalCacheRoot
        {
            get
            {
                return this._localCacheRoot;
            }
        }

        public System.Threading.ReaderWriterLock DataAccessLock;

        /// <summary>
        /// Starts with IsJB false, the numeric fields at their initial values, empty lists and
        /// empty cache roots, so a fresh instance holds no device data.
        /// </summary>
        private iOSPhotoCommonData()
        {
            this.IsJB = false;
            this.iAlbumENT = 6;
            this.iGenericAssetENT = 11;
            this.iGenericAlbumENT = 5;
            this.iAssetENT = 12;
            this.iWallpaperAssetENT = 14;
            this.iAdditionalAssetAttributesEnt = 1;
            this.iAlbumListENT = 3;

            this.PicturesList = new List<iPictures>();
            this.LibraryList = new List<iPictures>();
            this.FolderList = new List<PhotoFolder>();
            this.NeedSync = false;

            this.Buckets = new List<iOSBucket>();
            this.AllBucket = new iOSBucket();

            this.ithmbInfo = new List<iThmbDB.IthmbInfo>();
            // The photo database plus its companion files; the -shm and -wal names are SQLite's
            // shared-memory and write-ahead log files, which hold changes not yet written to the
            // main file.
            this.SqliteFiles = new String[]{
                "Photos.sqlite",
                "Photos.sqlite.aside",
                "Photos.sqlite-shm",
                "Photos.sqlite-wal",
                "Photos.sqlite.aside-wal"
            };
            this._localCacheRoot = "";
            this._LocalPhotoDataRoot = "";
        }

        /// <summary>
        /// Every device path below is built on this root: with IsJB true, CamaraRootDirectory is
        /// "/private/var/mobile/Media/DCIM/", and with IsJB false it is "/DCIM/".
        /// </summary>
        public string PictureRootDirectory
        {
            get
            {
                if (IsJB)
                {
                    return "/private/var/mobile/Media/";
                }
                return "/";
            }
        }

        public string CamaraRootDirectory
        {
            get
            {
                return this.PictureRootDirectory + "DCIM/";
            }
        }

        public string LibraryRootDirectory
        {
            get
            {
                return this.PictureRootDirectory + "PhotoData/Sync/";
            }
        }

        public string PictureMetadataPath
        {
            get
            {
                return this.PictureRootDirectory + "PhotoData/Metadata/";
            }
        }

        public string ThumbDirectory
        {
            get
            {
                return this.PictureRootDirectory + "PhotoData/Thumbnails/";
            }
        }

        //USB模式下，拍照的缩略图目录
        public string ThumbDirectoryUSB
        {
            // Ignores IsJB, so it matches ThumbDirectory only when IsJB is false.
            get
            {
                return "/PhotoData/Thumbnails/";
            }
        }

        //本地缓存DCIM目录
        public string LocalCamaraRoot
        {
            get
            {
                // Path.Combine with the default empty root returns just "DCIM", a path relative to
                // the process working directory.
                return System.IO.Path.Combine(this.LocalCacheRoot, "DCIM");
            }
        }

        //本地缓存拍照缩略图目录
        public string LocalCamaraThumbnailsRoot
        {
            get
            {
                // For a cache root of "C:\cache" this gives "C:\cache\DCIM\Thumbnails".
                return System.IO.Path.Combine(this.LocalCamaraRoot, "Thumbnails");
            }
        }
        //缓存photodata的sqlite文件
        public String[] SqliteFiles;

        public iOSBucket AllBucket;


        //已存储图片的数量
        public int iAlbumENT = 6;
        //图片的数量
        public int iGenericAssetENT = 11;
        //相册数量
        public int iGenericAlbumENT = 5;
        //文件列表，包含图片vidoe music書簽等
        public int iAssetENT = 12;
        //壁纸图片列表
        public int iWallpaperAssetENT = 14;
        public int iAdditionalAssetAttributesEnt = 1;
        //相册收藏总数
        public int iAlbumListENT = 3;

        public List<iPictures> PicturesList;

        public List<iPictures> LibraryList;
        //标示需不需要降本地存储的图片图片信息写入数据库中
        public bool NeedSync;

        //photodata数据文件集合
        //用于USB模式下读取缩略图
        public List<iThmbDB.IthmbInfo> ithmbInfo;

        public List<PhotoFolder> FolderList;


        public List<iOSBucket> Buckets;


    }
}
