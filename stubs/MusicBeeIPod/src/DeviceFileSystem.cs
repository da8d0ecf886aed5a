// Stand-in for the MusicBee iPod plugin library (MusicBeeIPod.dll): its device file system, with
// only the members the program calls. A sync session only marks itself open; files are copied,
// created and deleted through the device's own file access, handed in by the program.
using System;

namespace MusicBeeIPod.IPodDevice.FileSystems
{
    /// <summary>
    /// The file system of an attached device during a sync.
    /// </summary>
    public class DeviceFileSystem
    {
        private readonly Func<string, bool> mDeleteFile;

        private readonly Func<string, string, bool> mCopyToDevice;

        private readonly Func<string, string, bool> mCopyFromDevice;

        private readonly Func<string, bool> mCreateDirectory;

        public DeviceFileSystem(Func<string, bool> deleteFile)
            : this(deleteFile, null, null, null)
        {
        }

        /// <summary>
        /// copyToDevice (local file, device path), copyFromDevice (device path, local file) and
        /// createDirectory (device path) answer whether they worked.
        /// </summary>
        public DeviceFileSystem(Func<string, bool> deleteFile, Func<string, string, bool> copyToDevice,
            Func<string, string, bool> copyFromDevice, Func<string, bool> createDirectory)
        {
            mDeleteFile = deleteFile;
            mCopyToDevice = copyToDevice;
            mCopyFromDevice = copyFromDevice;
            mCreateDirectory = createDirectory;
        }

        /// <summary>
        /// Whether a sync session is open.
        /// </summary>
        public bool IsSyncing { get; private set; }

        public void StartSync()
        {
            IsSyncing = true;
        }

        public void EndSync()
        {
            IsSyncing = false;
        }

        public bool DeleteFile(string path)
        {
            return mDeleteFile(path);
        }

        public bool CopyToDevice(string localFile, string path)
        {
            return mCopyToDevice(localFile, path);
        }

        public bool CopyFromDevice(string path, string localFile)
        {
            return mCopyFromDevice(path, localFile);
        }

        public bool CreateDirectory(string path)
        {
            return mCreateDirectory(path);
        }
    }
}
