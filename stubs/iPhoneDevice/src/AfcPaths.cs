// Stand-in for Apple's device library (iTunesMobileDevice.dll): the AFC calls on a path's entry that
// AfcConnection.cs lacks, AFCFileInfoOpen (the entry's st_* values) and AFCRenamePath, over the same
// started afc or afc2 service and the phone's media folder, fs/ of the iPhone's folder.
using System;
using System.Collections.Generic;
using System.IO;

namespace iPhoneDevice
{
    /// <summary>
    /// AFC calls on one path of the phone's media folder.
    /// </summary>
    public static class AfcPaths
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// AFCFileInfoOpen: st_size, st_blocks, st_nlink, st_ifmt (S_IFREG or S_IFDIR), st_mtime and
        /// st_birthtime (nanoseconds since 1970) of a file or folder.
        /// </summary>
        public static int AFCFileInfoOpen(AMService service, string path, out Dictionary<string, string> info)
        {
            info = null;
            string local;
            int error = Resolve(service, path, out local);
            if (error != AMDError.kAMDSuccess)
            {
                return error;
            }
            FileSystemInfo entry;
            if (File.Exists(local))
            {
                entry = new FileInfo(local);
            }
            else if (Directory.Exists(local))
            {
                entry = new DirectoryInfo(local);
            }
            else
            {
                return AMDError.kAMDNotFoundError;
            }
            bool isDir = entry is DirectoryInfo;
            long size = isDir ? 68 : ((FileInfo)entry).Length;
            info = new Dictionary<string, string>();
            info["st_size"] = size.ToString();
            info["st_blocks"] = ((size + 511) / 512).ToString();
            info["st_nlink"] = isDir ? "2" : "1";
            info["st_ifmt"] = isDir ? "S_IFDIR" : "S_IFREG";
            info["st_mtime"] = Nanoseconds(entry.LastWriteTimeUtc);
            info["st_birthtime"] = Nanoseconds(entry.CreationTimeUtc);
            return AMDError.kAMDSuccess;
        }

        /// <summary>
        /// AFCRenamePath: moves a file or folder; the target must not exist.
        /// </summary>
        public static int AFCRenamePath(AMService service, string from, string to)
        {
            string localFrom;
            string localTo;
            int error = Resolve(service, from, out localFrom);
            if (error == AMDError.kAMDSuccess)
            {
                error = Resolve(service, to, out localTo);
                if (error != AMDError.kAMDSuccess)
                {
                    return error;
                }
                if (File.Exists(localTo) || Directory.Exists(localTo))
                {
                    return AMDError.kAMDPermissionError;
                }
                if (File.Exists(localFrom))
                {
                    File.Move(localFrom, localTo);
                }
                else if (Directory.Exists(localFrom))
                {
                    Directory.Move(localFrom, localTo);
                }
                else
                {
                    return AMDError.kAMDNotFoundError;
                }
            }
            return error;
        }

        private static string Nanoseconds(DateTime utc)
        {
            return ((utc - UnixEpoch).Ticks * 100).ToString();
        }

        private static int Resolve(AMService service, string path, out string local)
        {
            local = null;
            if (service == null || (service.Name != AMDevice.AFC_SERVICE && service.Name != AMDevice.AFC2_SERVICE))
            {
                return AMDError.kAMDInvalidArgumentError;
            }
            int error = service.Device.Check();
            if (error != AMDError.kAMDSuccess)
            {
                return error;
            }
            local = service.Device.Folder.FsPath(path);
            return local == null ? AMDError.kAMDPermissionError : AMDError.kAMDSuccess;
        }
    }
}
