using System;

namespace iPhoneMedia
{
    /// <summary>
    /// A file or folder of the device, as the file tool describes it.
    /// </summary>
    public class DeviceFileInfo
    {
        public string Path { get; set; }

        public string Name { get; set; }

        public string FileName { get; set; }

        public string LinkTo { get; set; }

        public long Size { get; set; }

        public DateTime LastWriteTime { get; set; }

        public DateTime CreationTime { get; set; }

        public bool IsDir { get; set; }

        public bool IsLink { get; set; }
    }
}
