using System;
using System.Drawing;

namespace iPhoneMedia
{
    /// <summary>
    /// The kinds of photo buckets (albums).
    /// </summary>
    public enum BucketType
    {
        All,
        Album,
        Camera,
        LocalLibrary,
        Normal,
        Screenshot,
        Video,
        RollAlbum
    }

    /// <summary>
    /// What a sync writes back to the phone.
    /// </summary>
    public enum SyncType
    {
        Camera,
        PhotoDB,
        Both
    }

    /// <summary>
    /// The saved-asset kinds of the phone's photo database (ZSAVEDASSETTYPE): camera roll 3, synced
    /// library 256. ALL asks for every kind; the value of WALLPAPER is not known from the code.
    /// </summary>
    public enum PHOTO_TYPE
    {
        ALL = 0,
        WALLPAPER = 1,
        CAMARA = 3,
        LIBRARY = 0x100
    }

    /// <summary>
    /// A photo's thumbnail: its file on the phone, its local file and the picture.
    /// </summary>
    public class ToolThumbnail
    {
        public string LocalPath { get; set; }

        public string RemotePath { get; set; }

        public Image ThumbImage { get; set; }
    }

    /// <summary>
    /// A bucket (album) of photos.
    /// </summary>
    public class Bucket : ModelBase, IBucket
    {
        private string mName;

        private BucketType mType;

        public Bucket()
        {
            Photos = new LibObservableCollection<IPhoto>();
            SubBucket = new LibObservableCollection<IBucket>();
        }

        public string Key { get; set; }

        public string Name
        {
            get { return mName; }
            set { SetField(ref mName, value, "Name"); }
        }

        public BucketType Type
        {
            get { return mType; }
            set { SetField(ref mType, value, "Type"); }
        }

        public LibObservableCollection<IPhoto> Photos { get; private set; }

        public LibObservableCollection<IBucket> SubBucket { get; private set; }

        public string RemoteSourceFolderPath { get; set; }

        /// <summary>
        /// What the bucket stands for on the phone (a PhotoFolder for albums).
        /// </summary>
        public object Tag { get; set; }
    }

    /// <summary>
    /// A bucket of the iPhone's photo database.
    /// </summary>
    public class iOSBucket : Bucket
    {
        public string uuid { get; set; }
    }

    /// <summary>
    /// A photo of the iPhone; Tag holds its database row (iPictures).
    /// </summary>
    public class iOSPhoto : ModelBase, IPhoto
    {
        public string uuid;
        public string title;
        public int type;
        public int width;
        public int height;
        public long captureTime;
        public string zmodificationdate;
        public double GPS_Latitude;
        public double GPS_Longitude;

        private string mName;

        private string mLocalPath;

        private int mOrientation;

        private int mOrientationNew;

        public iOSPhoto()
        {
            Thumbnail = new ToolThumbnail();
        }

        public IBucket Bucket { get; set; }

        public object Tag { get; set; }

        public string ID { get; set; }

        public string Key { get; set; }

        public string Name
        {
            get { return mName; }
            set { SetField(ref mName, value, "Name"); }
        }

        public string FileName
        {
            get { return RemotePath == null ? null : RemotePath.Substring(RemotePath.LastIndexOf('/') + 1); }
        }

        public string RemotePath { get; set; }

        public string LocalPath
        {
            get { return mLocalPath; }
            set { SetField(ref mLocalPath, value, "LocalPath"); }
        }

        public ToolThumbnail Thumbnail { get; private set; }

        public int Orientation
        {
            get { return mOrientation; }
            set { SetField(ref mOrientation, value, "Orientation"); }
        }

        public int OrientationNew
        {
            get { return mOrientationNew; }
            set { SetField(ref mOrientationNew, value, "OrientationNew"); }
        }

        public Size Size { get; set; }

        public DateTime LastWriteTime_OnDB { get; set; }

        public long FileSize { get; set; }

        public DeviceFileInfo DeviceFileInfo { get; set; }

        public DeviceFileInfo File
        {
            get { return DeviceFileInfo; }
        }

        public string DetailInfo { get; private set; }

        /// <summary>
        /// Describes the photo: name, size in pixels and bytes, date.
        /// </summary>
        public void UpdateDetailInfo()
        {
            DetailInfo = string.Format("{0} {1}x{2} {3} {4}", Name, Size.Width, Size.Height, FileSize, LastWriteTime_OnDB);
        }
    }
}
