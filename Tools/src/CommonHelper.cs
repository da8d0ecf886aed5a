using System;
using System.IO;
using System.IO.Compression;

namespace Tools
{
    /// <summary>
    /// 文件、目录的常用操作
    /// </summary>
    public static class CommonHelper
    {
        /// <summary>
        /// 程序所在磁盘的根目录，如 C:\
        /// </summary>
        public static string getCurrentDiskPath()
        {
            return Path.GetPathRoot(AppDomain.CurrentDomain.BaseDirectory);
        }

        /// <summary>
        /// 当前时间，只含数字，可作文件名，如 20240131235959123
        /// </summary>
        public static string getNowString()
        {
            return DateTime.Now.ToString("yyyyMMddHHmmssfff");
        }

        /// <summary>
        /// 带点的扩展名，如 ".exe"；没有时为空串
        /// </summary>
        public static string getPostfixWithDot(string fileName)
        {
            return Path.GetExtension(fileName) ?? string.Empty;
        }

        /// <summary>
        /// 把目录连同子目录复制到目标目录（覆盖同名文件）
        /// </summary>
        public static void copyDirectory(DirectoryInfo source, DirectoryInfo target)
        {
            Directory.CreateDirectory(target.FullName);
            foreach (FileInfo file in source.GetFiles())
            {
                file.CopyTo(Path.Combine(target.FullName, file.Name), true);
            }
            foreach (DirectoryInfo dir in source.GetDirectories())
            {
                copyDirectory(dir, new DirectoryInfo(Path.Combine(target.FullName, dir.Name)));
            }
        }

        /// <summary>
        /// 把 zip 解压到目录；失败时返回 false
        /// </summary>
        public static bool unzipAsDir(string zipPath, string dir)
        {
            try
            {
                ZipFile.ExtractToDirectory(zipPath, dir);
                return true;
            }
            catch (Exception e)
            {
                Logger.Logger.GetLogger(typeof(CommonHelper)).Error("unzipAsDir " + zipPath + " " + dir, e);
                return false;
            }
        }

        /// <summary>
        /// 删除文件或目录（连同其中内容），不存在时什么也不做；删除失败只记日志
        /// </summary>
        public static void DeleteWhaterverOnExist(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                else if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
            }
            catch (Exception e)
            {
                Logger.Logger.GetLogger(typeof(CommonHelper)).Error("DeleteWhaterverOnExist " + path, e);
            }
        }

        /// <summary>
        /// 我的文档目录；取不到或不存在时为程序所在磁盘的根目录
        /// </summary>
        public static string GetMyDocumentPathOrCurrentDrivePath()
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
            {
                path = getCurrentDiskPath();
            }
            return path;
        }

        /// <summary>
        /// 把字节数（文本）写成便于阅读的大小，如 "512B"、"1.5K"、"3.2M"、"1.05G"；不是数字时原样返回
        /// </summary>
        public static string formatSize(string size)
        {
            long bytes;
            if (!long.TryParse(size, out bytes))
            {
                return size;
            }
            string[] units = { "B", "K", "M", "G", "T" };
            double value = bytes;
            int unit = 0;
            while (Math.Abs(value) >= 1024 && unit < units.Length - 1)
            {
                value /= 1024;
                unit++;
            }
            return value.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + units[unit];
        }

        /// <summary>
        /// 交给页面的结果：{"result": 是否成功, "data": 数据}
        /// </summary>
        public static string getJsonStrForObL(bool result, object data)
        {
            System.Collections.Generic.Dictionary<string, object> json = new System.Collections.Generic.Dictionary<string, object>();
            json.Add("result", result);
            json.Add("data", data);
            return Newtonsoft.Json.JsonConvert.SerializeObject(json);
        }

        /// <summary>
        /// 把对象原样写成 JSON
        /// </summary>
        public static string getJsonStrForOb(object data)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(data);
        }
    }
}
