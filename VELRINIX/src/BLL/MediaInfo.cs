namespace VELRINIX.BLL
{
    /// <summary>
    /// 交给页面的iPhone媒体文件（音乐、视频、照片）信息
    /// </summary>
    public class MediaInfo
    {
        public string artist;
        public bool canRead;
        public bool canWrite;
        public int count;
        public long dbId;
        public int duration;
        public string fileName;
        public string filePath;
        public long fileSize;
        public bool isDir;
        public bool isHidden;
        public string mimetype;
        public long modifiedDate;
        public string suffix;
        public string thumbsPath;
    }
}
