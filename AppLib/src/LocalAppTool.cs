/*
 * Manages APK files kept under one app root directory: it scans that root for apps, converts
 * between relative and full paths, checks a downloaded file against an MD5, and deletes apps with
 * their side files. The root is a static path that every method reads; it starts as an "app"
 * folder under the parent of the directory name of the process's base directory, and
 * SetAppRootPath replaces it. GetAppRootDirectoryInfo caches its result on first call, so the root
 * should be set before that call. Scanning and the folder-emptiness check both go through
 * DirScanner.scan, whose callback returns whether to keep scanning.
 */
using AppLib;
using Logger;
using System;
using System.Collections.Generic;
using System.IO;
using Tools;

namespace AppLib
{
    /// <summary>
    /// 本地应用辅助工具
    /// </summary>
    public class LocalAppTool
    {
        /// <summary>
        /// 本地app的root路径
        /// </summary>
        private static string APP_ROOT_PATH = Path.Combine(Directory.GetParent(Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory)).FullName, "app");

        /// <summary>
        /// 配置app的根路径
        /// </summary>
        /// <param name="appRootPath"></param>
        public static void SetAppRootPath(string appRootPath)
        {
            // Only the path is replaced: a DirectoryInfo already cached by GetAppRootDirectoryInfo
            // keeps pointing at the previous root.
            LocalAppTool.APP_ROOT_PATH = appRootPath;
        }

        /// <summary>
        /// 扫描本地app目录
        /// </summary>
        /// <returns></returns>
        public static List<App> GetLocalApps()
        {
            var rootDir = LocalAppTool.APP_ROOT_PATH;
            if (!Directory.Exists(rootDir))
            {
                // A missing root yields an empty list rather than an exception.
                return new List<App>();
            }

            var result = new List<App>();

            DirectoryInfo folder = new DirectoryInfo(rootDir);
            // Each reported file becomes an App with a null id and a rate of -1; files for which
            // CreateApp returns null are left out of the result.
            scaneApks(folder, new OnFindApkHandler((apkPath) =>
            {
                var app = App.CreateApp(apkPath, null, -1);
                if (app != null)
                {
                    result.Add(app);
                }
            }));

            return result;
        }

        private delegate void OnFindApkHandler(string apkPath);
        private static void scaneApks(DirectoryInfo folder, OnFindApkHandler onFindApkHandler)
        {
            DirScanner.scan(folder, new DirScanner.OnFileFoundAndIsToGoOn((filePath) =>
            {
                // The callback returns true for every file, so the whole tree is always scanned.
                if (filePath.EndsWith(".apk"))
                {
                    onFindApkHandler(filePath);
                }
                else if (filePath.EndsWith(".apk.part"))
                {
                    // Drops ".part", leaving the path of the finished ".apk", which is then
                    // checked with File.Exists before the partial file is reported.
                    var downloadedApkPath = filePath.Substring(0, filePath.Length - ".part".Length);
                    // A partial download is listed only when its finished file is absent, so a
                    // completed app is not listed twice: with "a.apk" and "a.apk.part" both
                    // present, only "a.apk" is reported, through the branch above.
                    if (!File.Exists(downloadedApkPath))
                    {
                        onFindApkHandler(filePath);
                    }
                }
                return true;
            }));
        }

        /// <summary>
        /// app根路径
        /// </summary>
        /// <returns></returns>
        public static string GetAppRootPath()
        {
            return LocalAppTool.APP_ROOT_PATH;
        }

        /// <summary>
        /// Cached DirectoryInfo for the root, built lazily by GetAppRootDirectoryInfo.
        /// </summary>
        private static DirectoryInfo directoryInfo = null;

        /// <summary>
        /// 获取apk应用的目录
        /// </summary>
        /// <returns>DirectoryInfo</returns>
        public static DirectoryInfo GetAppRootDirectoryInfo()
        {
            // Built only once, from whatever root is set at the first call, and reused after that.
            if (directoryInfo == null)
            {
                directoryInfo = new DirectoryInfo(LocalAppTool.APP_ROOT_PATH);
            }
            return directoryInfo;
        }

        /// <summary>
        /// 获取app根路径下的相对路径。
        /// </summary>
        /// <param name="path">需要获取相对路径的路径</param>
        /// <returns>返回拆分后的路径</returns>
        public static string GetRelativePathUnderAppRootPath(string path)
        {
            return GetRelativePath(APP_ROOT_PATH, path);
        }

        /// <summary>
        /// 获取规定根路径下的相对路径
        /// </summary>
        /// <param name="rootPath">根路径</param>
        /// <param name="path">需要获取相对路径的路径</param>
        /// <returns>返回拆分后的路径</returns>
        public static string GetRelativePath(string rootPath, string path)
        {
            //d:\\temp\\app\\landlord_*.apk
            string d1 = new DirectoryInfo(rootPath).FullName;
            // Walks upward from the full path, prepending one name per step, until it reaches the
            // root or the volume root. Example: root d:\temp\app and path d:\temp\app\g\a.apk give
            // "a.apk", then "g\a.apk", and the next parent equals the root, so "g\a.apk" is
            // returned. For a path outside the root, the walk stops at the volume root and null is
            // returned. Directory names are compared with ==, which is case-sensitive.
            string d2 = new DirectoryInfo(path).FullName;

            //d:\\
            string vol = Path.GetPathRoot(d2);

            string result = string.Empty;
            string current = d2;
            bool foundD1 = false;
            while (true)
            {
                result = Path.Combine(Path.GetFileName(current), result);
                current = Path.GetDirectoryName(current);

                if (current == d1)
                {
                    foundD1 = true;
                    break;
                }
                else
                {
                    if (current == vol)
                    {
                        break;
                    }
                }
            }

            if (foundD1)
            {
                return result;
            }

            return null;
        }

        /// <summary>
        /// 获取apk应用本地全路径
        /// </summary>
        /// <param name="relativePath">相对路径</param>
        /// <returns>返回应用全路径</returns>
        public static string GetDownloadPath(string relativePath)
        {
            // Only one leading separator is stripped. Path.Combine discards the first argument
            // when the second is rooted, so without this step "/x.apk" would not resolve under the
            // root.
            if (relativePath.StartsWith("/"))
            {
                relativePath = relativePath.Substring(1);
            }
            else if (relativePath.StartsWith("\\"))
            {
                relativePath = relativePath.Substring(1);
            }

            // GetFullPath resolves "..", so an input such as "..\x.apk" lands outside the root and
            // is rejected below.
            var fullPath = Path.GetFullPath(Path.Combine(APP_ROOT_PATH, relativePath));
            if (!IsUnderAppRootPath(fullPath))
            {
                throw new ArgumentException(string.Format("路径不在app根路径下。relativePath={0}", relativePath), "relativePath");
            }

            return fullPath;
        }

        private static bool IsUnderAppRootPath(string fullPath)
        {
            // Trailing separators are removed from both paths, so the root with or without a
            // trailing slash matches itself; case is ignored.
            var root = Path.GetFullPath(APP_ROOT_PATH).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            if (string.Equals(fullPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar), root, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            // The separator is appended so that a sibling such as "app2\x.apk" does not pass as
            // lying under a root named "app".
            return fullPath.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 获取已经下载的本地应用
        /// </summary>
        /// <param name="relativePath">相对路径</param>
        /// <param name="md5">应用的MD5值</param>
        /// <param name="id">应用id</param>
        /// <param name="rate">应用推荐值</param>
        /// <returns></returns>
        public static App FetchLocalApp(string relativePath, string md5, string id, double rate)
        {
            // Throws ArgumentException for a path outside the root. Returns null if the file is
            // missing or its MD5 differs from the given value; that comparison is an exact string
            // match, so letter case matters.
            var localPath = GetDownloadPath(relativePath);
            if (!File.Exists(localPath))
            {
                return null;
            }

            var localMd5 = MD5Helper.GetMd5OfFile(localPath);
            if (localMd5 != md5)
            {
                return null;
            }

            App app = App.CreateApp(localPath, id, rate);
            return app;
        }

        /// <summary>
        /// 删除所有下载的本地应用
        /// </summary>
        /// <param name="apps">要删除的apk信息，包含磁盘上下载的路径</param>
        public static void DeleteLocalApp(List<App> apps)
        {
            if (Debug.isAutoTest)
            {
                //目前的自动化case，必须依赖之前下载的应用，所以此处不能删除之前自动化case所下载的应用
                return;
            }

            // These locals are reassigned for each app in the loop.
            string apkDir = null;
            string apkFileNameWitoutExt = null;
            string apkZipFilePath = null;
            string apkExtractDir = null;

            foreach (var appInfo in apps)
            {
                try
                {
                    string apkPath = appInfo.GetApkPath();

                    // For d:\app\g\a.apk, the code also removes d:\app\g\a.zip and the whole
                    // d:\app\g\a.zip.extract tree if they exist.
                    File.Delete(apkPath);
                    apkDir = Path.GetDirectoryName(apkPath);

                    apkFileNameWitoutExt = Path.Combine(apkDir, Path.GetFileNameWithoutExtension(apkPath));

                    apkZipFilePath = apkFileNameWitoutExt + ".zip";
                    if (File.Exists(apkZipFilePath))
                    {
                        File.Delete(apkZipFilePath);
                    }

                    apkExtractDir = apkFileNameWitoutExt + ".zip.extract";
                    if (Directory.Exists(apkExtractDir))
                    {
                        Directory.Delete(apkExtractDir, true);
                    }

                    // The folder is removed non-recursively, and only after the scan finds no .apk
                    // or .apk.part left in it. An IOException from any step is logged, and the
                    // loop moves on to the next app. Exceptions of other types are not caught.
                    if (isDirOKToDelete(apkDir))
                    {
                        Directory.Delete(apkDir);
                    }
                }
                catch (IOException ex)
                {
                    Logger.Logger.GetLogger(typeof(LocalAppTool)).Error(string.Format("不删除应用。appPath={0}", appInfo.GetApkPath()), ex);
                }
            }

        }

        /// <summary>
        /// 检测parentPath下的文件是否都可以被删除
        /// </summary>
        /// <param name="parentPath"></param>
        /// <returns></returns>
        public static bool isDirOKToDelete(string parentPath)
        {
            // A plain prefix test on the raw root string; folders outside the root are never
            // reported as deletable.
            if (!parentPath.StartsWith(APP_ROOT_PATH))
            {
                return false;
            }

            bool result = true;
            // The scan stops at the first .apk or .apk.part found by returning false; every other
            // file lets it continue.
            DirScanner.scan(parentPath, new DirScanner.OnFileFoundAndIsToGoOn((filePath) =>
            {
                if (filePath.EndsWith(".apk") || filePath.EndsWith(".apk.part"))
                {
                    result = false;
                    return false;
                }
                return true;
            }));

            return result;
        }
    }
}
