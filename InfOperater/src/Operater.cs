/*
 * Keeps an in-memory map from USB hardware IDs, each tagged with a platform suffix, to the
 * relative path of the encrypted driver INF that declares them, and persists that map as an
 * encrypted XML file. ParseInf encrypts an INF to a ".lx" copy, feeds each plaintext line through
 * RegxCodeLine into the shared map, then deletes the plaintext. SaveDictionary and
 * InitDictionaryFromInf write and reload the map, and GetDriverPathAndInstall looks up a hardware
 * ID plus the detected platform. Every public method locks lockdata on the one instance that
 * GetInstance hands out, so the map and the current platform suffix are shared across all calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using EnciphermentUtils;

namespace InfOperater
{
    public class Operater
    {
        /// <summary>
        /// Keys are lowercase hardware IDs followed by "x86" or "x64". Values are ".lx" driver
        /// paths with the application base directory stripped out.
        /// </summary>
        Dictionary<string, string> dic;

        /// <summary>
        /// Created by the static initializer, so GetInstance normally returns this object without
        /// building a new one.
        /// </summary>
        static Operater m_Operater = new Operater();

        /// <summary>
        /// Every public method locks this object. Monitor locks are reentrant, so ParseInf and
        /// SaveDictionary can run inside a caller's lock on the same thread.
        /// </summary>
        Object lockdata = null;
        /// <summary>
        /// Carries over from line to line and from file to file. A file with no recognised section
        /// header takes whatever suffix was set last, starting with "x86" from the constructor.
        /// </summary>
        string HIDlxmd5str = null;   //当前解析节对应的系统类型，作为硬件ID的后缀

        /// <summary>
        /// Lowercases the line, updates the platform suffix when the line is exactly one of the two
        /// section headers, and then pulls hardware IDs that follow a comma. An ID is taken only
        /// when "&amp;pid_" starts 12 characters after "usb\vid_", that is, the 8-character prefix
        /// plus 4 vendor digits. For example, "%d%=inst, usb\vid_1234&amp;pid_5678" gives hidIndex
        /// 10 and pidIndex 22. A duplicate key with a different path is logged and ends the scan of
        /// that line. The same key with the same path is ignored.
        /// </summary>
        void RegxCodeLine(string line, string driverPath, Dictionary<string, string> hidDictionary)
        {
            // Lowercasing makes the header tests and the dictionary keys case-insensitive.
            line = line.ToLower();
            int hidIndex = 0;
            int searchIndex = 0;
            //根据节名称确定后续硬件ID所属的系统类型
            if (line == "[standard.ntx86]")
            {
                // A header line has no comma, so the loop below returns at once after this.
                HIDlxmd5str = "x86";
            }
            if (line == "[standard.ntamd64]")
            {
                HIDlxmd5str = "x64";
            }
            while (true)
            {
                // Only text after a comma is searched, so an ID that comes before any comma on the
                // line is never picked up.
                searchIndex = line.IndexOf(",", searchIndex);
                if (searchIndex < 0)
                {
                    return;
                }
                hidIndex = line.IndexOf("usb\\vid_", searchIndex);
                if (hidIndex < 0)
                {
                    return;
                }
                int pidIndex = line.IndexOf("&pid_", hidIndex);
                // When the "&pid_" offset is wrong, the search skips past this "usb\vid_" (8
                // characters) and goes on looking for the next comma.
                if (pidIndex < 0 || pidIndex - hidIndex != 12)
                {
                    searchIndex = hidIndex + 8;
                }
                else
                {
                    // The key runs from "usb\vid_" to the next comma, space, tab or ';' (or the
                    // end of the line), plus the current platform suffix. For example,
                    // "usb\vid_1234&pid_5678" under [standard.ntamd64] gives "usb\vid_1234&pid_5678x64".
                    int hidEndIndex = line.IndexOfAny(new char[] { ',', ' ', '\t', ';' }, hidIndex);
                    if (hidEndIndex < 0)
                    {
                        hidEndIndex = line.Length;
                    }
                    // The line and the suffix are already lowercase, so the ToLower calls below
                    // leave the key unchanged.
                    string key = line.Substring(hidIndex, hidEndIndex - hidIndex) + HIDlxmd5str;
                    if (hidDictionary.ContainsKey(key.ToLower()))
                    {
                        if (!hidDictionary[key.ToLower()].Equals(driverPath))
                        {
                            Logger.Logger.GetLogger(this).Info("发现重复的硬件ID: " + line);
                            Logger.Logger.GetLogger(this).Info("冲突的驱动文件: " + driverPath);
                            return;
                        }
                    }
                    else
                    {
                        hidDictionary.Add(key.ToLower(), driverPath);
                    }
                    // Moves 21 characters, the length of "usb\vid_xxxx&pid_xxxx", past the comma
                    // where this search began. The next pass then looks for another comma from
                    // there.
                    searchIndex += 21;
                }
            }
        }

        /// <summary>
        /// Returns true at once when the map already has entries, so the file is read only while
        /// the map is empty. Otherwise it decrypts "name.lx" to "name" by dropping the last three
        /// characters and loads the Drivers/Item/Key/Value structure. Items whose trimmed Key and
        /// Value are both non-empty are added, and the first one wins when lowercase keys repeat.
        /// Returns false when the file is missing or when decryption or XML loading fails.
        /// </summary>
        bool InitDictionaryFromInf(string settingFilePathEndwithlx)
        {
            if (dic.Count != 0)
            {
                return true;
            }
            if (!File.Exists(settingFilePathEndwithlx))
            {
                return false;
            }
            string settingDictionaryPath = settingFilePathEndwithlx.Substring(0, settingFilePathEndwithlx.Length - 3);
            if (!EnciphermentUtils.EnciphermentUtils.DecryptData(settingFilePathEndwithlx, settingDictionaryPath))
            {
                Logger.Logger.GetLogger(this).Error("函数InitDictionaryFromInf解密字典文件失败");
                return false;
            }
            XmlDocument doc = new XmlDocument();
            // With no resolver, external DTDs and entities named in the XML are not fetched during
            // Load.
            doc.XmlResolver = null;
            try
            {
                doc.Load(settingDictionaryPath);
            }
            catch (Exception loaderr)
            {
                Logger.Logger.GetLogger(this).Error("函数InitDictionaryFromInf加载字典文件失败", loaderr);
                return false;
            }
            XmlNodeList items = doc.SelectNodes("/Drivers/Item");
            foreach (XmlNode item in items)
            {
                string key = null;
                XmlNode keyNode = item.SelectSingleNode("Key");
                if (keyNode != null)
                {
                    key = keyNode.InnerText.Trim();
                }
                string value = null;
                XmlNode valueNode = item.SelectSingleNode("Value");
                if (valueNode != null)
                {
                    value = valueNode.InnerText.Trim();
                }
                if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(value) && !dic.ContainsKey(key.ToLower()))
                {
                    dic.Add(key.ToLower(), value);
                }
            }
            // Reached only after a successful load. The decrypted copy is deleted so that only the
            // ".lx" form stays on disk.
            File.Delete(settingDictionaryPath);
            return true;
        }

        /// <summary>
        /// Writes the whole map under a Drivers root, one Item with Key and Value per entry, so an
        /// empty map yields just the root. The result is then encrypted to dictionaryPath + ".lx",
        /// the same suffix InitDictionaryFromInf strips. Returns false if encryption fails, and
        /// true after the plaintext is deleted.
        /// </summary>
        bool SaveDictionary(string dictionaryPath)
        {
            XmlDocument doc = new XmlDocument();
            XmlDeclaration declaration = doc.CreateXmlDeclaration("1.0", "utf-8", null);
            doc.AppendChild(declaration);
            XmlElement root = doc.CreateElement("Drivers");
            doc.AppendChild(root);
            foreach (KeyValuePair<string, string> pair in dic)
            {
                XmlElement item = doc.CreateElement("Item");
                XmlElement keyElement = doc.CreateElement("Key");
                keyElement.InnerText = pair.Key;
                item.AppendChild(keyElement);
                XmlElement valueElement = doc.CreateElement("Value");
                valueElement.InnerText = pair.Value;
                item.AppendChild(valueElement);
                root.AppendChild(item);
            }
            doc.Save(dictionaryPath);

            //保存后加密字典文件并删除明文
            string encryptedPath = dictionaryPath + ".lx";
            if (!EnciphermentUtils.EnciphermentUtils.EncryptData(dictionaryPath, encryptedPath))
            {
                Logger.Logger.GetLogger(this).Error("函数SaveDictionary加密字典文件失败");
                return false;
            }
            File.Delete(dictionaryPath);
            return true;
        }

        /// <summary>
        /// Decrypts the ".lx" driver, deletes the encrypted copy, and inserts
        /// "%DeviceDesc%=DriverInstall, hid" after each "[Standard.NTx86]". The edited text goes to
        /// "tempfile" plus the original extension in the same folder, which then replaces the INF,
        /// so "C:\d\a.inf" is rewritten through "C:\d\tempfile.inf".
        /// </summary>
        bool AddNewHidToInf32(string infPathWithLx, string hid)
        {
            if (!File.Exists(infPathWithLx))
            {
                return false;
            }
            string infPath = infPathWithLx.Substring(0, infPathWithLx.Length - 3);
            EnciphermentUtils.EnciphermentUtils.DecryptData(infPathWithLx, infPath);
            File.Delete(infPathWithLx);
            // The directory is split at the last backslash, so paths must use backslash
            // separators.
            int dirIndex = infPath.LastIndexOf("\\");
            int extIndex = infPath.LastIndexOf('.');
            string extension = infPath.Substring(extIndex);
            string directory = infPath.Remove(dirIndex);
            string tempPath = directory + "\\tempfile" + extension;
            try
            {
                using (FileStream fs = new FileStream(infPath, FileMode.Open))
                {
                    using (StreamReader sr = new StreamReader(fs))
                    {
                        string content = sr.ReadToEnd();
                        // string.Replace is ordinal and case-sensitive. A header written with
                        // other casing gets no new line, and ParseInf then adds no new ID.
                        content = content.Replace("[Standard.NTx86]", "[Standard.NTx86]\r\n%DeviceDesc%=DriverInstall, " + hid);
                        using (StreamWriter sw = new StreamWriter(tempPath))
                        {
                            sw.Write(content);
                        }
                    }
                }
            }
            catch (Exception adderr)
            {
                Logger.Logger.GetLogger(this).Error("函数AddNewHidToInf32修改驱动文件失败", adderr);
                return false;
            }
            File.Delete(infPath);
            File.Move(tempPath, infPath);
            // Re-encrypts the edited INF to ".lx", registers its IDs in the map, and deletes the
            // plaintext.
            ParseInf(infPath);
            return true;
        }

        /// <summary>
        /// Works the same way as AddNewHidToInf32, but inserts under "[Standard.NTamd64]", so the
        /// new ID is stored with the "x64" suffix.
        /// </summary>
        bool AddNewHidToInf64(string infPathWithLx, string hid)
        {
            if (!File.Exists(infPathWithLx))
            {
                return false;
            }
            string infPath = infPathWithLx.Substring(0, infPathWithLx.Length - 3);
            EnciphermentUtils.EnciphermentUtils.DecryptData(infPathWithLx, infPath);
            File.Delete(infPathWithLx);
            int dirIndex = infPath.LastIndexOf("\\");
            int extIndex = infPath.LastIndexOf('.');
            string extension = infPath.Substring(extIndex);
            string directory = infPath.Remove(dirIndex);
            string tempPath = directory + "\\tempfile" + extension;
            try
            {
                using (FileStream fs = new FileStream(infPath, FileMode.Open))
                {
                    using (StreamReader sr = new StreamReader(fs))
                    {
                        string content = sr.ReadToEnd();
                        content = content.Replace("[Standard.NTamd64]", "[Standard.NTamd64]\r\n%DeviceDesc%=DriverInstall, " + hid);
                        using (StreamWriter sw = new StreamWriter(tempPath))
                        {
                            sw.Write(content);
                        }
                    }
                }
            }
            catch (Exception adderr)
            {
                Logger.Logger.GetLogger(this).Error("函数AddNewHidToInf64修改驱动文件失败", adderr);
                return false;
            }
            File.Delete(infPath);
            File.Move(tempPath, infPath);
            ParseInf(infPath);
            return true;
        }

        /// <summary>
        /// The ".lx" copy is written before parsing, so it exists even when the parse fails. The
        /// plaintext file is deleted only after every line has been read.
        /// </summary>
        public void ParseInf(String infDriverPath)
        {
            //以加密的方式将某驱动程序的信息添加进集合
            lock (lockdata)
            {
                // This path, relative to the base directory, becomes the dictionary value, so
                // later lookups return the encrypted file's path and not the INF's.
                string encryptionOfAllFiles = infDriverPath + ".lx";
                if (!EnciphermentUtils.EnciphermentUtils.EncryptData(infDriverPath, encryptionOfAllFiles))
                {
                    Logger.Logger.GetLogger(this).Error("函数ParseInf中的EncryptData加密函数失败,具体信息请查看EnciphermentUtils中的日志");
                }
                //从Inf中解析集合
                try
                {
                    // If the file cannot be opened or read, the error is logged below and the
                    // plaintext INF stays on disk.
                    using (FileStream fs2 = new FileStream(infDriverPath, FileMode.Open))
                    {
                        using (StreamReader sr = new StreamReader(fs2))
                        {
                            string m;
                            while ((m = sr.ReadLine()) != null)
                            {
                                //去掉程序的绝对路径
                                string pathh = encryptionOfAllFiles.Replace(AppDomain.CurrentDomain.BaseDirectory, "");
                                // Every line of one file maps to the same driver path.
                                RegxCodeLine(m, pathh, dic);
                            }
                        }
                    }
                    try
                    {
                        File.Delete(infDriverPath);//解析完成后删除明文inf驱动文件
                    }
                    catch (Exception rerr)
                    {
                        Logger.Logger.GetLogger(this).Error("函数ParseInf删除文件失败", rerr);
                    }
                }
                catch (Exception fileerr)
                {
                    Logger.Logger.GetLogger(this).Error("函数ParseInf解析文件失败,请检查文件路径和文件稳定", fileerr);
                }
            }
        }

        /// <summary>
        /// Finds "*.in_" files in all subfolders, decrypts each to a path three characters shorter,
        /// parses it, and then saves the map. When no such files exist, nothing is parsed or saved.
        /// </summary>
        public void EncryptionAllFiles(String drierDirectoryPath)
        {
            //从指定文件夹中遍历需要加密的文件
            lock (lockdata)
            {
                string[] filesPath = System.IO.Directory.GetFiles(drierDirectoryPath, "*.in_", System.IO.SearchOption.AllDirectories);
                if (filesPath.Length != 0)
                {
                    foreach (string filepath in filesPath)
                    {
                        string infPath = filepath.Substring(0, filepath.Length - 3);
                        //解密的inf文件没有处理异常，解密失败可能导致后面处理失败或程序进入逻辑错误状态
                        EnciphermentUtils.EnciphermentUtils.DecryptData(filepath, infPath);
                        //从驱动程序中获取集合
                        ParseInf(infPath);
                    }

                    // The name is joined to the folder path with no separator, so the folder
                    // argument needs a trailing separator for the file to land inside it.
                    string inkSignName = drierDirectoryPath + "Dictionary5.md5";

                    // Leaves an encrypted "Dictionary5.md5.lx" and deletes the plain XML.
                    SaveDictionary(inkSignName);
                }
            }
        }

        /// <summary>
        /// Works like EncryptionAllFiles, but starts from plaintext "*.inf" files, which ParseInf
        /// encrypts in place and then deletes.
        /// </summary>
        public void EncryptionAllFilesInf(String drierDirectoryPath)
        {
            lock (lockdata)
            {
                //从指定文件夹中遍历需要加密的文件
                string[] filesPath = System.IO.Directory.GetFiles(drierDirectoryPath, "*.inf", System.IO.SearchOption.AllDirectories);
                if (filesPath.Length != 0)
                {
                    foreach (string filepath in filesPath)
                    {
                        //从驱动程序中获取集合
                        ParseInf(filepath);
                    }

                    string inkSignName = drierDirectoryPath + "Dictionary5.md5";

                    SaveDictionary(inkSignName);
                }
            }
        }

        /// <summary>
        /// Loads the saved map, ignoring whether that worked, adds the ID to the 32-bit or 64-bit
        /// section depending on Detect3264, and saves the map in both outcomes. Saving to the path
        /// without ".lx" makes SaveDictionary recreate settingFilePathEndwithlx. Returns the result
        /// of the INF edit.
        /// </summary>
        public bool addNewHidToInf(string hid, string settingFilePathEndwithlx, string theFileToAddPath)
        {
            bool backflag = false;

            lock (lockdata)
            {
                string settingDictionaryPath = settingFilePathEndwithlx.Substring(0, settingFilePathEndwithlx.Length - 3);

                InitDictionaryFromInf(settingFilePathEndwithlx);
                string os = Tools.CheckWinVersion.Detect3264();
                // Any value other than "x86" takes the 64-bit branch.
                if (os == "x86")
                {
                    backflag = AddNewHidToInf32(theFileToAddPath, hid);
                }
                else
                {
                    backflag = AddNewHidToInf64(theFileToAddPath, hid);
                }

                if (!backflag)
                {
                    SaveDictionary(settingDictionaryPath);
                    return false;
                }

                SaveDictionary(settingDictionaryPath);
            }
            return true;
        }

        /// <summary>
        /// When the encrypted dictionary file is missing, the map is first rebuilt from "*.in_"
        /// files under its parent folder. Returns the stored relative ".lx" path, or null when the
        /// map cannot be loaded or the key is absent.
        /// </summary>
        public string GetDriverPathAndInstall(string settingFilePathEndwithlx, string HID)
        {
            if (!File.Exists(settingFilePathEndwithlx))
            {
                EncryptionAllFiles(Directory.GetParent(settingFilePathEndwithlx).ToString());
            }

            lock (lockdata)
            {
                string os = Tools.CheckWinVersion.Detect3264();
                if (InitDictionaryFromInf(settingFilePathEndwithlx))
                {
                    // For example, "USB\VID_1234&PID_5678" on "x64" becomes the key
                    // "usb\vid_1234&pid_5678x64". The HID must match the text RegxCodeLine cut
                    // out, and Detect3264 must return the same "x86"/"x64" suffixes.
                    string newkey = HID + os;
                    if (dic.ContainsKey(newkey.ToLower()))
                    {
                        string driverName = dic[newkey.ToLower()];
                        return driverName;
                    }
                    else
                    {
                        return null;
                    }

                }
                Logger.Logger.GetLogger(this).Error("我还没有保存该驱动，如果你有驱动而我没找到，请联系产品经理");
                return null;
            }
        }

        /// <summary>
        /// Moves each subfolder of tempDriverPath into DriverCache under the current directory,
        /// replacing any cached folder with the same name, and then deletes tempDriverPath.
        /// DriverCache must already exist, or GetDirectories throws.
        /// </summary>
        public bool UpdateDriver(string tempDriverPath)
        {
            lock (lockdata)
            {
                string appData = System.IO.Directory.GetCurrentDirectory() + "\\DriverCache\\";
                if (!Directory.Exists(tempDriverPath))
                {
                    Logger.Logger.GetLogger(this).Error("函数UpdateDriver更新驱动失败，驱动缓存文件夹不存在");
                    return false;
                }

                string[] DriverTempCachePathDictry = Directory.GetDirectories(tempDriverPath);
                string[] DriverCachePathDictry = Directory.GetDirectories(appData);

                if (DriverTempCachePathDictry.Length == 0)
                {
                    Logger.Logger.GetLogger(this).Error("函数UpdateDriver更新驱动失败，rdp文件夹下没有其他文件夹，驱动下载失败");
                    return false;
                }

                // With an empty cache, every downloaded folder is moved in unchanged.
                if (DriverCachePathDictry.Length == 0)
                {
                    foreach (string dirpath in DriverTempCachePathDictry)
                    {
                        int filenameindex = dirpath.LastIndexOf("\\");
                        // The name keeps its leading backslash, so appending it to either root
                        // builds a child path, and EndsWith below only matches a whole final
                        // folder name.
                        string filename = dirpath.Substring(filenameindex);
                        Directory.Move(dirpath, appData + filename);
                    }
                    Directory.Delete(tempDriverPath, true);
                    return true;
                }

                foreach (string tempdriverdir in DriverTempCachePathDictry)
                {
                    int filenameindex = tempdriverdir.LastIndexOf("\\");
                    string filename = tempdriverdir.Substring(filenameindex);
                    // For ".lx" folders with a cached InkSign.md5, that file is moved into the
                    // download, replacing any downloaded one, before the swap.
                    if (filename.Contains(".lx") && File.Exists(appData + filename + "\\InkSign.md5"))
                    {
                        //保留缓存中已有的签名文件
                        if (File.Exists(tempDriverPath + filename + "\\InkSign.md5"))
                        {
                            File.Delete(tempDriverPath + filename + "\\InkSign.md5");
                        }
                        File.Move(appData + filename + "\\InkSign.md5", tempDriverPath + filename + "\\InkSign.md5");
                    }

                    // Set only when a same-named cached folder was deleted and replaced.
                    bool existflag = false;

                    foreach (string dirpath in DriverCachePathDictry)
                    {
                        // The cached folder with the same name is replaced.
                        if (dirpath.EndsWith(filename, StringComparison.OrdinalIgnoreCase))
                        {
                            try
                            {
                                //文件存在则删除已有的文件，并且交换名称
                                Directory.Delete(dirpath, true);
                                Directory.Move(tempdriverdir, dirpath);
                                existflag = true;
                                break;
                            }
                            catch (Exception err)
                            {
                                Logger.Logger.GetLogger(this).Error("函数UpdateDriver更新驱动失败", err);
                                return false;
                            }
                        }
                    }

                    // A downloaded folder with no cached counterpart is moved in as a new folder.
                    if (existflag == false)
                    {
                        Directory.Move(tempdriverdir, appData + filename);
                    }
                }
                Directory.Delete(tempDriverPath, true);
                return true;
            }
        }

        /// <summary>
        /// Writes the decrypted file next to the encrypted one, named without the last three
        /// characters, and keeps the ".lx" file. Returns false only when decryption reports
        /// failure.
        /// </summary>
        public bool UnEncryptionFiles(string infDriverPathWithLx)
        {
            lock (lockdata)
            {
                //解密驱动文件
                string driverUnEncryptionPath = infDriverPathWithLx.Substring(0, infDriverPathWithLx.Length - 3);
                if (!EnciphermentUtils.EnciphermentUtils.DecryptData(infDriverPathWithLx, driverUnEncryptionPath))
                {
                    Logger.Logger.GetLogger(this).Error("函数UnEncryptionFiles解密驱动文件失败");
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// An explicit static constructor stops the type from being marked beforefieldinit, so
        /// m_Operater is initialised when the type is first used.
        /// </summary>
        static Operater()
        {
        }

        /// <summary>
        /// Private, so instances come only from the static field and GetInstance. "x86" is the
        /// suffix used until a section header is seen.
        /// </summary>
        Operater()
        {
            dic = new Dictionary<string, string>();
            lockdata = new object();
            HIDlxmd5str = "x86";
        }

        /// <summary>
        /// Returns the shared instance. A new one is built only if the static field is null.
        /// </summary>
        public static Operater GetInstance()
        {
            if (m_Operater == null)
            {
                m_Operater = new Operater();
            }
            return m_Operater;
        }


    }
}
