using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace EnciphermentUtils
{
    /// <summary>
    /// 加解密工具：AES 加密字符串、字节和文件，密文前附随机向量；字符串形式再做 Base64。
    /// 带头的形式在明文前加 HEADER，解密时去掉。
    /// </summary>
    public class EnciphermentUtils
    {
        /// <summary>
        /// 带头加密时放在明文前的头
        /// </summary>
        public const string HEADER = "ENC-HEADER:";

        private static readonly byte[] KEY = new Rfc2898DeriveBytes("EnciphermentUtils.Key", Encoding.UTF8.GetBytes("EnciphermentUtils.Salt"), 1000).GetBytes(32);

        /// <summary>
        /// 加密字节：随机向量 + 密文
        /// </summary>
        public static byte[] Encrypt(byte[] data)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = KEY;
                aes.GenerateIV();
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    byte[] cipher = encryptor.TransformFinalBlock(data, 0, data.Length);
                    byte[] result = new byte[aes.IV.Length + cipher.Length];
                    Buffer.BlockCopy(aes.IV, 0, result, 0, aes.IV.Length);
                    Buffer.BlockCopy(cipher, 0, result, aes.IV.Length, cipher.Length);
                    return result;
                }
            }
        }

        /// <summary>
        /// 解密 Encrypt 的结果
        /// </summary>
        public static byte[] Decrypt(byte[] data)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = KEY;
                byte[] iv = new byte[aes.BlockSize / 8];
                Buffer.BlockCopy(data, 0, iv, 0, iv.Length);
                aes.IV = iv;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    return decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                }
            }
        }

        /// <summary>
        /// 加密字符串并转 Base64
        /// </summary>
        public string encStringPlusBase64(string text)
        {
            return Convert.ToBase64String(Encrypt(Encoding.UTF8.GetBytes(text ?? string.Empty)));
        }

        /// <summary>
        /// 加头后加密字符串并转 Base64
        /// </summary>
        public string encStringPlusBase64AndHeader(string text)
        {
            return encStringPlusBase64(HEADER + text);
        }

        /// <summary>
        /// 解密 Base64 字符串，去掉头；输入无效时返回 null
        /// </summary>
        public string decStringPlusBase64(string base64)
        {
            byte[] data = decBytesPlusBase64(Encoding.ASCII.GetBytes(base64 ?? string.Empty));
            if (data == null)
            {
                return null;
            }
            string text = Encoding.UTF8.GetString(data);
            return text.StartsWith(HEADER, StringComparison.Ordinal) ? text.Substring(HEADER.Length) : text;
        }

        /// <summary>
        /// 解密 Base64 文本的字节；输入无效时返回 null
        /// </summary>
        public byte[] decBytesPlusBase64(byte[] base64)
        {
            try
            {
                return Decrypt(Convert.FromBase64String(Encoding.ASCII.GetString(base64)));
            }
            catch (Exception ex)
            {
                Logger.Logger.GetLogger(typeof(EnciphermentUtils)).Error("decBytesPlusBase64", ex);
                return null;
            }
        }

        /// <summary>
        /// 加密文件
        /// </summary>
        public static bool EncryptData(string srcFile, string dstFile)
        {
            return Transform(srcFile, dstFile, Encrypt);
        }

        /// <summary>
        /// 解密文件
        /// </summary>
        public static bool DecryptData(string srcFile, string dstFile)
        {
            return Transform(srcFile, dstFile, Decrypt);
        }

        private static bool Transform(string srcFile, string dstFile, Func<byte[], byte[]> transform)
        {
            try
            {
                File.WriteAllBytes(dstFile, transform(File.ReadAllBytes(srcFile)));
                return true;
            }
            catch (Exception ex)
            {
                Logger.Logger.GetLogger(typeof(EnciphermentUtils)).Error("Transform " + srcFile + " -> " + dstFile, ex);
                return false;
            }
        }
    }
}
