using System;
using System.IO;
using System.Text;

namespace Tools
{
    /// <summary>
    /// 文件 md5
    /// </summary>
    public static class MD5Helper
    {
        /// <summary>
        /// 文件内容的 md5（小写十六进制）；读取失败时返回空串
        /// </summary>
        public static string GetMd5OfFile(string path)
        {
            try
            {
                using (FileStream stream = File.OpenRead(path))
                using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (byte b in md5.ComputeHash(stream))
                    {
                        sb.Append(b.ToString("x2"));
                    }
                    return sb.ToString();
                }
            }
            catch (Exception ex)
            {
                Logger.Logger.GetLogger(typeof(MD5Helper)).Error("GetMd5OfFile " + path, ex);
                return string.Empty;
            }
        }
    }
}
