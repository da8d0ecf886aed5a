/*
 * Reads the photo library database copied from the device and turns its rows into in-memory
 * buckets of photos. DownloadFiles copies files from the device's PhotoData folder to a local
 * root, and GetPhotoDataAccess opens the Photos.sqlite found there. LoadGalleryAndAlbum fills the
 * shared FolderList with album rows and their asset ids. LoadData fills the shared PicturesList or
 * LibraryList with iPictures rows, choosing the list by each row's type. The bucket loaders then
 * match folder item ids against those lists by primary key and wrap each match in an iOSPhoto, so
 * they rely on FolderList and the picture lists being filled first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace iPhoneMedia
{
    /// <summary>
    /// Holds no data of its own beyond the device and two version flags; everything it loads goes
    /// into the shared iOSPhotoCommonData.I lists or into the bucket collections passed in.
    /// </summary>
    class iOSPhotoReader
    {

        #region 成员变量
        /// <summary>
        /// Device whose FileTool performs every download made by this class.
        /// </summary>
        private Form1 _device;
        /// <summary>
        /// Set once in the constructor; chooses LoadIos7Pictures over LoadIosPictures in LoadData.
        /// </summary>
        private bool iOS7 = false;
        /// <summary>
        /// Set once in the constructor; when true, ZUUID columns are parsed as GUID text, otherwise
        /// as 16-byte blobs.
        /// </summary>
        private bool iOS8 = false;
        #endregion

        #region 构造方法
        /// <summary>
        /// VersionNumber is compared against 700 and 800, so 812 sets both flags, 712 sets only
        /// iOS7, and 612 leaves both false.
        /// </summary>
        internal iOSPhotoReader(Form1 device)
        {
            this._device = device;

            #region 设置当前版本的特有表名  -- 对 IOS7 IOS8 进行兼容处理
            if (device.VersionNumber >= 700)
            {
                this.iOS7 = true;

                #region 当 IOS版本大于等于IOS8的时候
                // Nested inside the 700 check, so iOS8 is never true without iOS7.
                if (device.VersionNumber >= 800)
                {
                    this.iOS8 = true;
                }
                #endregion
            }
            #endregion
        }
        #endregion

        #region 公有方法

        /// <summary>
        /// 清除掉已经关闭的数据库连接
        /// </summary>
        private void ClearConnections()
        {
            //清除已经被关闭的数据库连接
          DataServiceHelper.DatabaseService.RemoveDatabaseConnections(  Path.Combine(iOSPhotoCommonData.I.LocalPhotoDataRoot, "Photos.sqlite"));
        }


        /// <summary>
        /// 根据文件列表
        /// </summary>
        /// <param name="files">相对路径</param>
        /// <returns></returns>
        public bool DownloadFiles(string[] files)
        {
            // Downloads into the shared LocalPhotoDataRoot and always overwrites, because
            // isExistNotDownloaded is false.
            return DownloadFiles(_device, files, iOSPhotoCommonData.I.LocalPhotoDataRoot, false);
        }
        public bool DownloadFiles(string[] files, bool isExistNotDownloaded)
        {
            // Same as above, but passing true skips any file that already exists locally.
            return DownloadFiles(_device, files, iOSPhotoCommonData.I.LocalPhotoDataRoot, isExistNotDownloaded);
        }
        /// <summary>
        /// 指定在设备上 指定目录 通过文件列表
        /// </summary>
        /// <param name="device"></param>
        /// <param name="files">文件列表 相对于下列路径的相对路径</param>
        /// <param name="localFolder">本机目录</param>
        /// <returns></returns>
        public bool DownloadFiles(Form1 device, string[] files, string localFolder, bool isExistNotDownloaded)
        {
            // Each relative entry is mapped under the device's /PhotoData/ folder, so
            // "Photos.sqlite" is read from "/PhotoData/Photos.sqlite" and written to
            // localFolder\Photos.sqlite.
            string source = string.Empty; //phone "/"
            string target = string.Empty;
            foreach (String file in files)
            {
                source = string.Format("{0}PhotoData/{1}", "/", file);
                target = Path.Combine(localFolder, file);
                // Creates the parent folder first so that nested relative paths such as
                // "a/b.sqlite" have somewhere to land.
                if (!Directory.Exists(Path.GetDirectoryName(target)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                }
                // With isExistNotDownloaded false every file is fetched; with true only files
                // missing from the target are fetched.
                if (!isExistNotDownloaded || !File.Exists(target))
                {
                    // The transfer uses the reader's own _device field; the device argument is not
                    // read in this method.
                    _device.FileTool.DowFile(source, target, null);
                }
            }
            // True is returned whenever the loop finishes, including for an empty list; exceptions
            // from folder creation or the download propagate to the caller.
            return true;
        }

        /// <summary>
        /// 判断这个照片是否存在于其他专辑
        /// </summary>
        /// <param name="photo"></param>
        /// <returns></returns>
        public List<string> ExistInOtherBucket(iOSPhoto photo)
        {
            // Relies on Tag holding the source iPictures, which iPictureToPhotoItem sets;
            // primaryKey is the asset id matched in the album-asset join table.
            iPictures pic = photo.Tag as iPictures;
            List<string> playListIds = new List<string>();


            string sqlTemplate = "";

            // Table and column names are built from the entity numbers, so with iAlbumENT 15 and
            // iGenericAssetENT 20 this reads "SELECT distinct Z_15ALBUMS FROM Z_15ASSETS WHERE
            // Z_20ASSETS = 42".
            sqlTemplate = "SELECT distinct Z_" + iOSPhotoCommonData.I.iAlbumENT + "ALBUMS FROM  Z_" + iOSPhotoCommonData.I.iAlbumENT + "ASSETS WHERE Z_" + iOSPhotoCommonData.I.iGenericAssetENT + "ASSETS = " + pic.primaryKey;
            // For camera, screenshot and video buckets, every master folder is excluded, so only
            // ordinary albums holding the photo are reported.
            if (photo.Bucket.Type == BucketType.Camera || photo.Bucket.Type == BucketType.Screenshot || photo.Bucket.Type == BucketType.Video)
            {
                //排除主相册
                foreach (PhotoFolder folder in iOSPhotoCommonData.I.FolderList)
                {
                    if (folder.IsMaster)
                    {
                        // The inner string.Format fills {0} right away, so each master folder adds
                        // its own literal condition.
                        sqlTemplate += string.Format(" and  Z_" + iOSPhotoCommonData.I.iAlbumENT + "ALBUMS != {0} ", folder.PlaylistId);
                    }
                }
            }
            else if (photo.Bucket.Type == BucketType.Normal && !string.IsNullOrEmpty(photo.Bucket.Key))
            {
                int bucketKey;
                if (int.TryParse(photo.Bucket.Key, out bucketKey))
                {
                    sqlTemplate += string.Format(" AND  Z_" + iOSPhotoCommonData.I.iAlbumENT + "ALBUMS != {0};", bucketKey);
                }
            }
            using (ILibDataAccess dao = this.GetPhotoDataAccess())
            {
                // sqlTemplate holds no placeholders at this point, so this Format returns it
                // unchanged.
                DataTable dt = dao.ExecuteDataTable(string.Format(sqlTemplate, pic.primaryKey));
                if (dt == null)
                {
                    // A null table yields an empty list rather than an error.
                    return playListIds;
                }
                foreach (DataRow dr in dt.Rows)
                {
                    playListIds.Add(dr["Z_" + iOSPhotoCommonData.I.iAlbumENT + "ALBUMS"].ToString());
                }
            }

            return playListIds;
        }

        /// <summary>
        /// 获取照片总数（固定返回 0）
        /// </summary>
        /// <returns></returns>
        public int FastGetPhotoCount(Form1 device)
        {
            // Always returns 0; the device argument is not read.
            return 0;
        }
        /// <summary>
        /// Fasts the get picture count.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <returns>System.Int32.</returns>
        public int FastGetPictureCount(Form1 device)
        {
            // Works on a private copy of the database files in a fresh temporary location, so the
            // shared LocalPhotoDataRoot copy is left untouched.
            string localSqliteFolder = ProviderCommonHelper.GetTempFileName();
            int _count = 0;
            if (DownloadFiles(device, iOSPhotoCommonData.I.SqliteFiles, localSqliteFolder, false))
            {
                string sqlFile = Path.Combine(localSqliteFolder, "Photos.sqlite");
                // If Photos.sqlite did not arrive, 0 is returned and the finally block below never
                // runs, so the temporary folder is not removed.
                if (File.Exists(sqlFile))
                {
                    try
                    {
                        //数据库中saveAssetType为 3 type为图像，256type为视频
                        //执行sql语句
                        string sql = @" select count(1) as count From [ZGENERICASSET] where ZSAVEDASSETTYPE = 3 or ZSAVEDASSETTYPE = 256; ";

                        //获取数据集
                        DataTable dt = null;
                        // Opens the temporary file directly through the private overload instead
                        // of the default LocalPhotoDataRoot path.
                        using (ILibDataAccess dao = this.GetPhotoDataAccess(sqlFile))
                        {
                            dt = dao.ExecuteDataTable(sql);
                        }
                        // Drops the service's connections for the temporary file before the
                        // finally block deletes its folder.
                        DataServiceHelper.DatabaseService.RemoveDatabaseConnections(sqlFile);
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            // int.Parse throws on a non-numeric count; the finally block still
                            // runs, and the exception reaches the caller.
                            _count = int.Parse(Convert.ToString(dt.Rows[0]["count"]));
                        }
                    }
                    finally
                    {
                        try
                        {
                            // Deletion failures are swallowed, which can leave the temporary
                            // folder behind.
                            Directory.Delete(localSqliteFolder, true);
                        }
                        catch (Exception)
                        {

                        }
                    }
                }
            }
            return _count;
        }



        /// <summary>
        /// 获得所有专辑
        /// </summary>
        /// <returns></returns>
        public List<iPictures> GetAlbumPictures(PhotoFolder folder)
        {
            // Library pictures come first, followed by camera pictures, each in its source list's
            // order.
            List<iPictures> pictures = new List<iPictures>();
            pictures.AddRange(GetLibraryPhotos(iOSPhotoCommonData.I.LibraryList, folder));
            pictures.AddRange(GetLibraryPhotos(iOSPhotoCommonData.I.PicturesList, folder));
            return pictures;
        }
        /// <summary>
        /// GetLibraryPhotos
        /// </summary>
        /// <param name="source"></param>
        /// <param name="folder"></param>
        /// <returns></returns>
        private List<iPictures> GetLibraryPhotos(List<iPictures> source, PhotoFolder folder)
        {
            // A picture is added once for each folder item carrying its primaryKey, so duplicate
            // item ids produce duplicate entries; the cost is source count times item count.
            List<iPictures> pictures = new List<iPictures>();
            //检出所有属于这个相册的图片
            foreach (iPictures picture in source)
            {
                foreach (FolderItem item in folder.Items)
                {
                    if (picture.primaryKey == item.Id)
                    {
                        pictures.Add(picture);
                    }
                }
            }
            return pictures;
        }
        /// <summary>
        /// 获取默认照片数据库连接
        /// </summary>
        /// <returns></returns>
        public ILibDataAccess GetPhotoDataAccess()
        {
            // Default path is the Photos.sqlite that DownloadFiles places under
            // LocalPhotoDataRoot.
            return GetPhotoDataAccess(Path.Combine(iOSPhotoCommonData.I.LocalPhotoDataRoot, "Photos.sqlite"));
        }

        /// <summary>
        /// 获取数据库连接
        /// </summary>
        /// <param name="sqlFile"></param>
        /// <returns></returns>
        private ILibDataAccess GetPhotoDataAccess(string sqlFile)
        {
            // The shared reader lock is held only while the connection object is obtained, not
            // while the caller runs queries on it.
            iOSPhotoCommonData.I.DataAccessLock.AcquireReaderLock(5000);
            ILibDataAccess dao;
            try
            {
                // Any exception from the service turns into a null result; the lock is still
                // released on the next step.
                dao = DataServiceHelper.DatabaseService.GetDataAccess(LibDatabaseKind.SQLite, sqlFile);
            }
            catch
            {
                dao = null;
            }
            iOSPhotoCommonData.I.DataAccessLock.ReleaseReaderLock();
            return dao;
        }

        /// <summary>
        /// Copies the loaded row into the display item and keeps the row in Tag so that later calls
        /// such as ExistInOtherBucket can reach its primaryKey.
        /// </summary>
        internal static void iPictureToPhotoItem(iPictures pic, iOSPhoto photo)
        {
            photo.Key = pic.ThumbiPath;
            photo.ID = pic.primaryKey.ToString();
            photo.Name = pic.title;

            photo.RemotePath = pic.PiciPath;
            photo.Thumbnail.RemotePath = pic.ThumbiPath;
            photo.LocalPath = pic.PicLocPath;
            photo.Thumbnail.LocalPath = pic.ThumbLocPath;

            photo.Orientation = pic.orientation;
            photo.Size = new Size(pic.width, pic.height);
            photo.LastWriteTime_OnDB = pic.lastWriteDate_OnDB;
            photo.zmodificationdate = pic.zmodificationdate;
            photo.FileSize = pic.FileSize;
            photo.GPS_Latitude = pic.GPS_Latitude;
            photo.GPS_Longitude = pic.GPS_Longitude;
            if (pic.UUID.ToString() != string.Empty)
            {
                // Writes the GUID text back into pic.uuid as well, so the row and the photo carry
                // the same uuid string.
                photo.uuid = pic.uuid = pic.UUID.ToString();
            }
            photo.Tag = pic;
        }

        /// <summary>
        /// 加载IOS 7 专辑 视频 以及 图片
        /// </summary>
        /// <param name="buckets"></param>
        public void LoadAlbumBucketAndPictures(LibDictionaryObservableCollection<string, IBucket> buckets)
        {
            // Any exception ends loading silently; buckets and photos added before it remain in
            // place.
            try
            {
                #region 新的方案获取专辑路径以及专辑内的图片
                //将专辑插入到内存列表
                buckets.AddRangeGeneric<PhotoFolder>(iOSPhotoCommonData.I.FolderList, (folder =>
                {
                    if (folder.IsAlbum)
                    {
                        iOSBucket bucket = new iOSBucket();
                        PhotoFolder2Bucket(folder, bucket);
                        // Overrides the Normal type that PhotoFolder2Bucket sets, which is what
                        // the loop below filters on.
                        bucket.Type = BucketType.Album;
                        return bucket;
                    }
                    return null;
                }));

                //将照片插入到相应的专辑里面去
                foreach (Bucket tempBucket in buckets)
                {
                    // Walks every bucket in the collection, not only the ones just added; an album
                    // bucket needs its PhotoFolder in Tag to be filled.
                    if ((tempBucket.Type == BucketType.Album) && (tempBucket.Tag != null))
                    {
                        // GetAlbumPictures matches against LibraryList and PicturesList, so those
                        // must already be loaded or the album stays empty.
                        tempBucket.Photos.AddRangeGeneric<iPictures>(this.GetAlbumPictures(tempBucket.Tag as PhotoFolder),
                            (picture =>
                            {
                                if (picture != null)
                                {
                                    // Each photo is bound to its own album bucket; the same
                                    // picture appearing in several albums becomes a separate
                                    // iOSPhoto in each.
                                    iOSPhoto photo = new iOSPhoto() { Bucket = tempBucket };
                                    iPictureToPhotoItem(picture, photo);
                                    return photo;
                                }
                                return null;
                            }));
                    }
                }
                #endregion
            }
            catch (System.Exception)
            {

            }
        }
        /// <summary>
        /// 顺带读取视频
        /// </summary>
        /// <returns></returns>
        public void LoadCameraPictures(Form1 device, LibDictionaryObservableCollection<string, IBucket> buckets)
        {
            //加载滚动相辑的所有图片相片
            LoadGalleryAndAlbum();

            //加载默认的相册
            var cameraBucket = PhotoManagerHelper.CreateCameraBucket(buckets);
            // The camera and video buckets are filled below from the CAMARA query.
            var screenshotBucket = PhotoManagerHelper.CreateScreenshotBucket(buckets);
            var videoBucket = PhotoManagerHelper.CreateVideoBucket(buckets);
            // Besides returning rows, this call appends camera rows to the shared PicturesList,
            // which album matching later reads.
            List<iPictures> pics = LoadData(PHOTO_TYPE.CAMARA);

            var nonVideoPics = new List<iPictures>();
            var videoPics = new List<iPictures>();
            foreach (iPictures p in pics)
            {
                // The test ignores case, so "IMG_0002.MOV" and "clip.mov" both go to the video
                // bucket; every other extension goes to the camera bucket.
                if (p.filename.ToLower().EndsWith(".mov"))
                {
                    videoPics.Add(p);
                }
                else
                {
                    nonVideoPics.Add(p);
                }
            }

            cameraBucket.Photos.AddRangeGeneric<iPictures>(nonVideoPics, (p =>
            {
                if (p != null)
                {
                    iOSPhoto photo = new iOSPhoto() { Bucket = cameraBucket };
                    iPictureToPhotoItem(p, photo);
                    return photo;
                }
                return null;
            }));

            videoBucket.Photos.AddRangeGeneric<iPictures>(videoPics, (p =>
            {
                if (p != null)
                {
                    iOSPhoto photo = new iOSPhoto() { Bucket = videoBucket };
                    iPictureToPhotoItem(p, photo);
                    return photo;
                }
                return null;
            }));
        }

        /// <summary>
        /// 获得照片
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public List<iPictures> LoadData(PHOTO_TYPE type)
        {
            // Devices at version 700 or above use the two-table iOS 7 query; older ones use the
            // left-join query with an optional type filter.
            if (iOS7)
            {
                return LoadIos7Pictures(type);
            }
            return LoadIosPictures(type);
        }
        /// <summary>
        /// 加载滚动日相片
        /// </summary>
        /// <returns></returns>
        public bool LoadGalleryAndAlbum()
        {
            string sql = string.Empty;

            // Selects candidate albums; the column order Z_PK, ZTITLE, ZKIND, ZUUID matters
            // because the loop below reads dr[0], dr[1] and dr[2] by position.
            sql = string.Format("select [Z_PK],[ZTITLE],[ZKIND],[ZUUID]  from [ZGENERICALBUM] where (ZKIND=1552 OR ([Z_ENT]={0} AND (ZKIND=1550 OR ZKIND=2)));", iOSPhotoCommonData.I.iAlbumENT);


            try
            {
                //获取数据集
                DataTable dt = null;
                // A null connection makes this call throw, and the catch below turns that into a
                // false result.
                using (ILibDataAccess dao = this.GetPhotoDataAccess())
                {
                    dt = dao.ExecuteDataTable(sql);
                }
                if (dt == null)
                {
                    return false;
                }
                foreach (DataRow dr in dt.Rows)
                {
                    DataTable dtP = null;
                    // Lists the asset ids held by this album through the join table whose names
                    // come from the entity numbers; int.Parse throws on a non-numeric Z_PK, ending
                    // the whole load with false.
                    sql = string.Format("select [Z_" + iOSPhotoCommonData.I.iGenericAssetENT + "ASSETS] from Z_" + iOSPhotoCommonData.I.iAlbumENT + "ASSETS where [Z_" + iOSPhotoCommonData.I.iAlbumENT + "ALBUMS]={0}", int.Parse(dr[0].ToString()));
                    using (ILibDataAccess dao = this.GetPhotoDataAccess())
                    {
                        dtP = dao.ExecuteDataTable(sql);
                    }
                    if (dtP != null)
                    {
                        int folderKind = int.Parse(dr[2].ToString());
                        // Kind 2 folders are kept even when they hold no assets; every other kind
                        // is kept only if at least one asset row exists.
                        if (folderKind == 2 || dtP.Rows.Count != 0)
                        {
                            //创建一个相簿
                            iOSBucket bucket = new iOSBucket();
                            bucket.Type = BucketType.Normal;
                            bucket.Name = dr[1].ToString();
                            bucket.Key = dr[0].ToString();
                            //转换成IOS8里面的格式里面的
                            if (iOS8)
                            {
                                // On iOS 8 ZUUID is read as text; earlier versions store a blob,
                                // and new Guid expects exactly 16 bytes for it. The result is
                                // upper-cased in both cases.
                                bucket.uuid = new Guid(dr["ZUUID"].ToString()).ToString().ToUpper();
                            }
                            else
                            {
                                bucket.uuid = new Guid(dr["ZUUID"] as byte[]).ToString().ToUpper();
                            }
                            // The folder's remote path is its uuid string, matching what
                            // PhotoFolder2Bucket later sets.
                            bucket.RemoteSourceFolderPath = bucket.uuid;

                            PhotoFolder bucketTag = new PhotoFolder(false);

                            bucketTag.FolderName = dr[1].ToString();
                            // IsMaster is first set from the kind, and the switch below can also
                            // set it for kind 1552.
                            bucketTag.IsMaster = (folderKind == 1000 || folderKind == 1504);
                            bucketTag.UUID = bucket.uuid;

                            switch (folderKind)
                            {
                                case 2:
                                    bucketTag.IsAlbum = true;
                                    break;
                                case 1552:
                                    bucketTag.IsMaster = true;
                                    break;
                            }
                            // PlaylistId keeps the album's Z_PK, which PhotoFolder2Bucket turns
                            // into the bucket Key and ExistInOtherBucket compares against.
                            bucketTag.PlaylistId = int.Parse(dr[0].ToString());
                            foreach (DataRow dr1 in dtP.Rows)
                            {
                                // Each join row becomes an item carrying the asset id;
                                // GetLibraryPhotos matches these ids against iPictures.primaryKey.
                                FolderItem item = new FolderItem(false, int.Parse(dr1[0].ToString()));
                                bucketTag.AddItem(item);
                            }
                            // Folders are appended to the shared FolderList; this method does not
                            // clear it first, so each call adds another set.
                            iOSPhotoCommonData.I.FolderList.Add(bucketTag);
                        }

                    }
                }
            }
            catch (Exception e4)
            {
                // Any failure returns false, but folders appended before the failure stay in
                // FolderList.
                return false;
            }
            return true;
        }

        private List<iPictures> LoadIos7Pictures(PHOTO_TYPE type)
        {
            // The inner join on ZADDITIONALASSETATTRIBUTES keeps only assets that have a row
            // there, and the type value is compared as quoted text.
            List<iPictures> files = new List<iPictures>();
            //执行sql语句
            string sql = string.Format(@"SELECT a.[Z_PK],a.[Z_ENT],a.[ZKIND],a.[ZSAVEDASSETTYPE],a.[ZHEIGHT], a.[ZWIDTH], a.[ZTHUMBNAILINDEX], a.[ZDATECREATED], a.[ZSORTTOKEN], a.[ZUUID], a.[ZDIRECTORY], a.[ZORIENTATION],a.[ZFILENAME], a.[ZIMAGEURLDATA], a.[ZTHUMBNAILURLDATA], a.[ZMODIFICATIONDATE], a.[ZLOCATIONDATA] From ZGENERICASSET a,ZADDITIONALASSETATTRIBUTES b WHERE a.[Z_PK]=b.[ZASSET] AND ZSAVEDASSETTYPE = '{0}';", (int)type);
            //获取数据集
            DataTable dt = null;
            using (ILibDataAccess dao = this.GetPhotoDataAccess())
            {
                dt = dao.ExecuteDataTable(sql);
            }
            if (dt != null && dt.Rows.Count > 0)
            {
                iPictures pic = null;
                foreach (DataRow dr in dt.Rows)
                {
                    // Path fields start empty so that the string concatenations after the column
                    // loop never see null.
                    pic = new iPictures();
                    pic.directory = string.Empty;
                    pic.filename = string.Empty;
                    pic.PiciPath = string.Empty;
                    pic.PicLocPath = string.Empty;
                    pic.ThumbiPath = string.Empty;
                    pic.ThumbLocPath = string.Empty;
                    int intValue = 0;
                    double doubleValue = 0;
                    string strValue = string.Empty;
                    bool boolValue = false;
                    foreach (DataColumn dc in dt.Columns)
                    {
                        //解析
                        switch (dc.ColumnName)
                        {
                            case "Z_PK":
                                int.TryParse(dr["Z_PK"].ToString(), out intValue);
                                pic.primaryKey = intValue;
                                break;
                            case "Z_ENT":
                                int.TryParse(dr["Z_ENT"].ToString(), out intValue);
                                break;
                            case "Z_KIND":
                                bool.TryParse(dr["Z_KIND"].ToString(), out boolValue);
                                break;
                            case "ZORIENTATION":
                                int.TryParse(dr["ZORIENTATION"].ToString(), out intValue);
                                pic.orientation = intValue;
                                break;
                            case "ZSAVEDASSETTYPE":
                                int.TryParse(dr["ZSAVEDASSETTYPE"].ToString(), out intValue);
                                // Overwrites the method's type argument with this row's own saved
                                // type, so the date conversion and both switches after the loop
                                // act on each row's real type.
                                type = (PHOTO_TYPE)intValue;
                                pic.type = intValue;
                                break;
                            case "ZHEIGHT":
                                int.TryParse(dr["ZHEIGHT"].ToString(), out intValue);
                                pic.height = intValue;
                                break;
                            case "ZWIDTH":
                                int.TryParse(dr["ZWIDTH"].ToString(), out intValue);
                                pic.width = intValue;
                                break;
                            case "ZTHUMBNAILINDEX":
                                int.TryParse(dr["ZTHUMBNAILINDEX"].ToString(), out intValue);
                                // A value of -1, or text that fails to parse (TryParse leaves 0),
                                // is treated differently: -1 leaves thumbnailIndex untouched,
                                // while 0 is stored.
                                if (intValue != -1)
                                {
                                    pic.thumbnailIndex = intValue;
                                }
                                break;
                            case "ZSORTTOKEN":
                                double.TryParse(dr["ZSORTTOKEN"].ToString(), out doubleValue);
                                // The sort token is truncated to whole units, so 412345678.9
                                // becomes 412345678; it is later turned into lastWriteDate_OnDB.
                                pic.captureTime = (long)doubleValue;
                                break;
                            case "ZDIRECTORY":
                                strValue = dr["ZDIRECTORY"].ToString();
                                if (!string.IsNullOrEmpty(strValue))
                                {
                                    pic.directory = strValue;
                                }
                                break;
                            case "ZFILENAME":
                                strValue = dr["ZFILENAME"].ToString();
                                if (!string.IsNullOrEmpty(strValue))
                                {
                                    pic.filename = strValue;
                                    // The title strips only upper-case ".JPG" and ".MOV", so
                                    // "IMG_0001.JPG" becomes "IMG_0001" while "img_0001.jpg" keeps
                                    // its extension.
                                    pic.title = strValue.Replace(".JPG", "").Replace(".MOV", "");
                                }
                                break;
                            case "ZUUID":

                                if (!iOS8)
                                {
                                    // Before iOS 8 the UUID is a 16-byte blob; on iOS 8 and above
                                    // it is GUID text.
                                    pic.UUID = new Guid(dr["ZUUID"] as byte[]);
                                }
                                else
                                {
                                    pic.UUID = new Guid(dr["ZUUID"].ToString());
                                }

                                break;
                            case "ZIMAGEURLDATA":
                                if (dr["ZIMAGEURLDATA"].GetType() != typeof(DBNull))
                                {
                                    // The URL blob is decoded as ASCII; DBNull is skipped, so
                                    // PiciPath stays empty unless the switch below rebuilds it.
                                    strValue = ASCIIEncoding.ASCII.GetString(dr["ZIMAGEURLDATA"] as byte[]);
                                    if (!string.IsNullOrEmpty(strValue))
                                    {
                                        pic.PiciPath = strValue;
                                    }
                                }
                                break;
                            case "ZTHUMBNAILURLDATA":
                                if (dr["ZTHUMBNAILURLDATA"].GetType() != typeof(DBNull))
                                {
                                    strValue = ASCIIEncoding.ASCII.GetString(dr["ZTHUMBNAILURLDATA"] as byte[]);
                                    if (!string.IsNullOrEmpty(strValue))
                                    {
                                        pic.ThumbiPath = strValue;
                                    }
                                }
                                break;
                            case "ZMODIFICATIONDATE":
                                strValue = dr["ZMODIFICATIONDATE"].ToString();
                                // Depends on ZSAVEDASSETTYPE having been read earlier in the same
                                // row, which the SELECT column order ensures.
                                if (type == PHOTO_TYPE.LIBRARY)
                                {
                                    long l = 0;
                                    //LibraryPhoto 里面的数据为苹果手机原时间 zmodificationdate是有单位的，秒
                                    if (long.TryParse(strValue, out l))
                                    {
                                        // Adds a fixed offset to whole-second values, so "100" is
                                        // stored as "3061152100"; a non-integer text leaves l at 0
                                        // and is stored as "0".
                                        l += 3061152000L;
                                    }
                                    if (!string.IsNullOrEmpty(strValue))
                                    {
                                        pic.zmodificationdate = l.ToString();
                                    }
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(strValue))
                                    {
                                        pic.zmodificationdate = strValue;
                                    }
                                }
                                break;
                            case "ZORIGINALFILESIZE":
                                strValue = Convert.ToString(dr["ZORIGINALFILESIZE"]);
                                long fileSize = 0;
                                if (long.TryParse(strValue, out fileSize))
                                {
                                    pic.FileSize = fileSize;
                                }
                                break;
                            case "ZLOCATIONDATA":
                                byte[] locationData = dr["ZLOCATIONDATA"] as byte[];
                                if (locationData != null && locationData.Length > 0)
                                {
                                    // Reads two doubles in machine byte order from offsets 0 and
                                    // 8, so a non-empty blob shorter than 16 bytes makes
                                    // BitConverter throw.
                                    pic.GPS_Latitude = BitConverter.ToDouble(locationData, 0);
                                    pic.GPS_Longitude = BitConverter.ToDouble(locationData, 8);
                                }
                                break;
                            default:
                                // Inside a switch, continue moves to the next column, just as
                                // break would.
                                continue;
                        }
                    }
                    switch (type)
                    {
                        case PHOTO_TYPE.WALLPAPER:
                            break;
                        default:
                            // For every type except wallpaper, the device path is rebuilt from
                            // directory and filename, replacing any value read from ZIMAGEURLDATA.
                            pic.PiciPath = iOSPhotoCommonData.I.PictureRootDirectory + pic.directory + "/" + pic.filename;
                            if (!string.IsNullOrEmpty(pic.zmodificationdate))
                            {
                                // With a modification date the cache name embeds key and date, so
                                // directory "DCIM/100APPLE", key 42, date "3061152100" and
                                // "IMG_0001.JPG" give
                                // LocalCacheRoot\DCIM\100APPLE\42_3061152100_IMG_0001.JPG, and a
                                // changed photo gets a new cache file.
                                pic.PicLocPath = Path.Combine(iOSPhotoCommonData.I.LocalCacheRoot, pic.directory.Replace("/", "\\") + "\\" + pic.primaryKey + "_" + pic.zmodificationdate + "_" + pic.filename);
                            }
                            else
                            {
                                pic.PicLocPath = Path.Combine(iOSPhotoCommonData.I.LocalCacheRoot, pic.directory.Replace("/", "\\") + "\\" + pic.filename);
                            }
                            break;
                    }
                    // The thumbnail cache path is derived from the same local directory; the
                    // device thumbnail path is then cleared.
                    pic.ThumbLocPath = pic.GenerateLocalPath(Path.Combine(iOSPhotoCommonData.I.LocalCacheRoot, pic.directory.Replace("/", "\\")));
                    pic.ThumbiPath = string.Empty;
                    // The metadata path always ends in ".JPG" after the title, regardless of
                    // whether the asset is a video.
                    pic.MetadataPath = iOSPhotoCommonData.I.PictureMetadataPath + pic.directory + "/" + pic.title + ".JPG";
                    //计算和获得创建时间
                    pic.lastWriteDate_OnDB = Common.GetPcTime(pic.captureTime);
                    // Only camera and library rows are appended to the shared lists; every row,
                    // wallpaper included, is still returned.
                    switch (type)
                    {
                        case PHOTO_TYPE.WALLPAPER:
                            break;
                        case PHOTO_TYPE.CAMARA:
                            iOSPhotoCommonData.I.PicturesList.Add(pic);
                            break;
                        case PHOTO_TYPE.LIBRARY:
                            iOSPhotoCommonData.I.LibraryList.Add(pic);
                            break;
                        default:
                            break;
                    }

                    files.Add(pic);
                }
            }
            return files;
        }
        /// <summary>
        /// 加载IOS 图片
        /// </summary>
        private List<iPictures> LoadIosPictures(PHOTO_TYPE type)
        {
            // Every asset is joined to its row in ZADDITIONALASSETATTRIBUTES and ordered by sort
            // token.
            List<iPictures> files = new List<iPictures>();
            //执行sql语句
            string sql =
                       @"SELECT 
                          ZGENERICASSET.[Z_PK] , 
                          ZGENERICASSET.[Z_ENT] , 
                          ZGENERICASSET.[ZKIND] , 
                          ZGENERICASSET.[ZORIENTATION] , 
                          ZGENERICASSET.[ZSAVEDASSETTYPE] , 
                          ZGENERICASSET.[ZHEIGHT] , 
                          ZGENERICASSET.[ZWIDTH] , 
                          ZGENERICASSET.[ZTHUMBNAILINDEX] , 
                          ZGENERICASSET.[ZSORTTOKEN] , 
                          ZGENERICASSET.[ZUUID] , 
                          ZGENERICASSET.[ZDIRECTORY] , 
                          ZGENERICASSET.[ZFILENAME] , 
                          ZGENERICASSET.[ZTITLE] , 
                          ZGENERICASSET.[ZIMAGEURLDATA] , 
                          ZGENERICASSET.[ZTHUMBNAILURLDATA] , 
                          ZGENERICASSET.[ZMODIFICATIONDATE] , 
                          ZGENERICASSET.[ZDATECREATED] , 
                          ZGENERICASSET.[ZLOCATIONDATA],
                          ZADDITIONALASSETATTRIBUTES.[ZORIGINALFILESIZE] , 
                          ZADDITIONALASSETATTRIBUTES.[ZDURATION]                            
                        FROM 
                          [ZGENERICASSET] LEFT JOIN 
                          [ZADDITIONALASSETATTRIBUTES] 
                        WHERE 
                          ZGENERICASSET.[Z_PK] = ZADDITIONALASSETATTRIBUTES.[ZASSET] ";
            //如果type不为ALL 则type做为条件加入sql
            if (type != PHOTO_TYPE.ALL)
            {
                // For CAMARA the filter also accepts saved type 1, and Format fills both
                // placeholders right here.
                if (type == PHOTO_TYPE.CAMARA)
                {
                    sql += @" AND (ZGENERICASSET.[ZSAVEDASSETTYPE] = {0} or ZGENERICASSET.[ZSAVEDASSETTYPE] = {1}) ";
                    sql = string.Format(sql, (int)type, 1);
                }
                else
                {
                    sql += @" AND ZGENERICASSET.[ZSAVEDASSETTYPE] = {0} ";
                }
            }
            // For CAMARA this second Format finds no placeholders left and returns the text
            // unchanged; for other filtered types it fills {0}, and for ALL there is nothing to
            // fill.
            sql = string.Format(sql, (int)type);

            //照片排序
            string order = string.Format(" order by zsorttoken ");
            sql = sql + order + "  ;";

            //获取数据集
            DataTable dt = null;
            using (ILibDataAccess dao = this.GetPhotoDataAccess())
            {
                dt = dao.ExecuteDataTable(sql);
            }
            if (dt != null && dt.Rows.Count > 0)
            {
                iPictures pic = null;
                foreach (DataRow dr in dt.Rows)
                {
                    pic = new iPictures();
                    pic.directory = string.Empty;
                    pic.filename = string.Empty;
                    pic.PiciPath = string.Empty;
                    pic.PicLocPath = string.Empty;
                    pic.ThumbiPath = string.Empty;
                    pic.ThumbLocPath = string.Empty;
                    int intValue = 0;
                    double doubleValue = 0;
                    string strValue = string.Empty;
                    bool boolValue = false;
                    foreach (DataColumn dc in dt.Columns)
                    {
                        //解析
                        switch (dc.ColumnName)
                        {
                            case "Z_PK":
                                int.TryParse(dr["Z_PK"].ToString(), out intValue);
                                pic.primaryKey = intValue;
                                break;
                            case "Z_ENT":
                                int.TryParse(dr["Z_ENT"].ToString(), out intValue);
                                break;
                            case "Z_KIND":
                                bool.TryParse(dr["Z_KIND"].ToString(), out boolValue);
                                break;
                            case "ZORIENTATION":
                                int.TryParse(dr["ZORIENTATION"].ToString(), out intValue);
                                pic.orientation = intValue;
                                break;
                            case "ZSAVEDASSETTYPE":
                                int.TryParse(dr["ZSAVEDASSETTYPE"].ToString(), out intValue);
                                type = (PHOTO_TYPE)intValue;
                                pic.type = intValue;
                                break;
                            case "ZHEIGHT":
                                int.TryParse(dr["ZHEIGHT"].ToString(), out intValue);
                                pic.height = intValue;
                                break;
                            case "ZWIDTH":
                                int.TryParse(dr["ZWIDTH"].ToString(), out intValue);
                                pic.width = intValue;
                                break;
                            case "ZTHUMBNAILINDEX":
                                int.TryParse(dr["ZTHUMBNAILINDEX"].ToString(), out intValue);
                                if (intValue != -1)
                                {
                                    pic.thumbnailIndex = intValue;
                                }
                                break;
                            case "ZSORTTOKEN":
                                double.TryParse(dr["ZSORTTOKEN"].ToString(), out doubleValue);
                                pic.captureTime = (long)doubleValue;
                                break;
                            case "ZDIRECTORY":
                                strValue = dr["ZDIRECTORY"].ToString();
                                if (!string.IsNullOrEmpty(strValue))
                                {
                                    pic.directory = strValue;
                                }
                                break;
                            case "ZFILENAME":
                                strValue = dr["ZFILENAME"].ToString();
                                if (!string.IsNullOrEmpty(strValue))
                                {
                                    pic.filename = strValue;
                                }
                                break;
                            case "ZTITLE":
                                strValue = dr["ZTITLE"].ToString();
                                if (!string.IsNullOrEmpty(strValue))
                                {
                                    pic.title = strValue;
                                }
                                break;
                            case "ZUUID":
                                // This query always reads ZUUID as a 16-byte blob, and pic.uuid is
                                // filled here, unlike the iOS 7 loader.
                                pic.UUID = new Guid(dr["ZUUID"] as byte[]);
                                pic.uuid = pic.UUID.ToString();
                                break;

                            case "ZIMAGEURLDATA":
                                if (dr["ZIMAGEURLDATA"].GetType() != typeof(DBNull))
                                {
                                    strValue = ASCIIEncoding.ASCII.GetString(dr["ZIMAGEURLDATA"] as byte[]);
                                    if (!string.IsNullOrEmpty(strValue))
                                    {
                                        pic.PiciPath = strValue;
                                    }
                                }
                                break;
                            case "ZTHUMBNAILURLDATA":
                                if (dr["ZTHUMBNAILURLDATA"].GetType() != typeof(DBNull))
                                {
                                    strValue = ASCIIEncoding.ASCII.GetString(dr["ZTHUMBNAILURLDATA"] as byte[]);
                                    if (!string.IsNullOrEmpty(strValue))
                                    {
                                        pic.ThumbiPath = strValue;
                                    }
                                }
                                break;
                            case "ZMODIFICATIONDATE":
                                strValue = dr["ZMODIFICATIONDATE"].ToString();
                                // Depends on ZSAVEDASSETTYPE having been read earlier in the row,
                                // which the column order ensures; "100" becomes "3061152100", and
                                // a non-integer value becomes "0".
                                if (type == PHOTO_TYPE.LIBRARY)
                                {
                                    long l = 0;
                                    //LibraryPhoto 里面的数据为苹果手机原时间 zmodificationdate是有单位的，秒
                                    if (long.TryParse(strValue, out l))
                                    {
                                        l += 3061152000L;
                                    }
                                    if (!string.IsNullOrEmpty(strValue))
                                    {
                                        pic.zmodificationdate = l.ToString();
                                    }
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(strValue))
                                    {
                                        pic.zmodificationdate = strValue;
                                    }
                                }
                                break;
                            case "ZORIGINALFILESIZE":
                                strValue = Convert.ToString(dr["ZORIGINALFILESIZE"]);
                                long fileSize = 0;
                                if (long.TryParse(strValue, out fileSize))
                                {
                                    pic.FileSize = fileSize;
                                }
                                break;
                            case "ZLOCATIONDATA":
                                byte[] locationData = dr["ZLOCATIONDATA"] as byte[];
                                if (locationData != null && locationData.Length > 0)
                                {
                                    // Needs at least 16 bytes: latitude at offset 0, longitude at
                                    // offset 8, in machine byte order.
                                    pic.GPS_Latitude = BitConverter.ToDouble(locationData, 0);
                                    pic.GPS_Longitude = BitConverter.ToDouble(locationData, 8);
                                }
                                break;
                            default:
                                continue;
                        }
                    }
                    switch (type)
                    {
                        case PHOTO_TYPE.WALLPAPER:
                            break;
                        default:
                            // Except for wallpapers, the device path is rebuilt from directory and
                            // filename, replacing the ZIMAGEURLDATA value.
                            pic.PiciPath = iOSPhotoCommonData.I.PictureRootDirectory + pic.directory + "/" + pic.filename;
                            if (!string.IsNullOrEmpty(pic.zmodificationdate))
                            {
                                // Embeds key and modification date in the cache file name so that
                                // an edited photo maps to a new local file.
                                pic.PicLocPath = Path.Combine(iOSPhotoCommonData.I.LocalCacheRoot, pic.directory.Replace("/", "\\") + "\\" + pic.primaryKey + "_" + pic.zmodificationdate + "_" + pic.filename);
                            }
                            else
                            {
                                pic.PicLocPath = Path.Combine(iOSPhotoCommonData.I.LocalCacheRoot, pic.directory.Replace("/", "\\") + "\\" + pic.filename);
                            }
                            break;
                    }
                    pic.ThumbLocPath = pic.GenerateLocalPath(Path.Combine(iOSPhotoCommonData.I.LocalCacheRoot, pic.directory.Replace("/", "\\")));
                    pic.ThumbiPath = string.Empty;
                    // Uses the title from ZTITLE; when that column is empty, title keeps whatever
                    // the new iPictures holds.
                    pic.MetadataPath = iOSPhotoCommonData.I.PictureMetadataPath + pic.directory + "/" + pic.title + ".JPG";
                    //计算和获得创建时间
                    pic.lastWriteDate_OnDB = Common.GetPcTime(pic.captureTime);
                    // Rows of saved type 1 returned by the CAMARA query match none of these cases,
                    // so they are returned but not added to either shared list.
                    switch (type)
                    {
                        case PHOTO_TYPE.WALLPAPER:
                            break;
                        case PHOTO_TYPE.CAMARA:
                            iOSPhotoCommonData.I.PicturesList.Add(pic);
                            break;
                        case PHOTO_TYPE.LIBRARY:
                            iOSPhotoCommonData.I.LibraryList.Add(pic);
                            break;
                        default:
                            break;
                    }

                    files.Add(pic);
                }
            }

            return files;
        }


        /// <summary>
        /// 读取带图片的滚动相册
        /// </summary>
        /// <param name="buckets">返回的bucket列表</param>
        /// <param name="masterBucket"></param>
        /// <returns></returns>
        public void LoadMasterBucketAndPictures(LibDictionaryObservableCollection<string, IBucket> buckets, iOSBucket masterBucket)
        {
            // Any exception ends loading silently, and whatever was added before it stays.
            try
            {
                //此代码将已加载的照片放入master相簿
                masterBucket.Photos.AddRangeGeneric<iPictures>(iOSPhotoCommonData.I.LibraryList,
                           picture =>
                           {
                               if (picture != null)
                               {
                                   iOSPhoto photo = new iOSPhoto() { Bucket = masterBucket };
                                   iPictureToPhotoItem(picture, photo);
                                   return photo;
                               }
                               return null;
                           });

                #region 新的方案获取专辑路径以及专辑内的图片
                buckets.AddRangeGeneric<PhotoFolder>(iOSPhotoCommonData.I.FolderList, (folder =>
                                {
                                    // Only folders that are neither master nor album become
                                    // buckets here; albums are handled by
                                    // LoadAlbumBucketAndPictures.
                                    if (!folder.IsMaster && !folder.IsAlbum)
                                    {
                                        iOSBucket bucket = new iOSBucket();
                                        PhotoFolder2Bucket(folder, bucket);
                                        return bucket;
                                    }
                                    return null;
                                }));

                foreach (Bucket tempBucket in buckets)
                {
                    // Every Normal bucket in the collection is filled and registered, including
                    // ones that existed before this call.
                    if (tempBucket.Type == BucketType.Normal)
                    {
                        tempBucket.Photos.AddRangeGeneric<iPictures>(this.GetAlbumPictures(tempBucket.Tag as PhotoFolder),
                            picture =>
                            {
                                if (picture != null)
                                {
                                    iOSPhoto photo = new iOSPhoto() { Bucket = tempBucket };
                                    iPictureToPhotoItem(picture, photo);
                                    return photo;
                                }
                                return null;
                            });

                        // Registers the filled bucket in the shared Buckets list.
                        iOSPhotoCommonData.I.Buckets.Add(tempBucket as iOSBucket);
                    }
                }
                #endregion
            }
            catch (System.Exception)
            {

            }
        }
        /// <summary>
        /// Key becomes the PlaylistId text so that ExistInOtherBucket can parse it back into an
        /// album id, and Tag keeps the folder so its items can be matched later. The type is set to
        /// Normal, and callers may override it.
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

        #endregion


    }
}
