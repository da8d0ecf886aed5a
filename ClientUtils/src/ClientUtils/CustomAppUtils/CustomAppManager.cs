/*
 * Copies Android (.apk) and iOS (.ipa) package files into a save directory under names built from
 * their MD5. It reads their metadata and icons through one shared AppInfoTool and wraps each
 * package in a high-priority file NewTask. The singleton lazily creates that tool once, and every
 * method uses it. Both AppToTask overloads do their work on a thread-pool thread and deliver the
 * task list to a callback, so nothing is ready when they return. GetAppInfo and GetAppIco are
 * synchronous: metadata is read first, then the icon is extracted into the same info object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Tools;
using Tools.AppInfoUtils;

namespace ClientUtils.CustomAppUtils
{
    /// <summary>
    /// 用户自定义App数据管理
    /// </summary>
    public class CustomAppManager
    {
        #region 对象，线程锁
        private static CustomAppManager sInstance;
        private static object sInstanceLock = new object();
        #endregion

        #region 基础数据
        private AppInfoTool mAppInfoTool;
        #endregion

        #region "对象实例化、初始化"
        public static CustomAppManager Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both passed the outer test from each
                // creating one.
                if (sInstance == null)
                {
                    lock (sInstanceLock)
                    {
                        if (sInstance == null)
                        {
                            sInstance = new CustomAppManager();
                        }
                    }
                }

                return sInstance;
            }
        }

        private CustomAppManager()
        {
            // The single metadata and icon reader used by every method of the singleton.
            mAppInfoTool = new AppInfoTool();
        }
        #endregion



        /// <summary>
        /// 转化为任务，仅文件复制
        /// </summary>
        /// <param name="appPathList"></param>
        /// <param name="appSaveDirPath"></param>
        /// <param name="callback"></param>
        public void AppToTask(List<String> appPathList, String appSaveDirPath, Action<List<NewTask>, Object> callback)
        {
            // The method returns at once; the callback, if given, is invoked later from the pool
            // thread, not the caller's thread.
            ThreadPool.QueueUserWorkItem(new WaitCallback((_) =>
            {
                // Holds only the most recent error text: a later failure overwrites an earlier
                // one, and it stays null when every file succeeds or is skipped.
                String exception = null;

                // One timestamp, to the second, serves the whole batch; the 1-based position
                // appended after it keeps ids distinct within the batch, because the timestamp
                // always has 14 digits.
                String now = DateTime.Now.ToString("yyyyMMddHHmmss");
                List<NewTask> tasks = new List<NewTask>();

                int number = 0;
                foreach (String appPath in appPathList)
                {
                    // Counts every entry, including empty or missing paths, so a task id reflects
                    // the file's position in appPathList.
                    number++;
                    if (!String.IsNullOrEmpty(appPath))
                    {
                        try
                        {
                            // A path that does not exist is skipped without a task and without
                            // error text.
                            if (File.Exists(appPath))
                            {
                                NewTask tmpTask = null;
                                ApkOrIpaInfo appInfo = null;

                                // The copy is named by content hash, so the same package imported
                                // from two places lands on one target file, which the overwriting
                                // copy replaces.
                                String pkgMd5 = MD5Helper.GetMd5OfFile(appPath);
                                String extension = Path.GetExtension(appPath);

                                //文件
                                String fileName = pkgMd5 + extension;
                                String filePath = Path.Combine(appSaveDirPath, fileName);
                                // Holds the full file name, extension included, and is what the
                                // icon extractors receive as their name argument.
                                String filenameWithoutExtension = fileName;
                                Directory.CreateDirectory(appSaveDirPath);
                                // The copy is made before the extension check, so a non-app file
                                // is still copied into appSaveDirPath although no task is made for
                                // it.
                                File.Copy(appPath, filePath, true);

                                //安卓应用处理
                                if (appPath.EndsWith(".apk", StringComparison.OrdinalIgnoreCase))
                                {
                                    // Metadata is read from the source path, not from the copy.
                                    appInfo = this.mAppInfoTool.Apk.GetApkInfo(appPath);
                                    if (appInfo != null)
                                    {
                                        String iconName = this.mAppInfoTool.Apk.ExtractApkIcon(appPath, appInfo.AppIcon, appSaveDirPath, filenameWithoutExtension);

                                        // For the third entry the id is the timestamp followed by
                                        // "3-android-app-import".
                                        String taskId = now + number + "-android-app-import";
                                        tmpTask = new NewTask(taskId, pkgMd5, "", filePath, false, NewTask.DownloadTaskType.File);
                                        tmpTask.PhoneType = "android";
                                        // A null icon result is stored as an empty string.
                                        tmpTask.IconFilePath = iconName ?? "";
                                    }
                                    else
                                    {
                                        // Unreadable metadata leaves tmpTask null, so no task is
                                        // added, while the copied file stays in the save
                                        // directory.
                                        exception = "获取应用信息出错";
                                    }
                                }
                                else if (appPath.EndsWith(".ipa", StringComparison.OrdinalIgnoreCase))
                                {
                                    appInfo = this.mAppInfoTool.Ipa.GetIpaInfo(appPath);
                                    if (appInfo != null)
                                    {
                                        String iconName = this.mAppInfoTool.Ipa.ExtractIpaIcon(appPath, appInfo.AppIcon, appSaveDirPath, filenameWithoutExtension);

                                        String taskId = now + number + "-iphone-app-import";
                                        tmpTask = new NewTask(taskId, pkgMd5, "", filePath, false, NewTask.DownloadTaskType.File);
                                        tmpTask.PhoneType = "iphone";
                                        tmpTask.IconFilePath = iconName ?? "";
                                    }
                                    else
                                    {
                                        exception = "获取应用信息出错";
                                    }
                                }
                                else
                                {
                                    Logger.Logger.GetLogger(this).Info("导入的是非App扩展名的文件。文件路径为:" + appPath);
                                }

                                //应用到任务的类型转换
                                if (tmpTask != null)
                                {
                                    // Fields set identically for both platforms once a task
                                    // exists.
                                    tmpTask.IsMatch = true;
                                    tmpTask.TemplateId = "";
                                    tmpTask.AppIdForOrder = "";
                                    tmpTask.TaskType = NewTask.DownloadTaskType.File;
                                    tmpTask.PriorityType = NewTask.DownloadPriorityType.High;
                                    // appInfo is non-null here, because tmpTask is only created
                                    // after appInfo was read successfully.
                                    tmpTask.PackageName = appInfo.PackageName;
                                    tmpTask.Version = appInfo.AppVersion;
                                    tmpTask.Name = appInfo.AppName;
                                    tmpTask.ResourceType = "app";
                                    tmpTask.ExtraMessage = "";
                                    // Byte length of the source file, as a decimal string.
                                    tmpTask.Size = new FileInfo(appPath).Length + "";

                                    tasks.Add(tmpTask);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // A hashing, copy or parsing failure ends work on this file only; the
                            // loop goes on with the next path.
                            exception = "获取应用信息出错";

                            Logger.Logger.GetLogger(this).Error("导入App异常,app路径为：" + appPath, e);
                        }
                    }
                }

                // The callback receives the tasks built so far, possibly an empty list, with the
                // error text as the second argument.
                if (callback != null)
                {
                    callback(tasks, exception);
                }
            }));
        }



        /// <summary>
        /// 获取App信息
        /// </summary>
        /// <param name="appPath"></param>
        /// <returns></returns>
        public ApkOrIpaInfo GetAppInfo(String appPath)
        {
            // Dispatches on the extension, ignoring case; any other extension returns null.
            // appPath must not be null.
            ApkOrIpaInfo appInfo = null;

            if (appPath.EndsWith(".apk", StringComparison.OrdinalIgnoreCase))
            {
                //Android应用处理
                appInfo = this.mAppInfoTool.Apk.GetApkInfo(appPath);
            }
            else if (appPath.EndsWith(".ipa", StringComparison.OrdinalIgnoreCase))
            {
                //IOS应用处理
                appInfo = this.mAppInfoTool.Ipa.GetIpaInfo(appPath);
            }

            return appInfo;
        }

        /// <summary>
        /// 提取App图标
        /// </summary>
        /// <param name="appInfo"></param>
        /// <param name="appSaveDirPath"></param>
        /// <returns></returns>
        public ApkOrIpaInfo GetAppIco(ref ApkOrIpaInfo appInfo, String appSaveDirPath)
        {
            // appInfo.ApkOrIpaPath must name an existing package. appInfo.AppIcon is passed to the
            // extractor and then overwritten with its return value, and the same object is
            // returned.
            String appPath = appInfo.ApkOrIpaPath;

            //文件
            Directory.CreateDirectory(appSaveDirPath);

            String pkgMd5 = MD5Helper.GetMd5OfFile(appPath);
            String extension = Path.GetExtension(appPath);

            // Same MD5-based name the list AppToTask uses for its copy, so the icon is named after
            // the package content.
            String fileName = pkgMd5 + extension;
            String filenameWithoutExtension = fileName;

            //安卓应用处理
            if (appPath.EndsWith(".apk", StringComparison.OrdinalIgnoreCase))
            {
                appInfo.AppIcon = this.mAppInfoTool.Apk.ExtractApkIcon(appInfo.ApkOrIpaPath, appInfo.AppIcon, appSaveDirPath, filenameWithoutExtension);
            }
            else if (appPath.EndsWith(".ipa", StringComparison.OrdinalIgnoreCase))
            {
                appInfo.AppIcon = this.mAppInfoTool.Ipa.ExtractIpaIcon(appPath, appInfo.AppIcon, appSaveDirPath, filenameWithoutExtension);
            }

            return appInfo;
        }

        /// <summary>
        /// 转化为可用任务（加了回调）
        /// </summary>
        /// <param name="appInfo"></param>
        /// <param name="appSaveDirPath"></param>
        /// <param name="callback"></param>
        public void AppToTask(ApkOrIpaInfo appInfo, String appSaveDirPath, Action<List<NewTask>> callback)
        {
            // Single-package variant that reuses the caller's appInfo instead of reading metadata
            // again. It never overwrites an existing copy and reports no error text.
            ThreadPool.QueueUserWorkItem(new WaitCallback((_) =>
            {
                String now = DateTime.Now.ToString("yyyyMMddHHmmss");
                List<NewTask> tasks = new List<NewTask>();

                // A null appInfo or an empty path skips all work; the callback still gets an empty
                // list.
                String appPath = appInfo != null ? appInfo.ApkOrIpaPath : null;
                if (!String.IsNullOrEmpty(appPath))
                {
                    try
                    {
                        if (File.Exists(appPath))
                        {
                            NewTask tmpTask = null;

                            String pkgMd5 = MD5Helper.GetMd5OfFile(appPath);
                            String extension = Path.GetExtension(appPath);

                            //文件
                            String fileName = pkgMd5 + extension;
                            String filePath = Path.Combine(appSaveDirPath, fileName);
                            // If a copy with that MD5 name already exists, a GUID is appended, as
                            // md5_guid.apk, so the earlier copy and its icon stay untouched.
                            if (File.Exists(filePath))
                            {
                                String uuid = Guid.NewGuid().ToString();
                                fileName = pkgMd5 + "_" + uuid + extension;
                                filePath = Path.Combine(appSaveDirPath, fileName);
                            }

                            String filenameWithoutExtension = fileName;
                            Directory.CreateDirectory(appSaveDirPath);
                            File.Copy(appPath, filePath, true);

                            //安卓应用处理
                            if (appPath.EndsWith(".apk", StringComparison.OrdinalIgnoreCase))
                            {
                                if (appInfo != null)
                                {
                                    String iconName = this.mAppInfoTool.Apk.ExtractApkIcon(appPath, appInfo.AppIcon, appSaveDirPath, filenameWithoutExtension);

                                    // The position is fixed at 1, giving ids shaped like the first
                                    // entry of a list import.
                                    String taskId = now + 1 + "-android-app-import";
                                    tmpTask = new NewTask(taskId, pkgMd5, "", filePath, false, NewTask.DownloadTaskType.File);
                                    tmpTask.PhoneType = "android";
                                    tmpTask.IconFilePath = iconName ?? "";
                                }
                            }
                            else if (appPath.EndsWith(".ipa", StringComparison.OrdinalIgnoreCase))
                            {
                                if (appInfo != null)
                                {
                                    String iconName = this.mAppInfoTool.Ipa.ExtractIpaIcon(appPath, appInfo.AppIcon, appSaveDirPath, filenameWithoutExtension);

                                    String taskId = now + 1 + "-iphone-app-import";
                                    tmpTask = new NewTask(taskId, pkgMd5, "", filePath, false, NewTask.DownloadTaskType.File);
                                    tmpTask.PhoneType = "iphone";
                                    tmpTask.IconFilePath = iconName ?? "";
                                }
                            }
                            else
                            {
                                Logger.Logger.GetLogger(this).Info("导入的是非App扩展名的文件。文件路径为:" + appPath);
                            }

                            //应用到任务的类型转换
                            if (tmpTask != null)
                            {
                                tmpTask.IsMatch = true;
                                tmpTask.TemplateId = "";
                                tmpTask.AppIdForOrder = "";
                                tmpTask.TaskType = NewTask.DownloadTaskType.File;
                                tmpTask.PriorityType = NewTask.DownloadPriorityType.High;
                                // Values come from the caller's appInfo as passed in, not re-read
                                // from the package.
                                tmpTask.PackageName = appInfo.PackageName;
                                tmpTask.Version = appInfo.AppVersion;
                                tmpTask.Name = appInfo.AppName;
                                tmpTask.ResourceType = "app";
                                tmpTask.ExtraMessage = "";
                                tmpTask.Size = new FileInfo(appPath).Length + "";

                                tasks.Add(tmpTask);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Failures are only logged; the callback still runs, with an empty list.
                        Logger.Logger.GetLogger(this).Error("导入App异常,app路径为：" + appPath, e);
                    }
                }

                if (callback != null)
                {
                    callback(tasks);
                }
            }));
        }
    }
}
