using System;

namespace iPhoneMedia
{
    /// <summary>
    /// The info of a path of the phone, from the key/value pairs of AFCFileInfoOpen (st_size,
    /// st_ifmt, st_mtime, st_birthtime, LinkTarget).
    /// </summary>
    public class iPhoneFileInfo
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private string mType;

        public iPhoneFileInfo(string path)
        {
            Path = path;
            Name = path == null ? null : path.TrimEnd('/').Substring(path.TrimEnd('/').LastIndexOf('/') + 1);
        }

        public string Path { get; private set; }

        public string Name { get; private set; }

        public bool Exist { get; set; }

        public long Size { get; private set; }

        public DateTime ModifyTime { get; private set; }

        public DateTime CreateTime { get; private set; }

        public string LinkTarget { get; private set; }

        public bool IsLinkToDir { get; set; }

        public bool IsDirectory
        {
            get { return mType == "S_IFDIR"; }
        }

        public bool IsLink
        {
            get { return mType == "S_IFLNK"; }
        }

        /// <summary>
        /// The link's target as a path from the root: a relative target is taken from the link's folder.
        /// </summary>
        public string LinkTargetAbsolutePath
        {
            get
            {
                if (LinkTarget == null || LinkTarget.StartsWith("/"))
                {
                    return LinkTarget;
                }
                string parent = Path.Substring(0, Path.TrimEnd('/').LastIndexOf('/') + 1);
                return parent + LinkTarget;
            }
        }

        /// <summary>
        /// Takes one key/value pair of the device's answer.
        /// </summary>
        public void AddInfo(string key, string value)
        {
            switch (key)
            {
                case "st_size":
                    Size = long.Parse(value);
                    break;
                case "st_ifmt":
                    mType = value;
                    break;
                case "st_mtime":
                    ModifyTime = FromNanoseconds(value);
                    break;
                case "st_birthtime":
                    CreateTime = FromNanoseconds(value);
                    break;
                case "LinkTarget":
                    LinkTarget = value;
                    break;
            }
        }

        private static DateTime FromNanoseconds(string value)
        {
            return UnixEpoch.AddTicks(long.Parse(value) / 100).ToLocalTime();
        }
    }
}
