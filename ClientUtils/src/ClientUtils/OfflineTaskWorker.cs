/*
 * A single shared cache of locally saved apps is read through LocalAppTool from the folder set in
 * SavePath. LoadLocalApps rebuilds the cache, keeping only apps with an Id and an apk path. The
 * lookup methods return new App copies whose Path comes from GetApkPath, so callers cannot change
 * cached entries. GetOfflineAppList passes straight through to OfflineAppUtils.
 */
using System;
using System.Collections.Generic;
using AppLib;

namespace ClientUtils
{
    class OfflineTaskWorker
    {
        private static OfflineTaskWorker sInstance;
        private static object sInstanceLock = new object();

        private string mSavePath;
        public string SavePath
        {
            get { return mSavePath; }
            set
            {
                mSavePath = value;
                // Also moves LocalAppTool's root, so the next GetLocalApps call reads from this
                // folder.
                LocalAppTool.SetAppRootPath(mSavePath);
            }
        }

        /// <summary>
        /// Serves both as the cache and as the lock object for reading and filling it.
        /// </summary>
        private List<App> mOfflineAppList = new List<App>();

        private OfflineTaskWorker()
        {
        }

        /// <summary>
        /// Takes the lock on every call, not only the first.
        /// </summary>
        public static OfflineTaskWorker GetInstance()
        {
            lock (sInstanceLock)
            {
                if (sInstance == null)
                {
                    sInstance = new OfflineTaskWorker();
                }
            }
            return sInstance;
        }

        public void LoadLocalApps()
        {
            // With no save path set, the existing list is left untouched.
            if (!string.IsNullOrEmpty(mSavePath))
            {
                mOfflineAppList.Clear();
                var appList = LocalAppTool.GetLocalApps();
                string apkPath;
                lock (mOfflineAppList)
                {
                    foreach (App app in appList)
                    {
                        // Entries with an empty Id or no resolvable apk path are dropped.
                        if (app != null && !string.IsNullOrEmpty(app.Id))
                        {
                            apkPath = app.GetApkPath();
                            if (!string.IsNullOrEmpty(apkPath))
                                mOfflineAppList.Add(app);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 根据应用ID获取离线下载的单个应用，没有下载则返回null
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public App GetOfflineApp(string id)
        {
            // Returns null for an empty id or when no entry matches. Matching ignores case, and
            // the first match wins.
            App app = null;
            if (!string.IsNullOrEmpty(id))
            {
                lock (mOfflineAppList)
                {
                    foreach (App offlineApp in mOfflineAppList)
                    {
                        if (id.Equals(offlineApp.Id, StringComparison.InvariantCultureIgnoreCase))
                        {
                            app = new App();
                            app.Id = offlineApp.Id;
                            app.Md5 = offlineApp.Md5;
                            app.Name = offlineApp.Name;
                            app.PackageName = offlineApp.PackageName;
                            // Path is resolved again through GetApkPath instead of copying the
                            // stored value.
                            app.Path = offlineApp.GetApkPath();
                            app.Rate = offlineApp.Rate;
                            app.Size = offlineApp.Size;
                            app.Version = offlineApp.Version;
                            app.Icon = offlineApp.Icon;
                            break;
                        }
                    }
                }
            }
            return app;
        }

        /// <summary>
        /// 获取所有离线下载的应用列表
        /// </summary>
        /// <returns></returns>
        public List<App> GetAllOfflineApps()
        {
            // Reloads from disk on every call, so the result reflects the current folder contents.
            LoadLocalApps();
            List<App> appList = new List<App>();
            App app;
            lock (mOfflineAppList)
            {
                foreach (App offlineApp in mOfflineAppList)
                {
                    app = new App();
                        app.Id = offlineApp.Id;
                        app.Md5 = offlineApp.Md5;
                        app.Name = offlineApp.Name;
                        app.PackageName = offlineApp.PackageName;
                        app.Path = offlineApp.GetApkPath();
                        app.Rate = offlineApp.Rate;
                        app.Size = offlineApp.Size;
                        app.Version = offlineApp.Version;
                        app.Icon = offlineApp.Icon;
                    appList.Add(app);
                }
            }
            return appList;
        }

        public void ClearOfflineAppList()
        {
            mOfflineAppList.Clear();
        }

        public List<OfflineAppUtils.AppInfo> GetOfflineAppList(string modelId, List<string> templateIdList)
        {
            // modelId and templateIdList are passed through unchanged; this class keeps no state
            // for them.
            return OfflineAppUtils.GetInstance().GetAppList(modelId, templateIdList);
        }
    }
}
