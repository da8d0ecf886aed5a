/*
 * Provides standalone file utilities: detecting a text file's encoding, comparing files by MD5,
 * copying without copying a file onto itself, binary serialization, formatting byte counts,
 * picking unused file names, making names and paths legal on Windows, and pulling values out of
 * key=value strings and plist-style XML. The class holds no state, so calls can come in any order.
 * CheckEncoding first looks for a byte-order mark and only when none is found falls back to the
 * CheckUTF8 content scan. GetLegalWinPath cleans its last segment with GetLegalWinName, and the
 * overloads of FormatFileSize, CopyToFolder and GetCorrectFilePath forward to their fullest form.
 */
namespace iPhoneMedia
{
    using System;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Security.Cryptography;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Web;

    public static class FileHelper
    {
        /// <summary>
        /// Returns the encoding implied by the file's first two bytes, then falls back to a UTF-8
        /// content scan and finally to Encoding.Default; any exception, such as a missing or locked
        /// file, also yields Encoding.Default.
        /// </summary>
        public static Encoding CheckEncoding(string file)
        {
            Encoding encoding = Encoding.Default;
            try
            {
                using (FileStream stream = new FileStream(file, FileMode.Open))
                {
                    byte[] buffer = new byte[2];
                    stream.Read(buffer, 0, 2);
                    // Each byte is written in hex without zero padding. EF BB gives "EFBB", the
                    // start of the UTF-8 byte-order mark, FE FF marks big-endian UTF-16 and FF FE
                    // little-endian UTF-16.
                    string str2 = buffer[0].ToString("X") + buffer[1].ToString("X");
                    if (str2 == "EFBB")
                    {
                        encoding = Encoding.UTF8;
                    }
                    else if (str2 == "FEFF")
                    {
                        encoding = Encoding.BigEndianUnicode;
                    }
                    else if (str2 == "FFFE")
                    {
                        encoding = Encoding.Unicode;
                    }
                    else
                    {
                        encoding = Encoding.Default;
                    }
                }
                // A byte-order mark returns at once; only the no-mark case reaches the content
                // scan, which reopens the file from its start.
                if (!object.ReferenceEquals(encoding, Encoding.Default))
                {
                    return encoding;
                }
                // CheckUTF8 also returns true for pure ASCII text, so such files are reported as
                // UTF-8 here.
                if (CheckUTF8(file))
                {
                    encoding = Encoding.UTF8;
                }
            }
            catch
            {
                encoding = Encoding.Default;
            }
            return encoding;
        }

        /// <summary>
        /// Scans up to five 10,000-byte chunks (0x2710 is 10000) and checks that each lead byte is
        /// followed by the right number of continuation bytes in 0x80–0xBF. No further chunk is
        /// read once one multi-byte sequence has been seen or an invalid byte appears. A file with
        /// no multi-byte sequence at all, including an empty one, returns true, and exceptions from
        /// opening the file reach the caller.
        /// </summary>
        public static bool CheckUTF8(string file)
        {
            bool flag = true;
            using (FileStream stream = new FileStream(file, FileMode.Open))
            {
                int num = 0x2710;
                int num2 = 5;
                bool flag2 = false;
                // num3 carries, from one chunk to the next, how many continuation bytes of a
                // sequence cut by the chunk end still have to be checked.
                int num3 = 0;
                byte[] buffer = new byte[num];
                for (int i = 0; (i < num2) && (!flag2 && flag); i++)
                {
                    int index = 0;
                    int num6 = 0;
                    int total = stream.Read(buffer, 0, num);
                    // The first num3 bytes of the new chunk must be continuation bytes. At end of
                    // file the read returns 0, so index < total fails and a sequence cut off by
                    // the end of the file makes the result false.
                    while (index < num3)
                    {
                        if ((buffer[index] >= 0x80) && (buffer[index] <= 0xbf) && (index < total))
                        {
                            index++;
                            continue;
                        }
                        flag = false;
                        break;
                    }
                    while ((index < total) && flag)
                    {
                        byte num8 = buffer[index];
                        // The lead byte sets the sequence length num6: 0xFC and up gives 6,
                        // 0xF8–0xFB 5, 0xF0–0xF7 4, 0xE0–0xEF 3, 0xC0–0xDF 2, up to 0x80 one byte,
                        // and a byte in 0x81–0xBF fails the check. For example E4 B8 AD gives num6
                        // 3, B8 and AD both lie in 0x80–0xBF, so the sequence passes and flag2 is
                        // set.
                        if (num8 >= 0xfc)
                        {
                            num6 = 6;
                        }
                        else if ((num8 >= 0xf8) && (num8 <= 0xfb))
                        {
                            num6 = 5;
                        }
                        else if ((num8 >= 240) && (num8 <= 0xf7))
                        {
                            num6 = 4;
                        }
                        else if ((num8 >= 0xe0) && (num8 <= 0xef))
                        {
                            num6 = 3;
                        }
                        else if ((num8 >= 0xc0) && (num8 <= 0xdf))
                        {
                            num6 = 2;
                        }
                        else if (num8 <= 0x80)
                        {
                            num6 = 1;
                        }
                        else
                        {
                            num6 = 0;
                            flag = false;
                        }
                        // Only a sequence lying wholly inside this chunk has its continuation
                        // bytes checked here; one crossing the chunk end records the overflow in
                        // num3 and is checked at the top of the next pass.
                        if ((index + num6) <= total)
                        {
                            if (num6 > 1)
                            {
                                flag2 = true;
                            }
                            for (int j = index + 1; j < (index + num6); j++)
                            {
                                if ((buffer[j] < 0x80) || (buffer[j] > 0xbf))
                                {
                                    flag = false;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            num3 = (index + num6) - total;
                        }
                        index += num6;
                    }
                }
            }
            return flag;
        }

        /// <summary>
        /// Returns true only when both files exist, have equal length and have identical MD5
        /// digests; files of different length are rejected without hashing. The digests are
        /// compared as Base64 strings.
        /// </summary>
        public static bool CompareFile(string filePath1, string filePath2)
        {
            bool flag = false;
            if (!File.Exists(filePath1) || !File.Exists(filePath2))
            {
                return false;
            }
            FileStream stream = new FileStream(filePath1, FileMode.Open, FileAccess.Read);
            FileStream stream2 = new FileStream(filePath2, FileMode.Open, FileAccess.Read);
            if (stream.Length == stream2.Length)
            {
                MD5CryptoServiceProvider provider = new MD5CryptoServiceProvider();
                byte[] inArray = provider.ComputeHash(stream);
                byte[] buffer2 = provider.ComputeHash(stream2);
                string str = Convert.ToBase64String(inArray);
                string str2 = Convert.ToBase64String(buffer2);
                if (str == str2)
                {
                    flag = true;
                }
            }
            stream.Close();
            stream2.Close();
            return flag;
        }

        /// <summary>
        /// hash must be the Base64 text of an MD5 digest, the form GetHash produces; a missing file
        /// throws from the FileStream constructor.
        /// </summary>
        public static bool CompareHash(string filepath, string hash)
        {
            FileStream stream = new FileStream(filepath, FileMode.Open, FileAccess.Read);
            byte[] buffer = new MD5CryptoServiceProvider().ComputeHash(stream);
            stream.Close();
            return (Convert.ToBase64String(buffer) == hash);
        }

        /// <summary>
        /// Copies only when both paths are non-empty, the source exists and the two full paths
        /// differ once trailing backslashes are trimmed and case is ignored, so copying a file onto
        /// itself is skipped without error. A missing destination folder is created, and an
        /// existing destination file makes File.Copy throw unless overwrite is true.
        /// </summary>
        public static void CopyFile(string sourceFile, string destFile, bool overwrite)
        {
            if (!string.IsNullOrEmpty(sourceFile) && !string.IsNullOrEmpty(destFile))
            {
                if (File.Exists(sourceFile))
                {
                    Path.GetFileName(sourceFile);
                    if (Path.GetFullPath(sourceFile.TrimEnd(new char[] { '\\' })).TrimEnd(new char[] { '\\' }).ToLower() != Path.GetFullPath(destFile.TrimEnd(new char[] { '\\' })).TrimEnd(new char[] { '\\' }).ToLower())
                    {
                        string directoryName = Path.GetDirectoryName(destFile);
                        if (!Directory.Exists(directoryName))
                        {
                            Directory.CreateDirectory(directoryName);
                        }
                        File.Copy(sourceFile, destFile, overwrite);
                    }
                }
            }
        }

        /// <summary>
        /// Copies into folder under the source file's own name and never overwrites an existing
        /// file.
        /// </summary>
        public static void CopyToFolder(string sourceFile, string folder)
        {
            CopyToFolder(sourceFile, folder, false);
        }

        /// <summary>
        /// Applies the same checks as CopyFile with the destination built from folder plus the
        /// source name; copying C:\a\x.jpg to C:\A is skipped because C:\A\x.jpg matches the source
        /// once lower-cased.
        /// </summary>
        public static void CopyToFolder(string sourceFile, string folder, bool overwrite)
        {
            if (!string.IsNullOrEmpty(sourceFile) && !string.IsNullOrEmpty(folder))
            {
                if (File.Exists(sourceFile))
                {
                    string destFile = Path.Combine(folder, Path.GetFileName(sourceFile));
                    if (Path.GetFullPath(sourceFile.TrimEnd(new char[] { '\\' })).TrimEnd(new char[] { '\\' }).ToLower() != Path.GetFullPath(destFile.TrimEnd(new char[] { '\\' })).TrimEnd(new char[] { '\\' }).ToLower())
                    {
                        if (!Directory.Exists(folder))
                        {
                            Directory.CreateDirectory(folder);
                        }
                        File.Copy(sourceFile, destFile, overwrite);
                    }
                }
            }
        }

        /// <summary>
        /// Reads an object written by Serialize through BinaryFormatter. Any failure, whether the
        /// file cannot be opened, the data is not valid or it is not of type T, returns default(T)
        /// instead of throwing.
        /// </summary>
        public static T Deserialize<T>(string file)
        {
            T local = default(T);
            Stream serializationStream = null;
            try
            {
                try
                {
                    IFormatter formatter = new BinaryFormatter();
                    using (Stream stream2 = serializationStream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        try
                        {
                            local = (T)formatter.Deserialize(serializationStream);
                        }
                        catch (Exception)
                        {
                        }
                        return local;
                    }
                }
                catch (Exception)
                {
                }
            }
            finally
            {
                if (serializationStream != null)
                {
                    serializationStream.Close();
                }
            }
            return local;
        }

        public static string FormatFileSize(int fileSize)
        {
            return FormatFileSize((long)fileSize);
        }

        /// <summary>
        /// Through the next overload this uses two decimals and KB as the smallest unit, so sizes
        /// under 1024 bytes still appear in KB.
        /// </summary>
        public static string FormatFileSize(long fileSize)
        {
            return FormatFileSize(fileSize, 2);
        }

        public static string FormatFileSize(long fileSize, int digital)
        {
            return FormatFileSize(fileSize, digital, 1);
        }

        /// <summary>
        /// smallestUnit sets the smallest unit allowed (0 bytes, 1 KB, 2 MB, 3 GB, anything higher
        /// TB), and the value is shown in the first allowed unit whose power-of-1024 limit it stays
        /// below. digital sets the decimal places, zero or less giving a whole number. Example:
        /// 1536 with defaults gives 1536/1024 = "1.50 KB"; 500 with smallestUnit 0 gives "500
        /// bytes" but with the default gives "0.49 KB".
        /// </summary>
        public static string FormatFileSize(long fileSize, int digital, int smallestUnit)
        {
            if (double.IsInfinity(fileSize) || double.IsNaN(fileSize))
            {
                fileSize = 0L;
            }
            string format = "{0:F2}";
            if (digital <= 0)
            {
                format = "{0:0}";
            }
            else
            {
                format = "{0:F" + digital + "}";
            }
            // The sign is split off so the thresholds compare magnitudes and is multiplied back in
            // before formatting; long.MinValue has no positive counterpart and makes Math.Abs
            // throw an OverflowException.
            int num = (fileSize >= 0L) ? 1 : -1;
            fileSize = Math.Abs(fileSize);
            if ((smallestUnit <= 0) && (fileSize < 0x400L))
            {
                return string.Format("{0} bytes", fileSize * num);
            }
            if ((smallestUnit <= 1) && (fileSize < 0x100000L))
            {
                return string.Format(format + " KB", (fileSize * num) / 1024.0);
            }
            if ((smallestUnit <= 2) && (fileSize < 0x40000000L))
            {
                return string.Format(format + " MB", (fileSize * num) / 1048576.0);
            }
            if ((smallestUnit <= 3) && (fileSize < 0x10000000000L))
            {
                return string.Format(format + " GB", (fileSize * num) / 1073741824.0);
            }
            return string.Format(format + " TB", (fileSize * num) / 1099511627776.0);
        }

        public static string GetCorrectFilePath(string filePath)
        {
            return GetCorrectFilePath(Path.GetDirectoryName(filePath), Path.GetFileNameWithoutExtension(filePath), Path.GetExtension(filePath));
        }

        /// <summary>
        /// Returns folder\fileName+extName if no such file exists, otherwise the first free name
        /// with _1, _2 and so on appended: with b.txt and b_1.txt present in C:\a it returns
        /// C:\a\b_2.txt. An empty folder, name or extension, so also a file without extension,
        /// yields string.Empty.
        /// </summary>
        public static string GetCorrectFilePath(string folder, string fileName, string extName)
        {
            try
            {
                if (((!string.IsNullOrEmpty(folder) && !string.IsNullOrEmpty(fileName)) && !string.IsNullOrEmpty(extName)))
                {
                    string path = Path.Combine(folder, fileName + extName);
                    for (int i = 1; File.Exists(path); ++i)
                    {
                        path = folder + @"\" + fileName + "_" + i + extName;
                    }
                    return path;
                }
            }
            catch (Exception)
            {
                throw;
            }
            return string.Empty;
        }

        /// <summary>
        /// MD5 digest of the whole file as Base64, the form CompareHash expects.
        /// </summary>
        public static string GetHash(string filePath)
        {
            FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            byte[] buffer = new MD5CryptoServiceProvider().ComputeHash(stream);
            stream.Close();
            return Convert.ToBase64String(buffer);
        }

        /// <summary>
        /// Replaces each invalid file-name character with an underscore, then an explicit list of
        /// characters including '✩', and cuts the result to 248 characters (0xF8); "a:b?.txt"
        /// becomes "a_b_.txt". Null or empty input gives string.Empty.
        /// </summary>
        public static string GetLegalWinName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return string.Empty;
            }
            // Replace swaps every occurrence of the found character at once, so the loop runs once
            // per distinct invalid character and ends when IndexOfAny finds none.
            for (int i = -1; (i = name.IndexOfAny(Path.GetInvalidFileNameChars())) >= 0; )
            {
                name = name.Replace(name.Substring(i, 1), "_");
            }
            name = name.Replace("\\", "_").Replace("/", "_").Replace(":", "_").Replace("*", "_").Replace("?", "_").Replace("\"", "_").Replace("<", "_").Replace(">", "_").Replace("|", "_").Replace("\t", "_").Replace("\n", "_").Replace("\r", "_").Replace("✩", "_");
            if (name.Length >= 0xf8)
            {
                return name.Substring(0, 0xf8);
            }
            return name;
        }

        /// <summary>
        /// Only a path with a colon after its first character is cleaned; any other path, including
        /// a relative one without a colon, returns string.Empty.
        /// </summary>
        public static string GetLegalWinPath(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                string str = string.Empty;
                int index = path.IndexOf(":");
                // If the text before the first colon, stripped of special characters, is one
                // character it becomes the drive prefix X:\ and the scan starts after the colon;
                // otherwise the whole path, colon included, is cleaned with no drive prefix.
                if (index > 0)
                {
                    string str2 = path.Substring(0, index).Replace(":", "").Replace("*", "").Replace("?", "").Replace("\"", "").Replace("<", "").Replace(">", "").Replace("|", "").Replace("\t", "").Replace("\n", "").Replace("\r", "").Replace("/", "");
                    if (str2.Length == 1)
                    {
                        str = str2 + ":\\";
                        index++;
                    }
                    else
                    {
                        index = 0;
                    }
                    string str3 = path.Substring(index);
                    string name = string.Empty;
                    int length = str3.Length;
                    // The later of the last backslash or slash splits the final name from the
                    // folders; with no separator the name stays empty and the rest is all folders,
                    // so "C:foo" becomes "C:\foo\".
                    int num4 = str3.LastIndexOf(@"\") + 1;
                    int num5 = str3.LastIndexOf("/") + 1;
                    if ((num4 > 0) && (num4 > num5))
                    {
                        name = str3.Substring(num4);
                        length = num4;
                    }
                    else if ((num5 > 0) && (num5 > num4))
                    {
                        name = str3.Substring(num5);
                        length = num5;
                    }
                    if (name.Length > 0)
                    {
                        name = GetLegalWinName(name);
                    }
                    string str5 = str3.Substring(0, length);
                    string str6 = string.Empty;
                    // Splitting on both separators and dropping empty entries turns slashes and
                    // doubled separators into single backslashes. Trace: "C:/a*b/c?.txt" gives
                    // drive C:\, folder a*b becoming a_b\, name c_.txt, result "C:\a_b\c_.txt".
                    string[] strArray2 = str5.Split(new char[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
                    if (strArray2 != null)
                    {
                        foreach (string str7 in strArray2)
                        {
                            str6 = str6 + str7.Replace(":", "_").Replace("*", "_").Replace("?", "_").Replace("\"", "_").Replace("<", "_").Replace(">", "_").Replace("|", "_").Replace("\t", "_").Replace("\n", "_").Replace("\r", "_") + @"\";
                        }
                    }
                    string str8 = str + str6 + GetLegalWinName(name);
                    // The 248-character cut applies to the whole path and can cut into the file
                    // name.
                    if (str8.Length >= 0xf8)
                    {
                        return str8.Substring(0, 0xf8);
                    }
                    return str8;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Path.GetTempFileName creates an empty file in the temp folder; only its name, without
        /// the folder, is returned, and the created file stays on disk.
        /// </summary>
        public static string GetTempFileName()
        {
            string tempFileName = Path.GetTempFileName();
            return tempFileName.Substring((tempFileName.LastIndexOf(@"\") + 1));
        }

        /// <summary>
        /// Unlike GetCorrectFilePath, the plain name is never tried: the first free name from
        /// name_1 to name_9999 is returned, or string.Empty when all are taken.
        /// </summary>
        public static string GetUniqueFileName(string filePath)
        {
            string directoryName = Path.GetDirectoryName(filePath);
            string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(filePath);
            string extension = Path.GetExtension(filePath);
            string path = string.Empty;
            for (int i = 1; i < 0x2710; i++)
            {
                path = string.Format("{0}\\{1}_{2}{3}", new object[] { directoryName, fileNameWithoutExtension, i, extension });
                if (!File.Exists(path))
                {
                    return path;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Splits src on spliter and returns the text after "key=" from the first trimmed entry
        /// starting with it, ignoring case and skipping entries with an empty value; "a=1; B=2"
        /// with key "b" and ';' gives "2". An empty key returns src unchanged and no match gives
        /// string.Empty.
        /// </summary>
        public static string GetValue(string src, string key, char spliter)
        {
            if (!string.IsNullOrEmpty(src))
            {
                if (string.IsNullOrEmpty(key))
                {
                    return src;
                }
                string[] strArray = src.Split(new char[] { spliter });
                for (int i = 0; i < strArray.Length; i++)
                {
                    string str = strArray[i];
                    if ((str.Trim().StartsWith(key + "=", true, null) && (str.Trim().Length > (key.Length + 1))))
                    {
                        return str.Trim().Substring(key.Length + 1);
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Reads the whole file and looks for "&lt;!DOCTYPE html" anywhere in it, ignoring case and
        /// allowing whitespace; a missing file gives false.
        /// </summary>
        public static bool IsHtmlFile(string file)
        {
            bool flag = false;
            string pattern = "\\s*<\\s*!DOCTYPE\\s*html";
            if (!File.Exists(file))
            {
                return flag;
            }
            using (StreamReader reader = new StreamReader(file))
            {
                return Regex.IsMatch(reader.ReadToEnd(), pattern, RegexOptions.IgnoreCase);
            }
        }

        /// <summary>
        /// A directory path opens that directory through the shell; any other path opens its parent
        /// directory.
        /// </summary>
        public static void OpenExplorer(string path)
        {
            if (Directory.Exists(path))
            {
                System.Diagnostics.Process.Start(path);
            }
            else
            {
                System.Diagnostics.Process.Start(Path.GetDirectoryName(path));
            }
        }

        /// <summary>
        /// Finds the first occurrence of xmlKey and returns the trimmed text of the next
        /// &lt;string&gt; element after it, as in plist key/value pairs:
        /// "&lt;key&gt;Name&lt;/key&gt;&lt;string&gt; X &lt;/string&gt;" with key "Name" gives "X".
        /// A key missing or at position 0, or no following element, gives an empty string.
        /// </summary>
        public static string SearchXmlByKey(string xmlText, string xmlKey)
        {
            string str = "";
            int num = 0;
            int startIndex = 0;
            num = xmlText.IndexOf(xmlKey);
            if (num > 0)
            {
                startIndex = xmlText.IndexOf("<string>", num);
                if (startIndex > num)
                {
                    startIndex += "<string>".Length;
                    num = xmlText.IndexOf("</string>", startIndex);
                    if (num > startIndex)
                    {
                        str = xmlText.Substring(startIndex, num - startIndex);
                    }
                }
            }
            return str.Trim();
        }

        /// <summary>
        /// FileMode.Create replaces any existing file; any exception while opening or serializing
        /// is swallowed and reported as false, and the stream is closed either way.
        /// </summary>
        public static bool Serialize<T>(string filePath, T tObj)
        {
            Stream serializationStream = null;
            bool flag2;
            try
            {
                IFormatter formatter = new BinaryFormatter();
                serializationStream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None);
                formatter.Serialize(serializationStream, tObj);
                flag2 = true;
            }
            catch (Exception)
            {
                flag2 = false;
            }
            finally
            {
                if (serializationStream != null)
                {
                    serializationStream.Close();
                }
            }
            return flag2;
        }
    }
}
