// Stand-in for Apple's device library (iTunesMobileDevice.dll) and an iPhone: an AFC (Apple File
// Conduit) connection over the afc or afc2 service, on the phone's media folder, fs/ of the iPhone's
// folder (IphoneFolder.cs). Paths are the phone's ('/'-separated, from the media folder's root).
using System;
using System.Collections.Generic;
using System.IO;

namespace iPhoneDevice
{
    /// <summary>
    /// An open AFC connection (AFCConnectionRef).
    /// </summary>
    public class AfcConnection
    {
        private readonly AMService mService;

        /// <summary>
        /// AFCConnectionOpen over a started afc or afc2 service.
        /// </summary>
        public AfcConnection(AMService service)
        {
            if (service == null || (service.Name != AMDevice.AFC_SERVICE && service.Name != AMDevice.AFC2_SERVICE))
            {
                throw new ArgumentException("not an AFC service");
            }
            mService = service;
        }

        /// <summary>
        /// AFCDirectoryCreate, with the folders above it.
        /// </summary>
        public int AFCDirectoryCreate(string path)
        {
            string local;
            int error = Resolve(path, out local);
            if (error == AMDError.kAMDSuccess)
            {
                Directory.CreateDirectory(local);
            }
            return error;
        }

        /// <summary>
        /// AFCDirectoryRead: the names in a folder.
        /// </summary>
        public int AFCDirectoryRead(string path, out List<string> names)
        {
            names = new List<string>();
            string local;
            int error = Resolve(path, out local);
            if (error != AMDError.kAMDSuccess)
            {
                return error;
            }
            if (!Directory.Exists(local))
            {
                return AMDError.kAMDNotFoundError;
            }
            foreach (string entry in Directory.GetFileSystemEntries(local))
            {
                names.Add(Path.GetFileName(entry));
            }
            return AMDError.kAMDSuccess;
        }

        /// <summary>
        /// AFCFileRefOpen for writing, AFCFileRefWrite and AFCFileRefClose: the file's whole content.
        /// </summary>
        public int AFCFileWrite(string path, byte[] data)
        {
            string local;
            int error = Resolve(path, out local);
            if (error != AMDError.kAMDSuccess)
            {
                return error;
            }
            if (!Directory.Exists(Path.GetDirectoryName(local)))
            {
                return AMDError.kAMDNotFoundError;
            }
            File.WriteAllBytes(local, data);
            return AMDError.kAMDSuccess;
        }

        /// <summary>
        /// AFCFileRefOpen for reading, AFCFileRefRead and AFCFileRefClose: the file's whole content.
        /// </summary>
        public int AFCFileRead(string path, out byte[] data)
        {
            data = null;
            string local;
            int error = Resolve(path, out local);
            if (error != AMDError.kAMDSuccess)
            {
                return error;
            }
            if (!File.Exists(local))
            {
                return AMDError.kAMDNotFoundError;
            }
            data = File.ReadAllBytes(local);
            return AMDError.kAMDSuccess;
        }

        /// <summary>
        /// AFCRemovePath: a file or an empty folder.
        /// </summary>
        public int AFCRemovePath(string path)
        {
            string local;
            int error = Resolve(path, out local);
            if (error != AMDError.kAMDSuccess)
            {
                return error;
            }
            if (File.Exists(local))
            {
                File.Delete(local);
            }
            else if (Directory.Exists(local))
            {
                if (Directory.GetFileSystemEntries(local).Length > 0)
                {
                    return AMDError.kAMDPermissionError;
                }
                Directory.Delete(local);
            }
            else
            {
                return AMDError.kAMDNotFoundError;
            }
            return AMDError.kAMDSuccess;
        }

        private int Resolve(string path, out string local)
        {
            local = null;
            int error = mService.Device.Check();
            if (error != AMDError.kAMDSuccess)
            {
                return error;
            }
            local = mService.Device.Folder.FsPath(path);
            return local == null ? AMDError.kAMDPermissionError : AMDError.kAMDSuccess;
        }
    }
}
