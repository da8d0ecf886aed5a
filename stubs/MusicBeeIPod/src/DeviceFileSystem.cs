// Stand-in for the MusicBee iPod plugin library (MusicBeeIPod.dll): its device file system, with
// only the members the program calls. A sync session only marks itself open; files are deleted
// through the device's own file access, handed in by the program.
using System;

namespace MusicBeeIPod.IPodDevice.FileSystems
{
    /// <summary>
    /// The file system of an attached device during a sync.
    /// </summary>
    public class DeviceFileSystem
    {
        private readonly Func<string, bool> mDeleteFile;

        public DeviceFileSystem(Func<string, bool> deleteFile)
        {
            mDeleteFile = deleteFile;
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
    }
}
