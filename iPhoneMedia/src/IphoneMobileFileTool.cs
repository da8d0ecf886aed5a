/*
 * Keeps one open connection to a file service on a connected phone and runs file operations
 * through it: info queries, directory listing, rename, delete, directory creation, and copying
 * files between the PC and the phone. StartAFCFileSystem starts the service named by Sname through
 * Mobole.StartService, opens a connection on the returned socket and stores it in afcHandle and
 * isConnected. Every other call reads afcHandle, so the constructor's connect attempt must run
 * first, and IsAFCConnectionValid can rebuild it. Info queries open a key/value list for a path,
 * read pairs until an empty key, then close the list.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Collections;
using System.Windows.Forms;
#region

using Microsoft.VisualBasic.FileIO;
using System.IO;
#endregion

namespace iPhoneMedia
{
    public class IphoneMobileFileTool
    {
        /// <summary>
        /// 实现直接读取iphone里的文件
        /// </summary>
        const string AFCTestFileName = "nt.mobile.device_AFCTester";
        /// <summary>
        /// Used by Exists for StringToHeap and for the itunesTypeOld switch; the other methods go
        /// through mobole.Tool instead.
        /// </summary>
        private PhoneTool Tool;
        /// <summary>
        /// Device pointer passed only to iPhoneFile.Open/OpenWrite, never to the connection calls.
        /// </summary>
        private IntPtr IphonePrt;
        private Mobole mobole;
        public string Sname = "com.apple.afc";
        /// <summary>
        /// Filled by reference from StartService and wrapped in an IntPtr to open the connection;
        /// reset to 0 when that open fails.
        /// </summary>
        private Int32 afcSocket;
        /// <summary>
        /// Public field that the IsConnected property also exposes; StartAFCFileSystem opens a new
        /// connection only while this is false.
        /// </summary>
        public bool isConnected = false;
        public IntPtr afcHandle;
        
        /// <summary>
        /// Connects at once; a failed connect does not throw and only leaves isConnected false.
        /// </summary>
        public IphoneMobileFileTool(IntPtr _IphonePrt, PhoneTool tool,Mobole _moble)
        {
            Tool = tool;
            mobole = _moble;
            IphonePrt = _IphonePrt;
            StartAFCFileSystem();
        }

        public bool Rename(string srcPath, string dstPath)
        {
            // Returns false when disconnected and does not try to reconnect.
            if (this.isConnected)

            {
                // Both paths go over as UTF-8 bytes, and any status other than SUCCESS becomes
                // false.
                int Error = (int)PhoneApi.AFCRenamePath(afcHandle, PhoneApi.StringToUTF8Bytes(srcPath), PhoneApi.StringToUTF8Bytes(dstPath));
                return Error == (int)PhoneApi.AFCError.SUCCESS;
            }
            else
                return false;
        }

        /// <summary>
        /// Flattens a path's info pairs into "key=value;" text. For example, pairs st_size=10 and
        /// st_ifmt=S_IFREG give "st_size=10;st_ifmt=S_IFREG;". If the info list can't be opened it
        /// returns "", which GetSzie treats as unknown size.
        /// </summary>
        public string GetFiInfo(string path)
        {
           IntPtr ptrHeap = mobole.Tool.StringToHeap(path, System.Text.Encoding.UTF8);
             IntPtr getInfoArray = IntPtr.Zero;
            Int32 res = PhoneApi.AFCFileInfoOpen(afcHandle, ptrHeap, ref getInfoArray);
            if (res != 0)
            {
                return "";
            }
            String resStr = "";
            String key = "";
            String value = "";
            while (true)
            {
                IntPtr dont_care = IntPtr.Zero;
                IntPtr dont_care2 = IntPtr.Zero;

                PhoneApi.AFCKeyValueRead(getInfoArray, out dont_care, out dont_care2);
                key = Marshal.PtrToStringAnsi(dont_care);
                value = Marshal.PtrToStringAnsi(dont_care2);
                // A null or empty key marks the end of the list and is the only exit from the
                // loop.
                if (key == null || key.Length == 0)
                    break;
                resStr += key + "=" + value + ";";

            }
            
            // Closed only after the loop; the early return above never opened a list.
            PhoneApi.AFCKeyValueClose(getInfoArray);

            return resStr;
 
        }
        /// <summary>
        /// Three stages: reconnect if there is no connection, retry if the native check fails,
        /// otherwise probe by writing a small file.
        /// </summary>
        public bool IsAFCConnectionValid()
        {
            bool isSuccess = false;
            // One connect attempt only, and its result is the answer.
            if ((this.isConnected == false) || (this.afcHandle == System.IntPtr.Zero))
            {
                return this.StartAFCFileSystem();
            }
            bool isValid = PhoneApi.AFCConnectionIsValid(afcHandle);
            isSuccess = isValid;
            if (!isValid)
            {
                this.isConnected = false;
                // Up to three attempts with 200 ms sleeps after each failure, so about 600 ms of
                // waiting before returning false.
                for (int i = 0; i < 3; i++)
                {
                    if (this.StartAFCFileSystem())
                    {
                        return true;
                    }
                    System.Threading.Thread.Sleep(200);
                }
                return isSuccess;
            }
            try
            {
                // isSuccess is already true here because isValid passed. So this 10-byte write,
                // existence check and delete change the result only when they throw and the
                // reconnect in the catch also fails.
                byte[] dataBytes = new byte[10] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 };
                using (iPhoneFile file = iPhoneFile.OpenWrite(this.IphonePrt, this.afcHandle, AFCTestFileName))
                {
                    file.Write(dataBytes, 0, dataBytes.Length);
                }
                if (this.Exists(AFCTestFileName))
                {
                    this.DeleteFile(AFCTestFileName);
                    isSuccess = true;
                }
            }
            catch (System.SystemException)
            {
                // Any write error triggers one reconnect. isConnected is cleared first so that
                // StartAFCFileSystem actually reopens the connection.
                this.isConnected = false;
                if (this.StartAFCFileSystem())
                {
                    isSuccess = true;
                }
            }
            return isSuccess;
        }
        
       /// <summary>
       /// Builds an iPhoneFileInfo from the path's info pairs through AddInfo and sets Exist from
       /// whether the list opened. A missing path still returns an object, with Exist false and no
       /// pairs. For a link whose target differs from its own path, it asks IsDirectory about the
       /// target to set IsLinkToDir.
       /// </summary>
       public iPhoneFileInfo IPhoneGetFileInfo(string path)
        {
            iPhoneFileInfo fileInfo = new iPhoneFileInfo(path);
            IntPtr getInfoArray = IntPtr.Zero;
            string key = "";
            string value = "";
            if (string.IsNullOrEmpty(path))
            {
                // Null and "" both throw here, so FileSize and GetFileInfos inherit this
                // precondition.
                throw new ArgumentNullException(path);
            }
            IntPtr ptrHeap = mobole.Tool.StringToHeap(path, System.Text.Encoding.UTF8);
            Int32 res = PhoneApi.AFCFileInfoOpen(afcHandle, ptrHeap, ref getInfoArray);
            if (res == 0)
            {
                while (true)
                {
                    IntPtr dont_care = IntPtr.Zero;
                    IntPtr dont_care2 = IntPtr.Zero;

                    PhoneApi.AFCKeyValueRead(getInfoArray, out dont_care, out dont_care2);
                    key = Marshal.PtrToStringAnsi(dont_care);
                    value = Marshal.PtrToStringAnsi(dont_care2);
                    if (string.IsNullOrEmpty(key))
                    {
                        break;
                    }
                    fileInfo.AddInfo(key, value);
                }
                PhoneApi.AFCKeyValueClose(getInfoArray);
            }
            // Receives the file handle IsDirectory opens; it is disposed below so it doesn't stay
            // open.
            iPhoneFile e = null;
            fileInfo.Exist = res == 0;
            // The && chain short-circuits, so IsDirectory, and its file open, runs only for links
            // with a distinct target.
            if (((fileInfo.IsLink && (fileInfo.Path != fileInfo.LinkTargetAbsolutePath)) 
                && IsDirectory(fileInfo.LinkTargetAbsolutePath, ref e)))
            {
                fileInfo.IsLinkToDir = true;
            }
            if (e != null)
            {
                e.Dispose();
            }
            return fileInfo;
        }
        public char PathSeparator
        {
            get
            {
               // Fixed to '/', which is what GetFileInfo searches for with LastIndexOf.
               return '/';
            }
        }
        internal string ConvertiPath(string path)
        {
            // Double backslashes are replaced before single ones, so "a\\\\b" becomes "a/b" rather
            // than "a//b".
            return path.Replace("\\\\", "/").Replace("\\", "/").Replace("\\","");
        }
        /// <summary>
        /// Joins two phone paths with exactly one slash at the seam. For example, "/var/" and "/x"
        /// give "/var/x". Only one slash is trimmed from each side, so "/var//" and "x" give
        /// "/var//x".
        /// </summary>
        public string Combine(string path1, string path2)
        {
   
           path1 = ConvertiPath(path1);
            path2 = ConvertiPath(path2);

            if (path1.EndsWith("/"))
                path1 = path1.Substring(0, path1.Length - 1);
            if (path2.StartsWith("/"))
                path2 = path2.Substring(1, path2.Length - 1);

            return path1 +"/" + path2;
        }
        /// <summary>
        /// 手机文件大小
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public long FileSize(string path)
        {
            // Size comes from a full info query; an empty path throws, as in IPhoneGetFileInfo.
            return IPhoneGetFileInfo(path).Size;
        }
        /// <summary>
        /// 获取文件信息
        /// </summary>
        /// <param name="remotePath"></param>
        /// <returns></returns>
        public DeviceFileInfo GetFileInfo(string remotePath)
        {
            DeviceFileInfo fileInfo = null;

            try
            {

                string dir = String.Empty;
                string filename = String.Empty;

                if (string.IsNullOrEmpty(remotePath))
                {
                    return null;
                }

                // Exists and IPhoneGetFileInfo each query the device, so an existing path costs
                // two round trips.
                if (this.Exists(remotePath))
                {
                     iPhoneFileInfo f = this.IPhoneGetFileInfo(remotePath);
                    fileInfo = new DeviceFileInfo();
                    fileInfo.Path = remotePath;
                    fileInfo.Name = f.Name;
                    fileInfo.Size = f.Size;
                    fileInfo.LastWriteTime = f.ModifyTime;
                    fileInfo.CreationTime = f.CreateTime;
                    fileInfo.LinkTo = f.LinkTarget;
                    // Links that resolve to directories count as directories.
                    fileInfo.IsDir = f.IsDirectory || f.IsLinkToDir;
                    fileInfo.IsLink = f.IsLink;
                    return fileInfo;
                }
                else if (!this.Exists(remotePath))
                {
                    return fileInfo;
                }

                // The root "/" is kept as is; any other path loses trailing slashes before its
                // parent is found.
                if (remotePath != "/")
                    remotePath = remotePath.TrimEnd(new char[] { '/' });

                int separatorIndex = remotePath.LastIndexOf(this.PathSeparator);

                if (separatorIndex < 0)
                {
                    return null;
                }


                /// root 目录
                if (separatorIndex == 0)
                {
                    dir = "/";
                }
                else
                {
                    dir = remotePath.Substring(0, separatorIndex);
                }



                string[] filelist = null;

                filelist = this.GetFiles(dir, false);


                if (filelist != null)
                {
                    foreach (string fname in filelist)
                    {
                        filename = this.Combine(dir, fname);

                        // The comparison ignores case, so "/A.JPG" matches a listed "a.jpg".
                        if (String.Compare(filename, remotePath, true) == 0)
                        {
                            fileInfo = new DeviceFileInfo();
                            fileInfo.Path = filename;
                            fileInfo.Name = fname;
                            fileInfo.FileName = fileInfo.Name;
                            fileInfo.Size = this.FileSize(fileInfo.Path);
                            fileInfo.IsDir = false;
                            return fileInfo;
                        }
                    }
                }
                return null;
            }
            catch (System.Exception)
            {
                return fileInfo;
            }

        }
        /// <summary>
        /// Filter for GetFileInfos: Files excludes directories and links to directories, Dirs keeps
        /// only those, All keeps everything.
        /// </summary>
        public enum GetFileType
        {
            Files, Dirs, All
        }
        /// <summary>
        /// Returns bare entry names, not full paths. bIncludeDirs chooses All over Files.
        /// </summary>
        public string[] GetFiles(string path, bool bIncludeDirs)
        {
            ArrayList namelist = new ArrayList();
            List<iPhoneFileInfo> fileinfos =
                this.GetFileInfos(path, bIncludeDirs ? IphoneMobileFileTool.GetFileType.All : IphoneMobileFileTool.GetFileType.Files);
            if (fileinfos != null)
            {
                foreach (iPhoneFileInfo fi in fileinfos)
                    namelist.Add(fi.Name);
            }

            return namelist.ToArray(typeof(string)) as string[];
        }
        /// <summary>
        /// Lists a directory by reading entries until a null entry, skipping "." and "..". Each
        /// entry gets its own IPhoneGetFileInfo query, so a listing of n entries makes n extra
        /// round trips. OBJECT_NOT_FOUND throws; any other open error returns an empty list.
        /// </summary>
        private List<iPhoneFileInfo> GetFileInfos(string path, GetFileType type)
        {
            IntPtr dirhandle = IntPtr.Zero;
            IntPtr direnthandle = IntPtr.Zero;


            if (string.IsNullOrEmpty(path))
                throw new System.ArgumentNullException("path can't be null");

            int ret = PhoneApi.AFCDirectoryOpen(afcHandle, PhoneApi.StringToUTF8Bytes(path), out dirhandle);

            List<iPhoneFileInfo> l = new List<iPhoneFileInfo>();

            switch (ret)
            {
                case (int)PhoneApi.AFCError.SUCCESS:
                    PhoneApi.AFCDirectoryRead(afcHandle, dirhandle, out direnthandle);
                    while (direnthandle != IntPtr.Zero)
                    {
                        // FormC composes decomposed Unicode, so names compare equal to precomposed
                        // strings built on the PC.
                        string fname = PhoneApi.StringFromUTF8IntPtr(direnthandle).Normalize(System.Text.NormalizationForm.FormC);


                        if (fname != "." && fname != "..")
                        {
                            // Trailing slashes are trimmed first, so "/DCIM/" plus "a.jpg" gives
                            // "/DCIM/a.jpg" and the root "/" gives "/a.jpg".
                            string fullpath = path.TrimEnd("/".ToCharArray()) + "/" + fname;
                            iPhoneFileInfo fileinfo = IPhoneGetFileInfo(fullpath);
                            if (fileinfo != null)
                            {
                                switch (type)
                                {
                                    case GetFileType.Files:
                                        if (fileinfo.IsDirectory || fileinfo.IsLinkToDir)
                                            break;
                                        l.Add(fileinfo);
                                        break;
                                    case GetFileType.Dirs:
                                        if (fileinfo.IsDirectory || fileinfo.IsLinkToDir)
                                        {
                                            l.Add(fileinfo);
                                        }
                                        break;
                                    case GetFileType.All:
                                        l.Add(fileinfo);
                                        break;
                                }
                            }
                        }
                        PhoneApi.AFCDirectoryRead(afcHandle, dirhandle, out direnthandle);
                    }
                    // The directory handle is closed only on this success path, after the last
                    // read returns null.
                    PhoneApi.AFCDirectoryClose(afcHandle, dirhandle);
                      return l;
                case (int)PhoneApi.AFCError.OBJECT_NOT_FOUND:
                    throw new Exception("Path does not exist");
            }
            return l;
        }
        /// <summary>
        /// 获得指定文件的大小，如果无法获得则返回0
        /// </summary>
        /// <param name="path">需要获得大小的文件</param>
        /// <returns>指定文件的大小</returns>
        public long GetSzie(string path)
        {
            // Reads st_size out of GetFiInfo's text and returns 0 when the query fails or the key
            // is absent. A value that isn't a number makes long.Parse throw.
            string resValue = GetFiInfo(path);
            if (resValue != string.Empty)
            {
                // The trailing ';' yields an empty last element; splitting it gives [""], which
                // doesn't match, so no index error occurs.
                string[] values = resValue.Split(';');
                foreach (var v in values)
                {
                    string[] s = v.Split('=');
                    if (s[0] == "st_size")
                    {
                        return long.Parse(s[1]);
                    }
                }
            }
            return 0;
        }
        /// <summary>
        /// 开始AFC文件服务
        /// </summary>
        /// <returns>是否开始成功</returns>

        internal virtual bool StartAFCFileSystem()
        {
            if (!this.isConnected)
            {
                if (this.mobole.StartService(this.Sname, ref this.afcSocket))
                {
                    IntPtr tmpPtr = new System.IntPtr(this.afcSocket);
                    // Only a zero result counts as connected; afcHandle is written by the call
                    // either way.
                    int result = PhoneApi.AFCConnectionOpen(tmpPtr, 0, out this.afcHandle);
                    if (result == 0)
                    {
                        this.isConnected = true;
                    }
                    else
                    {
                        // On failure the socket from StartService is closed so the next attempt
                        // starts from a fresh one.
                        PhoneApi.closesocket(this.afcSocket);
                        this.afcSocket = 0;
                    }
                }
            }
            return this.IsConnected;
        }
        public bool IsConnected
        {
            get { return this.isConnected; }
            set { this.isConnected = value; }
        }
        /// <summary>
        /// test the path is exist or not
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public bool Exists(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            UInt32 cnt = 0;
            IntPtr dict;
            dict = IntPtr.Zero;
            IntPtr ptrHeap = Tool.StringToHeap(path, System.Text.Encoding.UTF8);
            if (!Tool.itunesTypeOld)
            {
                if (PhoneApi.AFCFileInfoOpen(afcHandle, ptrHeap, ref dict) != 0)
                    return false;
            }
            else
            {
                // The old API returns a dictionary plus a count, and the dictionary is released
                // with CFRelease below; the other path closes its key/value list instead.
                if (PhoneApi.AFCGetFileInfo(afcHandle, ptrHeap, out dict, out cnt) != 0)
                    return false;
            }

            if (dict != IntPtr.Zero)
            {
                if (Tool.itunesTypeOld)
                {
                    PhoneApi.CFRelease(dict);
                }
                else
                {
                    PhoneApi.AFCKeyValueClose(dict);
                }
            }
            return true;
        }
        /// <summary>
        /// 创建目录
        /// </summary>
        /// <param name="path">目录</param>
        /// <returns></returns>
        public bool CreateDirectory(string path)
        {
            // True only for status 0; the path is passed as a plain string here, unlike Rename's
            // UTF-8 bytes.
            if (PhoneApi.AFCDirectoryCreate(afcHandle, path) != 0)
                return false;
            else
                return true;
        }
        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <returns></returns>
        public bool DeleteFile(string path)
        {
            // A missing path counts as deleted.
            if (!Exists(path))
                return true;
            try
            {
                // The status code isn't checked, so this returns true whenever the call doesn't
                // throw; exceptions only go to the console.
                PhoneApi.AFCRemovePath(afcHandle, path);
            }
            catch (Exception ex)
            {
                Console.WriteLine("V2:DeleteFile File on " + path + " Error:" + ex.Message);
            }
            return true;
        }
        /// <summary>
        /// 将手机上的文件下载到本地
        /// </summary>
        /// <param name="newpath">手机文件的名称</param>
        /// <param name="repath">要保存到本机的名称</param>
        /// <param name="SendAction">显示下载进度的回掉函数</param>
        /// <returns></returns>
        public delegate void delegateSendAction(Int32 a, double k);
        public bool DowFile(string newpath, string repath, delegateSendAction SendAction)
        {
            // Forwards to DownFromPhone.
            return DownFromPhone(newpath, repath);
        }
        /// <summary>
        /// Copies a phone file to the PC. Returns false if the phone path is missing, is a
        /// directory, or an I/O error occurs.
        /// </summary>
        public bool DownFromPhone(string fileOnPhone, string fileOnPC)
        {

            try
            {

                // 2 << 20 = 2,097,152 bytes, so copies move in 2 MiB chunks.
                byte[] buffer = new byte[2 << 20];

                // Any existing local file is removed first, so a failed download leaves no stale
                // copy; delete errors are ignored.
                if (System.IO.File.Exists(fileOnPC))
                {
                    try
                    {
                        System.IO.File.Delete(fileOnPC);
                    }
                    catch
                    { }
                }
                if (!Exists(fileOnPhone))
                {
                    return false;
                }
                string parentPath = Microsoft.VisualBasic.Strings.Left(fileOnPhone,
                    Microsoft.VisualBasic.Strings.InStrRev(fileOnPhone, "/", -1,
                        Microsoft.VisualBasic.CompareMethod.Binary));

                // InStrRev gives the 1-based position of the last "/", and Mid starts one past it.
                // For example, "/a/b.jpg" gives position 3, then "b.jpg". Without a "/" the
                // position is 0 and Mid returns the whole string.
                string ipodfilename = Microsoft.VisualBasic.Strings.Mid(fileOnPhone,
                    Microsoft.VisualBasic.Strings.InStrRev(fileOnPhone, "/", -1,
                        Microsoft.VisualBasic.CompareMethod.Binary) + 1);


                // A PC path ending in a backslash is a folder, so the phone file name is appended
                // after ReplaceWinIllegalName cleans it.
                if (fileOnPC.EndsWith("\\"))
                {
                    fileOnPC = fileOnPC + Tool.ReplaceWinIllegalName(ipodfilename);
                }

                iPhoneFile ffile = null;

                // IsDirectory also opens the phone file into ffile, which serves as the read
                // source below.
                if (!IsDirectory(fileOnPhone, ref ffile))
                {
                    using (var fs = new System.IO.FileStream(fileOnPC, System.IO.FileMode.Create))
                    {
                       
                        // Reads until Read returns 0, writing exactly the bytes read each time.
                        int bytesRead = ffile.Read(buffer, 0, buffer.Length);
                        while (bytesRead > 0)
                        {
                            fs.Write(buffer, 0, bytesRead);
                            bytesRead = ffile.Read(buffer, 0, buffer.Length);
                        }
                        ffile.Dispose();
                    }
                    return true;
                }

                return false;
            }
            catch (System.SystemException)
            {
                return false;
            }
        }

        /// <summary>
        /// Tells whether a path is a directory from its st_ifmt value: S_IFDIR is a directory,
        /// S_IFLNK is one only if it opens as a directory, anything else is not. "/" returns true
        /// without a query. When the info list opens, the path is also opened ReadWrite into e,
        /// which the caller must dispose. When it doesn't, false is returned and e is left
        /// unchanged.
        /// </summary>
        public bool IsDirectory(string path, ref iPhoneFile e)
        {
            if (path == "/")
                return true;
           

            bool isDirectory = false;
            IntPtr getInfoArray;
            IntPtr ptrHeap = mobole.Tool.StringToHeap(path, System.Text.Encoding.UTF8);
            String resStr = "";
            String key = "";
            string value = "";
            getInfoArray = IntPtr.Zero;
            Int32 res_Info = PhoneApi.AFCFileInfoOpen(afcHandle, ptrHeap, ref getInfoArray);
            if (res_Info != 0)
            {
                return isDirectory;
            }
            while (true)
            {
                IntPtr dont_care = IntPtr.Zero;
                IntPtr dont_care2 = IntPtr.Zero;

                PhoneApi.AFCKeyValueRead(getInfoArray, out dont_care, out dont_care2);
                key = Marshal.PtrToStringAnsi(dont_care);
                value = Marshal.PtrToStringAnsi(dont_care2);
                if (key == null || key.Length == 0)
                    break;
                resStr += key + "=" + value + ";";
                if (key == "st_ifmt")
                {
                    switch (value)
                    {
                        case "S_IFDIR":
                            isDirectory = true;
                            break;

                        case "S_IFLNK":
                            {
                                IntPtr dirhandle;
                                // Opening the link path as a directory resolves the link on the
                                // device, so a successful open means the target is a directory.
                                if (PhoneApi.AFCDirectoryOpen(afcHandle, ptrHeap, out dirhandle) == 0)
                                {
                                    isDirectory = true;
                                    PhoneApi.AFCDirectoryClose(afcHandle, dirhandle);
                                }
                                else
                                    isDirectory = false;
                            }
                            break;

                        default:
                            isDirectory = false;
                            break;

                    }
                }
            }
            PhoneApi.AFCKeyValueClose(getInfoArray);
            // Runs for every path whose info could be read, directories included.
            e = iPhoneFile.Open(this.IphonePrt, afcHandle, path, FileAccess.ReadWrite);
            return isDirectory;
        }

        /// <summary>
        /// 将本地文件拷贝到手机上
        /// </summary>
        /// <param name="repath">本地文件的名称</param>
        /// <param name="newpath">手机保存的名称</param>
        /// <param name="SendAction">显示下载进度的回掉函数</param>
        /// <returns></returns>
        public bool SendFile(string repath, string newpath, delegateSendAction SendAction)
        {
            // Forwards to CopyToPhone with the same callback.
            return CopyToPhone(repath, newpath, SendAction);
        }
        /// <summary>
        /// Copies a PC file to the phone. Returns false when the local file is missing or any step
        /// throws.
        /// </summary>
        public virtual bool CopyToPhone(string fileOnPC, string fileOnPhone, delegateSendAction SendAction)
        {

            try
            {
                byte[] buffer = new byte[2 << 20];

                string parentPath = Microsoft.VisualBasic.Strings.Left(fileOnPC, Microsoft.VisualBasic.Strings.InStrRev(fileOnPC, "\\", -1, Microsoft.VisualBasic.CompareMethod.Binary));

                // Takes the text after the last backslash, e.g. "C:\\x\\a.txt" gives "a.txt",
                // which is appended when the phone path ends in "/", as in "/Docs/" →
                // "/Docs/a.txt".
                string ipodfilename = Microsoft.VisualBasic.Strings.Mid(fileOnPC, Microsoft.VisualBasic.Strings.InStrRev(fileOnPC, "\\", -1, Microsoft.VisualBasic.CompareMethod.Binary) + 1);


                if (fileOnPhone.EndsWith("/"))
                {
                    fileOnPhone = fileOnPhone + ipodfilename;
                }


                if (System.IO.File.Exists(fileOnPC))
                {

                    using (FileStream localfs = System.IO.File.OpenRead(fileOnPC))
                    {
                        iPhoneFile phonefs = null;
                        try
                        {
                            // OpenWrite is inside the try, so an open failure leaves phonefs null
                            // and skips the cleanup delete.
                            phonefs = iPhoneFile.OpenWrite(IphonePrt, this.afcHandle, fileOnPhone);

                            int bytesRead = localfs.Read(buffer, 0, buffer.Length);
                            while (bytesRead > 0)
                            {


                                phonefs.Write(buffer, 0, bytesRead);
                                bytesRead = localfs.Read(buffer, 0, buffer.Length);
                            }
                            phonefs.Dispose();
                            return true;
                        }
                        catch (Exception e)
                        {
                            if (phonefs != null)
                            {
                                phonefs.Dispose();
                                // The partial phone file is removed after its handle is released,
                                // so a failed copy leaves no truncated file.
                                DeleteFile(fileOnPhone);
                            }
                            return false;
                        }

                    }
                }


                else
                {
                    return false;
                }
            }
            catch (System.SystemException)
            {
                return false;
            }
        }

    }
}
