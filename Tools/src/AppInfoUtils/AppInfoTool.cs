using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Tools.AppInfoUtils
{
    /// <summary>
    /// 读取安装包信息、提取图标：Apk 处理安卓安装包，Ipa 处理苹果安装包
    /// </summary>
    public class AppInfoTool
    {
        public AppInfoTool()
        {
            Apk = new ApkTool();
            Ipa = new IpaTool();
        }

        public ApkTool Apk { get; private set; }

        public IpaTool Ipa { get; private set; }

        /// <summary>
        /// 把包内的图标条目保存为 saveDir 下的 fileNameBase 加图标扩展名；返回保存的路径，没有该条目或失败时返回 null
        /// </summary>
        internal static string ExtractEntry(string packagePath, string iconEntry, string saveDir, string fileNameBase, object logOwner)
        {
            if (string.IsNullOrEmpty(iconEntry))
            {
                return null;
            }
            return SaveEntry(packagePath, iconEntry, Path.Combine(saveDir, fileNameBase + Path.GetExtension(iconEntry)), logOwner);
        }

        /// <summary>
        /// 把包内的条目保存到 savePath（其目录不存在时新建）；返回 savePath，没有该条目或失败时返回 null
        /// </summary>
        internal static string SaveEntry(string packagePath, string entryName, string savePath, object logOwner)
        {
            try
            {
                using (ZipReader zip = new ZipReader(packagePath))
                {
                    byte[] data = zip.Read(entryName);
                    if (data == null)
                    {
                        Logger.Logger.GetLogger(logOwner).Info("安装包中没有图标 " + entryName + "：" + packagePath);
                        return null;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(savePath)));
                    File.WriteAllBytes(savePath, data);
                    return savePath;
                }
            }
            catch (Exception e)
            {
                Logger.Logger.GetLogger(logOwner).Error("提取图标失败 " + packagePath, e);
                return null;
            }
        }

        /// <summary>
        /// 图标的保存路径：iconPath 是已有目录时，存为其中的安装包名加图标扩展名
        /// </summary>
        internal static string IconSavePath(string packagePath, string iconEntry, string iconPath)
        {
            if (Directory.Exists(iconPath))
            {
                return Path.Combine(iconPath, Path.GetFileNameWithoutExtension(packagePath) + Path.GetExtension(iconEntry));
            }
            return iconPath;
        }
    }

    /// <summary>
    /// 安卓安装包：读二进制 AndroidManifest.xml 的 package、versionName 和 application 的 label、icon，
    /// 资源引用经 resources.arsc 解析
    /// </summary>
    public class ApkTool
    {
        private const uint ATTR_LABEL = 0x01010001;
        private const uint ATTR_ICON = 0x01010002;
        private const uint ATTR_VERSION_NAME = 0x0101021c;

        /// <summary>
        /// 读取 apk 信息；不是有效的 apk 时返回 null
        /// </summary>
        public ApkOrIpaInfo GetApkInfo(string apkPath)
        {
            try
            {
                using (ZipReader zip = new ZipReader(apkPath))
                {
                    List<AndroidBinaryXml.Element> elements = AndroidBinaryXml.Parse(zip.Read("AndroidManifest.xml"));
                    AndroidResourceTable table = null;
                    if (zip.Contains("resources.arsc"))
                    {
                        table = new AndroidResourceTable(zip.Read("resources.arsc"));
                    }
                    ApkOrIpaInfo info = new ApkOrIpaInfo();
                    info.ApkOrIpaPath = apkPath;
                    foreach (AndroidBinaryXml.Element element in elements)
                    {
                        if (element.Name == "manifest")
                        {
                            info.PackageName = valueOf(element.Find(0, "package"), table, false);
                            info.AppVersion = valueOf(element.Find(ATTR_VERSION_NAME, "versionName"), table, false);
                        }
                        else if (element.Name == "application")
                        {
                            info.AppName = valueOf(element.Find(ATTR_LABEL, "label"), table, false);
                            info.AppIcon = valueOf(element.Find(ATTR_ICON, "icon"), table, true);
                            break;
                        }
                    }
                    if (string.IsNullOrEmpty(info.PackageName))
                    {
                        Logger.Logger.GetLogger(this).Error("apk 清单中没有包名：" + apkPath);
                        return null;
                    }
                    return info;
                }
            }
            catch (Exception e)
            {
                Logger.Logger.GetLogger(this).Error("读取 apk 信息失败：" + apkPath, e);
                return null;
            }
        }

        /// <summary>
        /// 在线程池中读取 apk 信息，结果（失败时为 null）交给 callBack
        /// </summary>
        public void GetApkInfo(string apkPath, Action<ApkOrIpaInfo> callBack)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                ApkOrIpaInfo info = GetApkInfo(apkPath);
                if (callBack != null)
                {
                    callBack(info);
                }
            });
        }

        /// <summary>
        /// 把 apk 中的图标（iconEntry 为包内路径）保存为 saveDir 下的 fileNameBase 加图标扩展名；返回图标文件路径，失败时返回 null
        /// </summary>
        public string ExtractApkIcon(string apkPath, string iconEntry, string saveDir, string fileNameBase)
        {
            return AppInfoTool.ExtractEntry(apkPath, iconEntry, saveDir, fileNameBase, this);
        }

        /// <summary>
        /// 在线程池中把 apk 的图标保存到 icoPath（文件路径，或已有目录），保存的路径（失败时为 null）交给 callBack
        /// </summary>
        public void GetApkIcon(string apkPath, string icoPath, Action<string> callBack)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                string result = null;
                ApkOrIpaInfo info = GetApkInfo(apkPath);
                if (info != null && !string.IsNullOrEmpty(info.AppIcon))
                {
                    result = AppInfoTool.SaveEntry(apkPath, info.AppIcon, AppInfoTool.IconSavePath(apkPath, info.AppIcon, icoPath), this);
                }
                if (callBack != null)
                {
                    callBack(result);
                }
            });
        }

        /// <summary>
        /// 属性的值：字符串直接给出，资源引用经资源表解析（isFile 时取文件路径）；无法解析的引用给出 null
        /// </summary>
        private static string valueOf(AndroidBinaryXml.Attribute attribute, AndroidResourceTable table, bool isFile)
        {
            if (attribute == null)
            {
                return null;
            }
            if (attribute.StringValue == null && attribute.DataType == AndroidBinaryXml.TYPE_REFERENCE)
            {
                if (table == null)
                {
                    return null;
                }
                return isFile ? table.ResolveFile(attribute.Data) : table.ResolveString(attribute.Data);
            }
            return attribute.ToString();
        }
    }

    /// <summary>
    /// 苹果安装包：读 Payload/*.app/Info.plist（XML 或二进制）的 CFBundleIdentifier、CFBundleShortVersionString、
    /// CFBundleDisplayName 和图标文件名
    /// </summary>
    public class IpaTool
    {
        /// <summary>
        /// 读取 ipa 信息；不是有效的 ipa 时返回 null
        /// </summary>
        public ApkOrIpaInfo GetIpaInfo(string ipaPath)
        {
            try
            {
                using (ZipReader zip = new ZipReader(ipaPath))
                {
                    string plistEntry = null;
                    foreach (string name in zip.EntryNames)
                    {
                        string[] parts = name.Split('/');
                        if (parts.Length == 3 && parts[0] == "Payload" && parts[1].EndsWith(".app", StringComparison.OrdinalIgnoreCase) && parts[2] == "Info.plist")
                        {
                            plistEntry = name;
                            break;
                        }
                    }
                    if (plistEntry == null)
                    {
                        Logger.Logger.GetLogger(this).Error("ipa 中没有 Info.plist：" + ipaPath);
                        return null;
                    }
                    Dictionary<string, object> plist = PropertyList.Parse(zip.Read(plistEntry)) as Dictionary<string, object>;
                    if (plist == null)
                    {
                        Logger.Logger.GetLogger(this).Error("ipa 的 Info.plist 无效：" + ipaPath);
                        return null;
                    }
                    ApkOrIpaInfo info = new ApkOrIpaInfo();
                    info.ApkOrIpaPath = ipaPath;
                    info.PackageName = stringOf(plist, "CFBundleIdentifier");
                    info.AppVersion = stringOf(plist, "CFBundleShortVersionString") ?? stringOf(plist, "CFBundleVersion");
                    info.AppName = stringOf(plist, "CFBundleDisplayName") ?? stringOf(plist, "CFBundleName");
                    info.AppIcon = findIcon(zip, plistEntry.Substring(0, plistEntry.Length - "Info.plist".Length), plist);
                    if (string.IsNullOrEmpty(info.PackageName))
                    {
                        Logger.Logger.GetLogger(this).Error("ipa 的 Info.plist 中没有 CFBundleIdentifier：" + ipaPath);
                        return null;
                    }
                    return info;
                }
            }
            catch (Exception e)
            {
                Logger.Logger.GetLogger(this).Error("读取 ipa 信息失败：" + ipaPath, e);
                return null;
            }
        }

        /// <summary>
        /// 在线程池中读取 ipa 信息，结果（失败时为 null）交给 callBack
        /// </summary>
        public void GetIpaInfo(string ipaPath, Action<ApkOrIpaInfo> callBack)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                ApkOrIpaInfo info = GetIpaInfo(ipaPath);
                if (callBack != null)
                {
                    callBack(info);
                }
            });
        }

        /// <summary>
        /// 把 ipa 中的图标（iconEntry 为包内路径）保存为 saveDir 下的 fileNameBase 加图标扩展名；返回图标文件路径，失败时返回 null。
        /// 图标按包内原样保存（苹果压缩过的 png 不作转换）
        /// </summary>
        public string ExtractIpaIcon(string ipaPath, string iconEntry, string saveDir, string fileNameBase)
        {
            return AppInfoTool.ExtractEntry(ipaPath, iconEntry, saveDir, fileNameBase, this);
        }

        /// <summary>
        /// 在线程池中把 ipa 的图标保存到 icoPath（文件路径，或已有目录），保存的路径（失败时为 null）交给 callBack
        /// </summary>
        public void GetIpaIcon(string ipaPath, string icoPath, Action<string> callBack)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                string result = null;
                ApkOrIpaInfo info = GetIpaInfo(ipaPath);
                if (info != null && !string.IsNullOrEmpty(info.AppIcon))
                {
                    result = AppInfoTool.SaveEntry(ipaPath, info.AppIcon, AppInfoTool.IconSavePath(ipaPath, info.AppIcon, icoPath), this);
                }
                if (callBack != null)
                {
                    callBack(result);
                }
            });
        }

        private static string stringOf(Dictionary<string, object> dict, string key)
        {
            object value;
            return dict.TryGetValue(key, out value) && value is string && ((string)value).Length > 0 ? (string)value : null;
        }

        /// <summary>
        /// 图标在包内的路径：Info.plist 列出的图标名（CFBundleIcons 的 CFBundlePrimaryIcon、CFBundleIconFiles、CFBundleIconFile）
        /// 在 .app 目录中对应的 png 文件里最大的一个；没有时为 null
        /// </summary>
        private static string findIcon(ZipReader zip, string appDir, Dictionary<string, object> plist)
        {
            List<string> names = new List<string>();
            object icons;
            object primary;
            if (plist.TryGetValue("CFBundleIcons", out icons) && icons is Dictionary<string, object>
                && ((Dictionary<string, object>)icons).TryGetValue("CFBundlePrimaryIcon", out primary) && primary is Dictionary<string, object>)
            {
                addNames(names, (Dictionary<string, object>)primary, "CFBundleIconFiles");
            }
            addNames(names, plist, "CFBundleIconFiles");
            addNames(names, plist, "CFBundleIconFile");
            string best = null;
            foreach (string entry in zip.EntryNames)
            {
                if (!entry.StartsWith(appDir, StringComparison.Ordinal) || entry.IndexOf('/', appDir.Length) >= 0
                    || !entry.EndsWith(".png", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                string fileName = entry.Substring(appDir.Length);
                foreach (string name in names)
                {
                    string baseName = name.EndsWith(".png", StringComparison.OrdinalIgnoreCase) ? name.Substring(0, name.Length - 4) : name;
                    if (fileName.StartsWith(baseName, StringComparison.Ordinal) && (best == null || zip.GetSize(entry) > zip.GetSize(best)))
                    {
                        best = entry;
                    }
                }
            }
            return best;
        }

        private static void addNames(List<string> names, Dictionary<string, object> dict, string key)
        {
            object value;
            if (!dict.TryGetValue(key, out value))
            {
                return;
            }
            if (value is string && ((string)value).Length > 0)
            {
                names.Add((string)value);
            }
            else if (value is List<object>)
            {
                foreach (object name in (List<object>)value)
                {
                    if (name is string && ((string)name).Length > 0)
                    {
                        names.Add((string)name);
                    }
                }
            }
        }
    }
}
