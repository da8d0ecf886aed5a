/*
 * Helpers for web file uploads and for deleting or measuring stored files. UploadFile requires a
 * non-empty posted file and an extension from the allowed list. It then saves the file under a
 * GUID name beneath a Storage folder and returns a URL-style path, or a FileType member name when
 * a check fails. Physical paths are made by prefixing UTool.GetLetter. The image helpers map an
 * /images/ path to its 40, 60, 310 and 410 thumbnail copies by a fixed folder-and-prefix rule.
 * UpLoadFileInfo carries the allowed-type list and the posted file into UploadFile.
 */
using Nt.Tool;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Web;
using System.Drawing.Drawing2D;

namespace Nt.Tool
{
    public class UpFileLoad
    {
        #region 私有函数
        /// <summary>
        /// Example: ".JPG" becomes "jpg", and "jpg|png, gif" splits on runs of non-alphanumerics
        /// into jpg, png and gif, so it matches. An empty extension is rejected first, which also
        /// keeps the empty tokens from leading or trailing separators from matching.
        /// </summary>
        private static bool CheckExpand(string ExpandName, string ExpandType)
        {
            string ext = ExpandName.ToLower().Replace(".", "");
            if (ext.Length == 0) return false;
            foreach (string allowed in Regex.Split(ExpandType.ToLower(), "[^a-z0-9]+"))
            {
                if (allowed == ext) return true;
            }
            return false;
        }

        /// <summary>
        /// 检查是否符合上传条件的文件
        /// </summary>
        /// <param name="strFilePath"></param>
        /// <returns></returns>
        public static bool CheckPostedFile(string strFilePath)
        {
            // IndexOf tests containment rather than equality, so any extension that contains gif,
            // jpg, png or bmp passes.
            string filename = Path.GetExtension(strFilePath).ToLower();
            if (filename.IndexOf("gif") == -1 && filename.IndexOf("jpg") == -1 && filename.IndexOf("png") == -1 && filename.IndexOf("bmp") == -1)
                return false;
            return true;
        }
        private static bool CheckPostedFile(HttpPostedFile PostFile)
        {
            if (PostFile == null) return false;
            // Only an upload with at least one byte counts as a posted file.
            return (PostFile.ContentLength > 0);
        }
        #endregion

        public static string GenerateFilename(string extension)
        {
            Guid guid = Guid.NewGuid();
            // Format "N" gives 32 hex digits with no hyphens; the extension is appended exactly as
            // given, dot included.
            return guid.ToString("N") + extension;
        }

        /// <summary>
        /// 返回物理路径名
        /// </summary>
        /// <param name="FileName"></param>
        /// <returns></returns>
        public static string GetFileName(string FileName)
        {
            // Plain concatenation with no separator inserted between the prefix and FileName.
            return UTool.GetLetter + FileName;
        }
        
        /// <summary>
        /// 删除目录
        /// </summary>
        /// <param name="file"></param>
        public static void DeleteExeDR(string file)
        {
            DirectoryInfo oDir = new DirectoryInfo(file);
            if (oDir.Exists)
            {
                FileSystemInfo[] fsInfo = oDir.GetFileSystemInfos(); //获取对象下所以文件和子目录

                // Children are removed depth-first so that the directory is empty when Delete()
                // runs; the non-recursive Delete throws IOException on a non-empty directory.
                for (int i = 0; i < fsInfo.Length; i++)
                {
                    if (fsInfo[i] is DirectoryInfo)
                        DeleteExeDR(@file + "\\" + fsInfo[i].Name);
                    else
                        DeleteExeFile(@file + "\\" + fsInfo[i].Name);
                }
                //删除目录方法
                oDir.Delete();
            }
        }
        /// <summary>
        /// 删除单个文件
        /// </summary>
        /// <param name="file"></param>
        public static void DeleteExeFile(string file)
        {          
          
            FileInfo fi= new FileInfo(file);
            if (fi.Exists)
                fi.Delete();
        }
        /// <summary>
        /// 删除一个文件夹下的文件
        /// </summary>
        /// <param name="file"></param>
        public static void DeleteFile(string file)
        {
            FileInfo oFile = new FileInfo(GetFileName("Storage\\" + file));
            if (oFile.Exists) oFile.Delete();
        }
        /// <summary>
        /// 删除图片
        /// </summary>
        /// <param name="file"></param>
        public static void DeleteImages(string file)
        {
            string imgpath = UTool.GetLetter + "\\Storage\\" + file.Replace("/", "\\");
            string img40 = imgpath.Replace("\\images\\", "\\thumbs40\\40_");
            string img60 = imgpath.Replace("\\images\\", "\\thumbs60\\60_");
            string img310 = imgpath.Replace("\\images\\", "\\thumbs310\\310_");
            string img410 = imgpath.Replace("\\images\\", "\\thumbs410\\410_");

            if (File.Exists(imgpath)) File.Delete(imgpath);
            if (File.Exists(img40)) File.Delete(img40);
            if (File.Exists(img60)) File.Delete(img60);
            if (File.Exists(img310)) File.Delete(img310);
            if (File.Exists(img410)) File.Delete(img410);
        }

        /// <summary>
        /// 获取文件大小
        /// </summary>
        /// <param name="FileName"></param>
        /// <returns></returns>
        public static int GetFileSize(string FileName)
        {
            FileInfo oFile = new FileInfo(GetFileName("Storage\\" + FileName));
            if (oFile.Exists)
                return (int)oFile.Length;
            return 0;
        }

        /// <summary>
        /// 获取图片缩略图
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string GetImagesThumbs(string str, int width)
        {
            // Example: width 60 turns "/up/images/a.jpg" into "/up/thumbs60/60_a.jpg"; any other
            // width returns str unchanged.
            if (width == 40)
                return str.Replace("/images/", "/thumbs40/40_");
            else if (width == 60)
                return str.Replace("/images/", "/thumbs60/60_");
            else if (width == 310)
                return str.Replace("/images/", "/thumbs310/310_");
            else if (width == 410)
                return str.Replace("/images/", "/thumbs410/410_");
            return str;
        }

        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="Info"></param>
        /// <param name="PathFile"></param>
        /// <returns></returns>
        public static string UploadFile(UpLoadFileInfo Info, string PathFile)
        {
            // Failure results are enum member names, such as "isnull" here and "Expand" below, so
            // callers must tell them apart from a returned path.
            if (!CheckPostedFile(Info.PostFile))
                return FileType.isnull.ToString();

            if (CheckExpand(Path.GetExtension(Info.PostFile.FileName), Info.AllowFile))
            {
                string file = GenerateFilename(Path.GetExtension(Info.PostFile.FileName));
                string PhysicalFilename = "Storage\\\\" + PathFile + "\\" + file;
                string ActionFileName = "/" + PathFile + "/" + file;

                Info.PostFile.SaveAs(GetFileName(PhysicalFilename));
                return ActionFileName;
            }
            else
                return FileType.Expand.ToString();
        }

    }

    /// <summary>
    /// 上传文件信息
    /// </summary>
    public class UpLoadFileInfo
    {
        /// <summary>
        /// Factory that fills both properties in one call for use with UploadFile.
        /// </summary>
        public static UpLoadFileInfo CreateInfo(string allowFile,
            HttpPostedFile postFile)
        {
            UpLoadFileInfo i = new UpLoadFileInfo();
            i.AllowFile = allowFile;
            i.PostFile = postFile;
            return i;
        }

        private string allowFile;
        /// <summary>
        /// 允许上传文件的类型
        /// </summary>
        public string AllowFile
        {
            get { return allowFile; }
            set { allowFile = value; }
        }

        private HttpPostedFile postFile;
        /// <summary>
        /// 文件
        /// </summary>
        public HttpPostedFile PostFile
        {
            get { return postFile; }
            set { postFile = value; }
        }
    }
}
