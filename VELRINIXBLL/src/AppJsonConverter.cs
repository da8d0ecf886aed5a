/*
 * Turns a JSON document describing a download package and its apps into NewTask download tasks.
 * Init must run first: XFolder (the server base folder) and SavePath (the local storage root) are
 * static and shared by every caller, and Parse refuses to work while XFolder is empty. Parse
 * deserializes the document and passes each app entry to appInfo2AppTask. That method builds an
 * app task plus an optional icon task, and Parse sorts the results into matched, unmatched and
 * icon lists. Download URLs are joined by combineUrl, and local paths go through combineInside,
 * which throws when a path would leave its base folder; the per-app catch turns that into a log
 * entry instead of a failed parse.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Tools;

namespace VELRINIX.BLL
{
    /// <summary>
    /// APP类型json转化工具
    /// </summary>
    public class AppJsonConverter
    {
        /// <summary>
        /// APP临时文件存储位置
        /// </summary>
        public static string SavePath { get; set; }

        /// <summary>
        /// 服务器在下载包的地址
        /// </summary>
        public static string XFolder { get; set; }

        /// <summary>
        /// 初始化设置
        /// </summary>
        /// <param name="xfolder"></param>
        /// <param name="savePath"></param>
        public static void Init(string xfolder, string savePath)
        {
            XFolder = xfolder;
            SavePath = savePath;
        }

        #region 外能调用的函数
        /// <summary>
        /// 解析出应用的Json信息，保存下载文件信息
        /// </summary>
        /// <param name="appInfoJson">应用Json信息</param>
        /// <param name="appTaskList"></param>
        /// <param name="noMatchAppTaskList"></param>
        /// <param name="iconTaskList"></param>
        /// <param name="packageId"></param>
        /// <param name="packageExInfo"></param>
        /// <param name="error"></param>
        public static void Parse(string appInfoJson, out List<NewTask> appTaskList,
            out List<NewTask> noMatchAppTaskList, out List<NewTask> iconTaskList,
            out string packageId, out string packageExInfo, out string error)
        {
            // Every out value is reset first so each return path leaves it defined. On any failure
            // the three lists stay null rather than empty, which lets callers tell a failed parse
            // from an empty one.
            appTaskList = null;
            noMatchAppTaskList = null;
            iconTaskList = null;
            packageId = string.Empty;
            packageExInfo = string.Empty;
            if (string.IsNullOrEmpty(XFolder))
            {
                error = "未初始化服务器xfolder地址";
                return;
            }
            // error stays null only on the success path; each failure branch below overwrites it
            // before returning.
            error = null;

            // Results are collected in locals and copied to the out parameters only at the very
            // end, so a parse that fails halfway never hands back partial lists.
            List<NewTask> result = new List<NewTask>();
            List<NewTask> noMatchResult = new List<NewTask>();
            List<NewTask> iconTasks = new List<NewTask>();

            try
            {
                // Malformed JSON throws and lands in the catch below; a literal JSON null
                // deserializes to null and takes the last else branch.
                AppTaskJsonInfo appTaskJsonInfo = JsonConvert.DeserializeObject<AppTaskJsonInfo>(appInfoJson);

                if (appTaskJsonInfo != null)
                {
                    // A missing package section is not an error; packageId and packageExInfo then
                    // stay empty strings.
                    if (appTaskJsonInfo.dlPackageInfo != null)
                    {
                        packageId = appTaskJsonInfo.dlPackageInfo.id;
                        packageExInfo = appTaskJsonInfo.dlPackageInfo.exInfo;
                    }

                    if (appTaskJsonInfo.dlAppInfo != null)
                    {
                        List<AppInfo> appInfoList = appTaskJsonInfo.dlAppInfo;

                        foreach (AppInfo appInfo in appInfoList)
                        {
                            // Null array entries are skipped. A null appTask means conversion
                            // threw and was only logged, so that app is dropped without setting
                            // error.
                            if (appInfo != null)
                            {
                                NewTask appTask = null;
                                NewTask iconTask = null;
                                appInfo2AppTask(appInfo, out appTask, out iconTask);

                                if (appTask != null)
                                {
                                    // Icon tasks are kept only for matched apps. An unmatched
                                    // app's icon task is discarded, although the app task itself
                                    // still carries the icon fields that point to it.
                                    if (appTask.IsMatch)
                                    {
                                        result.Add(appTask);
                                        if (iconTask != null)
                                        {
                                            iconTasks.Add(iconTask);
                                        }
                                    }
                                    else
                                    {
                                        noMatchResult.Add(appTask);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // A document with a package section but no app list is reported as an
                        // error, yet packageId and packageExInfo keep the values already copied
                        // above.
                        error = "解析不出JSON信息,appInfoJson=" + appInfoJson;
                        return;
                    }
                }
                else
                {
                    error = "没有获取到应用信息,appInfoJson=" + appInfoJson;
                    return;
                }
            }
            catch (Exception ex)
            {
                // Both the exception text and the raw input go into error; the lists remain null.
                error = ex.ToString() + ", appInfoJson=" + appInfoJson;
                return;
            }

            appTaskList = result;
            noMatchAppTaskList = noMatchResult;
            iconTaskList = iconTasks;
        }
        #endregion// 外能调用的函数

        #region 内部函数
        /// <summary>
        /// 转化App类型的下载内容
        /// </summary>
        /// <param name="appInfo"></param>
        /// <param name="appTask"></param>
        /// <param name="iconTask"></param>
        private static void appInfo2AppTask(AppInfo appInfo,
            out NewTask appTask, out NewTask iconTask)
        {
            // An exception thrown before the app task is constructed leaves both outs null, and
            // Parse then drops the app.
            appTask = null;
            iconTask = null;

            try
            {
                // Only the exact string "1" counts as matched; null, "0" or "true" all give false.
                bool isMatch = (appInfo.match == "1");
                string filePath = string.Empty;
                string packageName = appInfo.appIdmark;
                string md5 = string.Empty;
                string savePath = string.Empty;
                string appUrl = appInfo.url;

                // A null url makes combineUrl throw, which the catch below logs.
                filePath = combineUrl(XFolder, appUrl);
                // Local file names come from md5, not the app name. For path
                // "apps/sub/game.apk.lx" and md5 "abc", extNmae is ".lx", orgExtName becomes
                // ".apk" and the file is "abc.apk.lx". A plain "apps/a.apk" gives "abc.apk". A
                // null path makes extNmae null, so Equals throws.
                string extNmae = Path.GetExtension(appInfo.path);
                string orgExtName = string.Empty;
                if (extNmae.Equals(".lx", StringComparison.OrdinalIgnoreCase))
                {
                    string filenameWithoutExtName = appInfo.path.Substring(0, appInfo.path.Length - extNmae.Length);
                    orgExtName = Path.GetExtension(filenameWithoutExtName);
                }

                if (!string.IsNullOrEmpty(appInfo.md5))
                {
                    md5 = appInfo.md5 + orgExtName + extNmae;
                }
                else
                {
                    // Apps without md5 are all named "undefined" plus their extensions, so two of
                    // them in the same directory with the same extension resolve to the same save
                    // path.
                    md5 = "undefined" + orgExtName + extNmae;
                }

                string subDirectory = Path.GetDirectoryName(appInfo.path);
                // Path.Combine would treat a rooted second part as absolute and drop SavePath, so
                // the leading separator is removed first. Only one separator is stripped.
                if (subDirectory.StartsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    subDirectory = subDirectory.Substring(1);
                }

                // Example: subDirectory "apps\sub" plus "abc.apk.lx" gives "apps\sub\abc.apk.lx"
                // under SavePath. Segments such as ".." that lead outside SavePath make
                // combineInside throw.
                string subPath = Path.Combine(subDirectory, md5);
                savePath = combineInside(SavePath, subPath);

                // The constructor receives the unmodified appInfo.md5, which may be null, not the
                // substituted file name built above.
                appTask = new NewTask(appInfo.taskId, appInfo.md5, filePath, savePath, false, NewTask.DownloadTaskType.Market);
                appTask.IsMatch = isMatch;
                appTask.TemplateId = appInfo.id;
                appTask.AppIdForOrder = appInfo.appid;
                appTask.TaskType = NewTask.DownloadTaskType.App;
                appTask.PriorityType = NewTask.DownloadPriorityType.Low;
                appTask.PackageName = packageName;
                appTask.Version = appInfo.version;
                appTask.Name = appInfo.appname;
                appTask.PhoneType = appInfo.phoneType;
                appTask.ResourceType = appInfo.resourceType;
                appTask.ExtraMessage = appInfo.exInfo;
                appTask.Size = appInfo.size;

                if (!string.IsNullOrEmpty(appInfo.iconUrl))
                {
                    // The icon id is the app task id plus "-icon", which keeps the two paired. All
                    // icons share one "icon" folder under SavePath, so taskId "t7" gives
                    // SavePath\icon\t7-icon.ico. The icon gets Higher priority, while the app gets
                    // Low.
                    string iconTaskId = appInfo.taskId + "-icon";
                    string iconMd5 = iconTaskId + ".ico";
                    string iconPath = Path.Combine(SavePath, "icon");
                    string iconPathAndMd5 = combineInside(iconPath, iconMd5);
                    iconTask = new NewTask(iconTaskId, "", appInfo.iconUrl, iconPathAndMd5, true, NewTask.DownloadTaskType.Market);
                    iconTask.TaskType = NewTask.DownloadTaskType.Icon;
                    iconTask.PriorityType = NewTask.DownloadPriorityType.Higher;

                    // TempFilePos is read from the icon task after it is constructed, so the app
                    // task can locate the icon's temporary file. IconRelativePath always uses a
                    // backslash, whatever the platform.
                    appTask.IconTempFilePos = iconTask.TempFilePos;
                    appTask.IconRelativePath = "icon\\" + iconMd5;
                    appTask.IconFilePath = iconPathAndMd5;
                    appTask.IconUrl = appInfo.iconUrl;
                    appTask.IconTaskId = iconTaskId;
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed; Parse then decides from whatever appTask
                // and iconTask hold.
                Logger.Logger.GetLogger(typeof(AppJsonConverter)).Error("转换APP信息出错", ex);
            }
        }

        /// <summary>
        /// 拼接本地路径，结果须位于基础目录之内
        /// </summary>
        private static string combineInside(string basePath, string relativePath)
        {
            // Compares fully resolved paths. With base "C:\data" and relative "..\x", full is
            // "C:\x", which does not start with "C:\data\", so it throws. The separator appended
            // to baseFull stops "C:\database" from passing as inside "C:\data". An empty base
            // resolves against the current directory, and the comparison ignores case.
            string combined = Path.Combine(basePath, relativePath);
            string baseFull = Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(combined);
            if (!full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidDataException("保存路径超出存储目录：" + relativePath);
            }
            // Returns the combined path rather than the resolved full path, so a relative SavePath
            // stays relative.
            return combined;
        }

        /// <summary>
        /// 拼接URL
        /// </summary>
        /// <param name="url1"></param>
        /// <param name="url2"></param>
        /// <returns></returns>
        private static string combineUrl(string url1, string url2)
        {
            string result = string.Empty;
            string url1Handled = url1;  // 缓存处理后的URL1
            string url2Handled = url2;  // 缓存处理后的URL2
            if (url1.EndsWith("/"))
            {
                url1Handled = url1.Substring(0, url1.Length - 1);
            }

            if (!url2.StartsWith("/"))
            {
                url2Handled = "/" + url2;
            }
            result = url1Handled + url2Handled;

            return result;
        }
        #endregion // 内部函数

        #region 内部类
        /// <summary>
        /// 解析的json信息
        /// </summary>
        private class AppTaskJsonInfo
        {
            /// <summary>
            /// 包信息
            /// </summary>
            public PackageInfo dlPackageInfo;
            /// <summary>
            /// 应用列表
            /// </summary>
            public List<AppInfo> dlAppInfo;
        }

        /// <summary>
        /// 应用信息
        /// </summary>
        private class AppInfo
        {
            #region 参数
            /// <summary>
            /// 应用ID
            /// </summary>
            public string id;
            /// <summary>
            /// app市场应用Id=？
            /// </summary>
            public string appid;
            /// <summary>
            /// 下载器任务Id，方便回调找到相应任务
            /// </summary>
            public string taskId;
            /// <summary>
            /// 固件适配手机型号
            /// </summary>
            public string phoneType;
            /// <summary>
            /// 资源类型
            /// </summary>
            public string resourceType;
            /// <summary>
            /// 应用名
            /// </summary>
            public string appname;
            /// <summary>
            /// 是否匹配
            /// </summary>
            public string match;
            /// <summary>
            /// 应用的md5
            /// </summary>
            public string md5;
            /// <summary>
            /// 应用包名
            /// </summary>
            public string appIdmark;
            /// <summary>
            /// 评分
            /// </summary>
            public string rate;
            /// <summary>
            /// 应用大小
            /// </summary>
            public string size;
            /// <summary>
            /// 下载URL
            /// </summary>
            public string url;
            /// <summary>
            /// 图标URL
            /// </summary>
            public string iconUrl;
            /// <summary>
            /// 版本
            /// </summary>
            public string version;
            /// <summary>
            /// 存储在服务器的相对路径
            /// </summary>
            public string path;
            /// <summary>
            /// 其他信息
            /// </summary>
            public string exInfo;
            #endregion
        }

        /// <summary>
        /// Carries the package-level id and extra info that Parse copies into packageId and
        /// packageExInfo.
        /// </summary>
        private class PackageInfo
        {
            #region 参数
            /// <summary>
            /// 应用ID
            /// </summary>
            public string id;
            /// <summary>
            /// 其他额外信息
            /// </summary>
            public string exInfo;
            #endregion
        }
        #endregion
    }
}
