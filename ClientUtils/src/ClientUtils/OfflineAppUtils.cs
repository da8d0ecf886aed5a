using AppLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Data;
using System.Data.SQLite;
using System.Threading;
using Tools;
using Logger;
using System.Net;
using Newtonsoft.Json;
using System.Windows.Forms;
using InstallCheckUtils;
using TaskManagerUtils;

namespace ClientUtils
{
    /// <summary>
    /// 离线应用管理
    /// </summary>
    public class OfflineAppUtils
    {
        /// <summary>
        /// 当数据库中找不到座位时，实用该值，以尽量被排到最后去
        /// </summary>
        private const string NOT_INTERFERE_SEAT = "9999";
        /// <summary>
        /// Android手机型号
        /// </summary>
        private const string ANDROID_MODELID = "303";
        /// <summary>
        /// IPhone手机型号
        /// </summary>
        private const string IPHONE_MODELID = "474";
        /// <summary>
        /// setConnectionString uses this only to test whether app.db is encrypted with it and, if
        /// so, to change the password to empty. Because of that, the connection string built
        /// afterwards carries no password at all.
        /// </summary>
        private const string DB_PASSWORD = "<DB_PASSWORD>";

        /// <summary>
        /// Lazily created by GetInstance and held for the life of the process. The private
        /// constructor starts the download manager, but the database members stay unset until Init
        /// is called on this instance.
        /// </summary>
        private static OfflineAppUtils sOfflineAppInstance;
        /// <summary>
        /// Guards construction of the singleton in GetInstance.
        /// </summary>
        private static object sOfflineAppLock = new object();

        /// <summary>
        /// Full path of app.db under OfflineSavePath, set by Init before setConnectionString reads
        /// it for the password check and the Data Source.
        /// </summary>
        private string StrDbPath
        {
            get;
            set;
        }

        /// <summary>
        /// Every database method opens a new SQLiteConnection from this string and disposes it
        /// afterwards. It stays null until Init has run, so any query made before Init fails when
        /// its connection is opened.
        /// </summary>
        private string StrConn
        {
            get;
            set;
        }

        /// <summary>
        /// 本地路径
        /// </summary>
        public string OfflineSavePath { get; internal set; }

        /// <summary>
        /// 手机类型
        /// </summary>
        public string DbModelId { get; private set; }

        /// <summary>
        /// Subfolder name under OfflineSavePath that holds the downloaded icons. The relative form
        /// icon\&lt;templateId&gt;&lt;ext&gt; is what gets stored in AppIcon, and getIconUrl later
        /// turns it back into a usable path.
        /// </summary>
        private readonly string mGifPath = "icon";
        private object strConnLock = new object();

        /// <summary>
        /// Runs the package downloads. The constructor wires its success and failure events and
        /// starts it, and the finalizer stops it.
        /// </summary>
        private TaskManagerUtils.IDownloadFilesManager mDownloadFilesManager = new TaskManagerUtils.DownloadFilesManager();
        /// <summary>
        /// Appended to the final file path while a download is in progress. The success handler
        /// strips exactly this many characters to recover the final name, so the suffix must stay a
        /// pure suffix.
        /// </summary>
        private string mCacheExtensionName = ".CacheApp";

        public object mPackDBLock = new object();
        /// <summary>
        /// Lets only one thread-pool worker at a time run WebClient.DownloadFile for an icon.
        /// </summary>
        private object dlFileLock = new object();
        /// <summary>
        /// Makes the commits from concurrent workers (migrations, icon writes, seat updates) run
        /// one at a time inside lockedCommit.
        /// </summary>
        private object mCommitLock = new object();


        /// <summary>
        /// 追加缓存APP任务
        /// </summary>
        /// <param name="appName"></param>
        /// <param name="relativePath">相对路径</param>
        public void AddCacheAppTask(string appName, string templateId, string appIdForOrder, string md5, string size,
           string url, string version, string relativePath, string packageName, string ExtraMessage)
        {

            // A leading slash would make relativePath rooted, and Path.Combine would then drop
            // OfflineSavePath entirely. Only one slash is removed, and backslashes are left as
            // they are.
            if (relativePath.StartsWith(@"/"))
            {
                relativePath = relativePath.Substring(1);
            }

            // Only the directory and extension of the server path are kept; the file itself is
            // renamed to its MD5. For example, relativePath "apps/foo.apk" with md5 "ab12" gives
            // <save>\apps\ab12.apk. A null or empty md5 names the file "undefined" plus the
            // extension.
            string path = Path.Combine(OfflineSavePath, relativePath);
            string extension = Path.GetExtension(path);
            path = Path.GetDirectoryName(path);

            string fileName = (string.IsNullOrEmpty(md5) ? "undefined" : md5) + extension;

            //最终的缓存地址，下载完成需要复制过去，供其它地方调用，如直接安装，推送安装。
            string realtaskpath = Path.Combine(path, fileName);
            // Path.GetFullPath resolves ".." segments, so a relativePath such as "../x.apk" lands
            // outside the cache. In that case the method only logs and returns: nothing is queued
            // and nothing is recorded.
            if (!isUnderFolder(OfflineSavePath, realtaskpath))
            {
                Logger.Logger.GetLogger(this).Error("缓存APP路径不在缓存目录内: " + relativePath);
                return;
            }
            // The download goes to the final path plus ".CacheApp", for example
            // ...\ab12.apk.CacheApp. The file is only copied to its final name after the download
            // succeeds, so a half-finished download never sits at the path that installers read.
            path = realtaskpath + mCacheExtensionName;
            // The MD5 is passed for both of the first two arguments. The AutoInstall type given
            // here is replaced by PreDownload a few lines below.
            NewTask task = new NewTask(md5, md5, url, path, false, Tools.NewTask.DownloadTaskType.AutoInstall);


            // TaskType is set to PreDownload here and set to the same value again a few lines on;
            // the constructor's AutoInstall value does not survive.
            task.TaskType = NewTask.DownloadTaskType.PreDownload;
            task.IsMatch = true;
            task.TemplateId = templateId;
            task.AppIdForOrder = appIdForOrder;
            task.TaskType = NewTask.DownloadTaskType.PreDownload;
            // High priority, and PhoneType and ResourceType are left as empty strings. The
            // platform is decided later from the file extension, not from these fields.
            task.PriorityType = NewTask.DownloadPriorityType.High;
            task.PackageName = packageName;
            task.Version = version;
            task.Name = appName;
            task.PhoneType = "";
            task.ResourceType = "";
            task.ExtraMessage = ExtraMessage;
            // Size stays a string here. cacheAppSucceeded parses it to a long and uses 0 when it
            // does not parse.
            task.Size = size;

            // If the final file already exists and its hash equals md5 (ignoring case), the
            // download is skipped and the file is recorded directly. An empty hash result or a
            // null md5 always falls through to queuing a download.
            string resultMd5 = MD5Helper.GetMd5OfFile(realtaskpath);
            if (!string.IsNullOrEmpty(resultMd5) && md5 != null && resultMd5.Equals(md5,StringComparison.OrdinalIgnoreCase))
            {
                this.cacheAppSucceeded(task, realtaskpath);
            }
            else
            {
                // When the file is missing or its hash differs, the task is queued. The outcome
                // arrives later through DownloadSucceeded or DownloadFailed.
                mDownloadFilesManager.AddTask(task, true);
            }

        }

        /// <summary>
        /// 判断路径是否位于指定目录之内
        /// </summary>
        private static bool isUnderFolder(string baseFolder, string path)
        {
            // An empty or null base folder resolves to the current directory.
            string fullBase = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            // The trailing separator keeps a sibling folder from passing the test. With base
            // C:\cache, the path C:\cache2\x.apk fails because the prefix checked is C:\cache\. As
            // a result, a path equal to the base itself also fails.
            if (!fullBase.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                fullBase += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(path);
            // Both sides are full paths compared case-insensitively, so ".." segments and
            // differences in letter case cannot change the outcome.
            return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
        }

        private OfflineAppUtils()
        {

            // Both handlers are attached before Start, so completion events raised by tasks
            // already in the manager reach this instance.
            mDownloadFilesManager.DownloadSucceeded += mDownloadFilesManager_DownloadSucceeded;
            mDownloadFilesManager.DownloadFailed += mDownloadFilesManager_DownloadFailed;
            //开始下载
            mDownloadFilesManager.Start();
        }


        private void mDownloadFilesManager_DownloadFailed(object sender, Tools.TaskArgs e)
        {
            // A failed task is simply dropped from the manager: no database row is written, and
            // the partially downloaded file is not touched here.
            mDownloadFilesManager.RemoveTask(e.Task.ID, false);
        }

        private void mDownloadFilesManager_DownloadSucceeded(object sender, Tools.TaskArgs e)
        {
            try
            {
                // The task is removed first, so the manager no longer holds it while the file is
                // copied and recorded.
                mDownloadFilesManager.RemoveTask(e.Task.ID, false);

                // Removes the 9-character ".CacheApp" suffix, so ...\ab12.apk.CacheApp becomes
                // ...\ab12.apk.
                string realAppFilePath = e.Task.FilePath.Substring(0, e.Task.FilePath.Length - mCacheExtensionName.Length);

                //去掉后缀
                System.IO.File.Copy(e.Task.FilePath, realAppFilePath, true);
                // The copy above overwrites any existing final file, and the app is recorded
                // before the temporary file is deleted. If the delete then fails, the error is
                // ignored: the temporary file stays on disk and the record is kept.
                this.cacheAppSucceeded(e.Task, realAppFilePath);

                try
                {
                    System.IO.File.Delete(e.Task.FilePath);
                }
                catch (Exception)
                {
                }
            }
            catch (Exception x)
            {
                // Failures while copying or recording are only logged; the task has already left
                // the manager, so it is not retried.
                Logger.Logger.GetLogger(this).Error("缓存APP导常(下载成功处)", x);
            }
        }

        /// <summary>
        /// 缓存成功
        /// </summary>
        /// <param name="task"></param>
        /// <param name="realAppFilePath">真实的APK路径</param>
        private void cacheAppSucceeded(Tools.NewTask task, string realAppFilePath)
        {
            try
            {
                string modelId = null;

                // The platform comes from a substring test on the temporary path, so ".apk" or
                // ".ipa" anywhere in the path counts, with ".apk" checked first. A file matching
                // neither extension is never written to the database.
                if (task.FilePath.Contains(".apk"))
                {
                    modelId = ClientUtils.OfflineAppUtils.ANDROID_MODELID;
                }
                else if (task.FilePath.Contains(".ipa"))
                {
                    modelId = ClientUtils.OfflineAppUtils.IPHONE_MODELID;
                }


                if (modelId != null)
                {
                    ClientUtils.AppTask appTask = new AppTask();

                    long size = 0;
                    // An unparsable or empty size becomes 0, which list views later show as "0K".
                    long.TryParse(task.Size, out size);

                    // realAppFilePath, not the temporary ".CacheApp" path, is handed over.
                    // updateTable later derives AppLocalPath from the task's AppSavePath by
                    // cutting OfflineSavePath off its front.
                    appTask.Init(task.Name, task.TemplateId, task.AppIdForOrder, task.PackageName, 
                        task.Version, task.MD5, task.URL, realAppFilePath, size);

                    // Marked WaitingInstall before recording. UpdateOfflineDB writes nothing at
                    // all unless ExtraMessage carries a non-empty JSON object.
                    appTask.TaskStatus = AppTask.TaskAllStatus.WaitingInstall;
                    appTask.ExtraMessage = task.ExtraMessage;
                    // Passes the model id taken from the file extension rather than DbModelId, so
                    // a cached .ipa is recorded under IPHONE_MODELID whatever model the front end
                    // last selected.
                    UpdateOfflineDB(appTask, modelId);
                }


            }
            catch (Exception e)
            {
                Logger.Logger.GetLogger(this).Error("缓存APP导常", e);
            }
        }

        /// <summary>
        /// Creates the instance on first use under sOfflineAppLock and returns the same object
        /// afterwards. The caller must still call Init before any database method works.
        /// </summary>
        public static OfflineAppUtils GetInstance()
        {
            if (sOfflineAppInstance == null)
            {
                lock (sOfflineAppLock)
                {
                    sOfflineAppInstance = new OfflineAppUtils();

                }
            }
            return sOfflineAppInstance;
        }

        #region event HandleSetConnString

        /// <summary>
        /// setConnectionString attaches one handler and raises this event right away; the event is
        /// not raised anywhere else.
        /// </summary>
        private event EventHandler SetConnString;

        #endregion
        #region 初始化

        public void Init(string offlineSavePath)
        {
            this.OfflineSavePath = offlineSavePath;
            // The database file always lives directly in the cache folder, so moving
            // OfflineSavePath moves the database with it.
            this.StrDbPath = System.IO.Path.Combine(this.OfflineSavePath, "app.db");
            this.setConnectionString();
            // Until SetModelId is called, app and package messages from DownloadAndInstallManager
            // are recorded under ANDROID_MODELID.
            this.DbModelId = ANDROID_MODELID;
            // Start subscribes to DownloadAndInstallManager only after the connection string
            // exists, so handlers never run with a null StrConn.
            Start();
        }

        /// <summary>
        /// Rewrites App rows stored with modelId '187' to '303', the value of ANDROID_MODELID, in
        /// one transaction. Running it again finds no matching rows and changes nothing.
        /// </summary>
        private void updateModelId()
        {
            using (SQLiteConnection conn = new SQLiteConnection(this.StrConn))
            {
                conn.Open();
                SQLiteTransaction trans = conn.BeginTransaction();
                try
                {
                    using (SQLiteCommand cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = @"update App set modelId='303' where modelId='187'";
                        cmd.ExecuteNonQuery();
                        Logger.Logger.GetLogger("updateModelId").Info("更新modelId为303成功");
                    }
                    // The commit goes through lockedCommit because the three startup migrations
                    // run on separate pool threads and may all try to commit at the same time.
                    this.lockedCommit(trans);
                }
                catch (Exception e)
                {
                    // On failure the update is rolled back and only logged; Init has already
                    // returned and does not learn of it.
                    if (trans != null)
                    {
                        trans.Rollback();
                    }
                    Logger.Logger.GetLogger(this).Error("ClientUtils.OfflineAppUtils.Init()..............更新modelID为303失败了!!!.", e);
                }
            }
        }

        /// <summary>
        /// Two schema steps share one transaction: add AppTemplate.ExcellentSeat if it is missing,
        /// then create UserExtInfo if it is missing. A failure in either step rolls back both. Both
        /// steps check before they change anything, so running the method again does no harm.
        /// </summary>
        private void createUserExtInfoTb()
        {
            using (SQLiteConnection conn = new SQLiteConnection(this.StrConn))
            {
                conn.Open();
                SQLiteTransaction trans = conn.BeginTransaction();
                try
                {
                    using (SQLiteCommand cmd = conn.CreateCommand())
                    {

                        // The whole AppTemplate table is loaded only to read its column names.
                        // Even an empty table still yields its columns through the adapter's
                        // schema.
                        cmd.CommandText = @"select * from AppTemplate";

                        using (SQLiteDataAdapter sda = new SQLiteDataAdapter(cmd))
                        {
                            DataTable dt = new DataTable();
                            sda.Fill(dt);
                            // ExcellentSeat is what updateExcellent, clearSeat and the "default"
                            // sort of excellent apps read and write.
                            if (!dt.Columns.Contains("ExcellentSeat"))
                            {
                                cmd.CommandText = @"alter table AppTemplate add ExcellentSeat INT null";
                                cmd.ExecuteNonQuery();
                                Logger.Logger.GetLogger(this).Debug("添加ExcellentSeat字段成功");
                            }
                        }


                        // Counts rows in sqlite_master named UserExtInfo, so the result is "0" or
                        // "1".
                        cmd.CommandText = @"SELECT count(*) FROM sqlite_master WHERE type='table' AND name='UserExtInfo'";
                        using (SQLiteDataAdapter sda = new SQLiteDataAdapter(cmd))
                        {
                            DataTable dt = new DataTable();
                            sda.Fill(dt);
                            //如果表中没有此表
                            if (dt.Rows[0][0].ToString() == "0")
                            {
                                // Holds per-account seats, one row per account and template, which
                                // SetOfflineAppsSort copies back into AppTemplate when the account
                                // has no online seat list.
                                cmd.CommandText = @"CREATE table UserExtInfo(
                                                                     ID Integer primary key AUTOINCREMENT not NULL,
                                                                     Account ntext,
                                                                     TemplateId int not null,
                                                                     InterfereSeat int,
                                                                     ExcellentSeat int)";
                                cmd.ExecuteNonQuery();
                                Logger.Logger.GetLogger(this).Debug("创建表UserExtInfo成功");
                            }

                        }
                    }

                    this.lockedCommit(trans);

                }
                catch (Exception e)
                {
                    if (trans != null)
                    {
                        trans.Rollback();
                    }
                    Logger.Logger.GetLogger(this).Error("ClientUtils.OfflineAppUtils.Init()..............新增列失败...或创建表失败...."+e.Message);
                }
            }
        }

        /// <summary>
        /// Must run after StrDbPath is set. It strips any password from the file, builds StrConn,
        /// and starts the migrations in the background.
        /// </summary>
        private void setConnectionString()
        {

            // Clearing the password means the connection string below, which has no Password part,
            // can open the file. Every later connection relies on that.
            if (SQLiteDBHelper.HasPwd(StrDbPath, DB_PASSWORD))
            {
                SQLiteDBHelper.ChangePassword(StrDbPath, DB_PASSWORD, "");
            }

            // Pooling lets the many short-lived connections opened by this class reuse native
            // handles.
            StrConn = "Data Source=" + StrDbPath + ";datetimeformat=JulianDay;Pooling=true;";

            //配置data source信息          
            this.SetConnString += delegate(object obj, EventArgs e)
                {
                    //更新modelID为303
                    ThreadPool.QueueUserWorkItem(delegate(object o)
                    {
                        // Runs in parallel with the other two migrations; their commits are
                        // serialized by mCommitLock.
                        updateModelId();
                    });

                    //提前插入已经存在的干扰字段
                    ThreadPool.QueueUserWorkItem(delegate(object o)
                    {
                        // Adds the seat column and table that SetOfflineAppsSort and
                        // updateExcellent depend on.
                        createUserExtInfoTb();
                    });

                    ThreadPool.QueueUserWorkItem(delegate(object o)
                    {
                        // Adds App.PackageName, which updateTable and the list queries read.
                        addPacknameColumnToAppTb();
                    });
                };

            // The handler queues all three migrations and returns at once. They finish after Init
            // has returned, so a query issued right away may still see the old schema.
            this.SetConnString(this, new EventArgs());
        }

        /// <summary>
        /// 把应用PackageName的包名显示出来
        /// </summary>
        private void addPacknameColumnToAppTb()
        {
            // The connection and command are kept in outer variables so the finally block can
            // dispose them on both the success path and the failure path.
            SQLiteConnection conn = null;
            SQLiteCommand cmd = null;
            SQLiteTransaction trans = null;
            try
            {
                conn = new SQLiteConnection(StrConn);
                conn.Open();
                trans = conn.BeginTransaction();
                cmd = conn.CreateCommand();
                cmd.CommandText = @"select * from App";

                DataTable dt = new DataTable();

                using (SQLiteDataAdapter sda = new SQLiteDataAdapter(cmd))
                {
                    sda.Fill(dt);

                    // Same column check as in createUserExtInfoTb; when PackageName already
                    // exists, the transaction commits without changes.
                    if (!dt.Columns.Contains("PackageName"))
                    {
                        cmd.CommandText = @"alter table App add PackageName ntext null";
                        cmd.ExecuteNonQuery();
                        Logger.Logger.GetLogger(this).Debug("添加packageName字段成功");
                    }
                }
                //提交
                this.lockedCommit(trans);
            }
            catch (Exception e)
            {
                //回滚
                if (trans != null)
                {
                    // A failed ALTER is rolled back and logged; the finally block still disposes
                    // the connection.
                    trans.Rollback();
                }
                Logger.Logger.GetLogger(this).Error("不能添加应用的包名列", e);
                return;
            }
            finally
            {
                // The connection is disposed before the command; both are set to null only as
                // local cleanup.
                if (conn != null)
                {
                    conn.Dispose();
                    conn = null;
                }
                if (cmd != null)
                {
                    cmd.Dispose();
                    cmd = null;
                }
            }
            return;
        }
        #endregion

        /// <summary>
        /// Called by Init. Each call adds another pair of handlers to the manager's events.
        /// </summary>
        public void Start()
        {
            // App descriptions pushed by the manager are recorded through UpdateOfflineDB using
            // the current DbModelId.
            DownloadAndInstallManager.GetInstance().SubmitAppExtraMessage +=
                new DownloadAndInstallManager.SubmitAppExtraMessageEventHandler(OfflineAppUtils_SubmitAppExtraMessage);

            // Package (pack) descriptions are recorded through UpdateOfflinePackDB using the
            // current DbModelId.
            DownloadAndInstallManager.GetInstance().SubmitPackageExtraMessage +=
                new DownloadAndInstallManager.SubmitPackageExtraMessageEventHandler(OfflineAppUtils_SubmitPackageExtraMessage);
        }

        /// <summary>
        /// (提交)预安装离线包
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="packageId"></param>
        /// <param name="packageExtraMessage"></param>
        protected void OfflineAppUtils_SubmitPackageExtraMessage(object sender, string packageId, string packageExtraMessage)
        {
            // UpdateOfflinePackDB catches and logs its own errors, so execution reaches the log
            // line below whether or not anything was written.
            this.UpdateOfflinePackDB(packageId, packageExtraMessage, this.DbModelId);
            Logger.Logger.GetLogger(this).Info("UpdateOfflinePackDB执行成功.....!!!");
        }

        /// <summary>
        /// (提交)预安装应用
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="task"></param>
        protected void OfflineAppUtils_SubmitAppExtraMessage(object sender, AppTask task)
        {
            Logger.Logger.GetLogger("状态").Info(task.TaskStatus.ToString());
            // Unlike cacheAppSucceeded, this records the app under DbModelId, the model most
            // recently chosen through SetModelId.
            this.UpdateOfflineDB(task, this.DbModelId);
        }

        protected void UpdateOfflineDB(AppTask task, string curModelId)
        {
            // Apps without an extra message are never recorded; there is nothing to fill
            // AppTemplate with.
            if (string.IsNullOrEmpty(task.ExtraMessage))
            {
                return;
            }
            try
            {
                Dictionary<string, string> dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(task.ExtraMessage);
                if (dict == null || dict.Count <= 0)
                {
                    return;
                }

                // WaitCallback takes a single object, so the three arguments travel as an array.
                // DownloadFile reads them back by position: dictionary, task, model id.
                object[] objs = new object[] { dict, task, curModelId };
                WaitCallback callback = new WaitCallback(DownloadFile);

                // The icon download and the database write happen on a pool thread; this method
                // returns before either is done.
                ThreadPool.QueueUserWorkItem(callback, objs);
            }
            catch (Exception e)
            {
                // Bad JSON is logged at Debug level and nothing is queued.
                Logger.Logger.GetLogger("UpdateOfflineDB").Debug("UpdateOfflineDB出错", e);
            }

        }

        /// <summary>
        /// 下载图片
        /// </summary>
        /// <param name="state"></param>
        public void DownloadFile(object state)
        {
            // Expects the exact three-element array built by UpdateOfflineDB; any other state
            // breaks the casts or the indexing below.
            object[] objs = state as object[];

            Logger.Logger.GetLogger("dict").Debug(objs);
            Dictionary<string, string> dict = objs[0] as Dictionary<string, string>;

            Logger.Logger.GetLogger("dict").Debug(dict);
            AppTask task = objs[1] as AppTask;
            string curModelId = objs[2] as string;

            // The app is recorded only when the key "iconUrl" holds a URL ending in .gif, .jpg or
            // .png, compared without regard to case.
            string imgUrl;
            dict.TryGetValue("iconUrl", out imgUrl);
            // The template id becomes the icon's file name, so each template keeps one icon and a
            // new download replaces the old one.
            string templateId = task.TemplateId;
            // Any exception from here on is caught below; nothing is written to the database
            // unless both the download and the size check succeed.
            WebClient wc = new WebClient();
            //是图片
            if (imgUrl != null && (imgUrl.ToLower().EndsWith(".gif") || imgUrl.ToLower().EndsWith(".jpg") || imgUrl.ToLower().EndsWith(".png")))
            {
                // Example: templateId "1024" and url ".../a.PNG" give ext ".PNG", the file
                // <save>\icon\1024.PNG, and gifName icon\1024.PNG, which is stored as AppIcon.
                string dirPath = Path.Combine(this.OfflineSavePath, this.mGifPath);
                string ext = Path.GetExtension(imgUrl);
                string gifPath = Path.Combine(dirPath, templateId + ext);
                string gifName = Path.Combine(this.mGifPath, templateId + ext);
                string gif = templateId + ext;
                // Stops a templateId containing ".." or separators from writing outside the icon
                // folder.
                if (!isUnderFolder(dirPath, gifPath))
                {
                    Logger.Logger.GetLogger("downloadFile").Error("图片路径不在图片目录内: " + gif);
                    return;
                }
                try
                {
                    // File.Exists is false for a directory, so CreateDirectory runs every time; it
                    // does nothing when the folder already exists.
                    if (!File.Exists(dirPath))
                    {
                        Directory.CreateDirectory(dirPath);
                    }
                    // Icons download one at a time across all workers; a slow server therefore
                    // delays every queued icon.
                    lock (dlFileLock)
                    {
                        // WebClient.DownloadFile overwrites an existing icon with the same name.
                        wc.DownloadFile(new Uri(imgUrl), gifPath);
                        wc = null;
                        Logger.Logger.GetLogger("downloadFile").Info("下载<" + gif + ">图片成功");
                    }
                    //尝试下载有可能会失败,因为断网后解析会出现错误
                    FileInfo fInfo = new FileInfo(gifPath);
                    // The database write requires the file to exist and to be larger than 300
                    // bytes; at 300 bytes or fewer the app is left unrecorded.
                    if (File.Exists(gifPath) && fInfo.Length > 300)
                    {
                        // gifName, the path relative to the cache folder, is what gets stored,
                        // never the absolute gifPath.
                        updateTable(dict, task, curModelId, gifName);

                        Logger.Logger.GetLogger("downloadFile").Info("<" + gif + ">" + "数据库写入成功..");
                    }
                }
                catch (Exception e)
                {
                    // A download error is logged with the file name and url; no rows are written
                    // for this app.
                    Logger.Logger.GetLogger("downloadFile").Error("断网后下载图片会解析出错..." + gif + "。url" + "=" + imgUrl, e);
                }

            }
        }

        /// <summary>
        /// 更新图片到database
        /// </summary>
        /// <param name="dict">json</param>
        /// <param name="task"></param>
        /// <param name="curModelId">modelId</param>
        /// <param name="iconPath"></param>
        private void updateTable(Dictionary<string, string> dict, AppTask task, string curModelId, string iconPath = null)
        {
            // One transaction upserts the AppTemplate row through one of three helpers, then the
            // App row, and commits once. A failure anywhere rolls back both tables.
            SQLiteConnection conn = null;
            SQLiteTransaction trans = null;
            try
            {
                conn = new SQLiteConnection(StrConn);
                conn.Open();
                // The transaction is opened before any command runs, so the helpers' statements
                // all join it.
                trans = conn.BeginTransaction();
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    SQLiteParameter[] appTemplateParas = null;
                    // This lookup is shared: each helper runs it first with @templateId to choose
                    // between update and insert, and only then replaces CommandText.
                    cmd.CommandText = "select AppName from AppTemplate where TemplateId = @templateId";


                    //更新精品应用
                    if (dict.ContainsKey("cateId") && dict["cateId"].Equals("excellent", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // cateId "excellent" in any letter case goes to updateExcellent; otherwise
                        // a "show" key sends the app to updatePackTemplate; anything else goes to
                        // updateHotAndGame. The null array passed here is only a placeholder,
                        // since each helper builds its own array.
                        updateExcellent(appTemplateParas, task, dict, iconPath, cmd, curModelId);
                        Logger.Logger.GetLogger(this).Info("插入_精品应用_数据库成功.....");

                    }
                    //更新标签里面的应用
                    else if (dict.ContainsKey("show"))
                    {
                        // Apps that belong to a pack carry a "show" key and update only their
                        // name, icon, type and path fields.
                        updatePackTemplate(appTemplateParas, task, dict, iconPath, cmd, curModelId);
                        Logger.Logger.GetLogger(this).Info("插入_package里的应用_数据库成功.....");
                    }
                    //更新 其它应用（包括游戏
                    else
                    {
                        // Hot apps and games store the full set of fields and the interfering
                        // seat.
                        updateHotAndGame(appTemplateParas, task, dict, iconPath, cmd, curModelId);
                        Logger.Logger.GetLogger(this).Info("插入_热门应用或热门游戏_数据库成功.....");
                    }



                    // These nine named parameters serve the App update and insert; the lookup
                    // below uses only two of them.
                    SQLiteParameter[] appParas = new SQLiteParameter[9];

                    appParas[0] = new SQLiteParameter("@appid", task.AppIdForOrder);
                    appParas[1] = new SQLiteParameter("@modelid", curModelId);
                    appParas[2] = new SQLiteParameter("@md5", task.AppMD5);
                    appParas[3] = new SQLiteParameter("@appsize", task.AppSize);

                    string url = string.Empty;
                    // AppLocalPath is AppSavePath with OfflineSavePath and one separator cut off,
                    // so C:\cache plus \apps\ab12.apk gives apps\ab12.apk. This requires
                    // AppSavePath to start with OfflineSavePath. Readers join the stored value
                    // back onto OfflineSavePath.
                    url = task.AppSavePath.Substring(this.OfflineSavePath.Length + 1);

                    appParas[4] = new SQLiteParameter("@appurl", url);
                    appParas[5] = new SQLiteParameter("@templateid", task.TemplateId);
                    appParas[6] = new SQLiteParameter("@appname", task.AppName);
                    appParas[7] = new SQLiteParameter("@version", task.AppVersion);
                    appParas[8] = new SQLiteParameter("@packagename", task.PackageName);



                    // One App row per model and template: a new package version for the same
                    // template replaces the earlier MD5, size, path and version.
                    cmd.CommandText = @"select * from App 
                   where ModelId=@modelid and TemplateId=@templateid";

                    // Only @modelid and @templateid are bound for the lookup.
                    DataTable dt = SQLiteUtil2.ExecuteDataTable(cmd, appParas[1], appParas[5]);


                    // An existing row is updated in place; otherwise a new row is inserted with
                    // the same values.
                    if (dt.Rows.Count > 0)
                    {

                        //update应用
                        cmd.CommandText = @"update App set AppId=@appid,MD5=@md5,AppSize=@appsize,AppLocalPath=@appurl,AppName=@appname,AppVersion=@version,PackageName=@packagename
                        where ModelId=@modelid and TemplateId=@templateid";
                        SQLiteUtil2.ExecuteNonQuery(cmd, appParas);

                    }
                    else
                    {
                        //插入应用
                        cmd.CommandText = @"insert into App(AppId,ModelId,TemplateId,AppName,MD5,AppSize,AppLocalPath,AppVersion,PackageName) 
                        values(@appid,@modelid,@templateid,@appname,@md5,@appsize,@appurl,@version,@packagename)";
                        SQLiteUtil2.ExecuteNonQuery(cmd, appParas);
                    }



                    //commit
                    this.lockedCommit(trans);

                    Logger.Logger.GetLogger(this).Info("提交成功.....updateTable");

                }

            }
            catch (Exception e)
            {
                // Errors are logged at Info level with only the message text, and the whole write
                // is rolled back.
                Logger.Logger.GetLogger(this).Info(e.Message);
                if (trans != null)
                {
                    trans.Rollback();
                }
            }
            finally
            {
                if (conn != null)
                {
                    conn.Dispose();
                    conn = null;
                }
            }
        }

        /// <summary>
        /// 热门应用和游戏数据处理
        /// </summary>
        /// <param name="appTemplateParas"></param>
        /// <param name="task"></param>
        /// <param name="dict"></param>
        /// <param name="iconPath"></param>
        /// <param name="cmd"></param>
        /// <param name="curModelId"></param>
        private void updateHotAndGame(SQLiteParameter[] appTemplateParas, AppTask task, Dictionary<string, string> dict, string iconPath, SQLiteCommand cmd, string curModelId)
        {
            // Runs the AppTemplate lookup that updateTable left in cmd.CommandText.
            DataTable dt = SQLiteUtil2.ExecuteDataTable(cmd, new SQLiteParameter("@templateId", task.TemplateId));
            if (dt.Rows.Count > 0)
            {
                //当有结果时，不更新AppRpLevel
                appTemplateParas = new SQLiteParameter[10];

                // Fills slots 0 to 9; slot 9 holds @interfereSeat only when the message has an
                // "interfereSeat" key.
                this.InitSQLiteParas(appTemplateParas, task, dict, iconPath);

                // On an existing template this overwrites type, path, name, icon, download count,
                // description, date, rpLevel and InterfereSeat. ExcellentSeat and CateId are not
                // touched.
                cmd.CommandText = @"update AppTemplate set AppTemplateType=@templateType,TreePath=@treePath,AppName=@AppName,AppIcon=@appIcon,AppDlTime=@dlTime,AppDesc=@desc,AppStateDate=@stateDate,AppRpLevel=@rpLevel,InterfereSeat=@interfereSeat where TemplateId=@templateId";
                SQLiteUtil2.ExecuteNonQuery(cmd, appTemplateParas);

                // iPhone rows get isAppleDown='apple' in a separate statement; the iPhone list
                // queries filter on that flag instead of on the App table.
                if (curModelId == ClientUtils.OfflineAppUtils.IPHONE_MODELID)
                {
                    SQLiteParameter[] paras = new SQLiteParameter[]{
                        new SQLiteParameter("@isAppleDown","apple"),
                            new SQLiteParameter("@tId",task.TemplateId)
                    };

                    cmd.CommandText = @"update AppTemplate set isAppleDown=@isAppleDown where TemplateId=@tId";
                    SQLiteUtil2.ExecuteNonQuery(cmd, paras);
                }


            }
            else
            {
                // A new iPhone template carries isAppleDown in the same insert, in slot 10.
                if (curModelId == ClientUtils.OfflineAppUtils.IPHONE_MODELID)
                {
                    appTemplateParas = new SQLiteParameter[11];
                    this.InitSQLiteParas(appTemplateParas, task, dict, iconPath);
                    // The 11-element array matches the eleven placeholders of the insert below.
                    appTemplateParas[10] = new SQLiteParameter("@isAppleDown", "apple");

                    cmd.CommandText = @"insert into AppTemplate(TemplateId,isAppleDown,AppTemplateType,TreePath,AppName,AppIcon,AppDesc,AppDlTime,AppStateDate,AppRpLevel,InterfereSeat) values(@templateId,@isAppleDown,@templateType,@treePath,@AppName,@appIcon,@desc,@dlTime,@stateDate,@rpLevel,@interfereSeat)";
                    SQLiteUtil2.ExecuteNonQuery(cmd, appTemplateParas);
                }
                else
                {
                    // Android inserts leave isAppleDown unset; Android lists select templates
                    // through the App table instead.
                    appTemplateParas = new SQLiteParameter[10];
                    this.InitSQLiteParas(appTemplateParas, task, dict, iconPath);

                    cmd.CommandText = @"insert into AppTemplate(TemplateId,AppTemplateType,TreePath,AppName,AppIcon,AppDesc,AppDlTime,AppStateDate,AppRpLevel,InterfereSeat) values(@templateId,@templateType,@treePath,@AppName,@appIcon,@desc,@dlTime,@stateDate,@rpLevel,@interfereSeat)";
                    SQLiteUtil2.ExecuteNonQuery(cmd, appTemplateParas);
                }

                Logger.Logger.GetLogger(this).Info("插入数据库成功.....");
            }
        }
        /// <summary>
        /// 精品应用数据处理
        /// </summary>
        /// <param name="appTemplateParas"></param>
        /// <param name="task"></param>
        /// <param name="dict"></param>
        /// <param name="iconPath"></param>
        /// <param name="cmd"></param>
        /// <param name="curModelId"></param>
        private void updateExcellent(SQLiteParameter[] appTemplateParas, AppTask task, Dictionary<string, string> dict, string iconPath, SQLiteCommand cmd, string curModelId)
        {
            // Same lookup as in the other helpers, again taken from the CommandText set by
            // updateTable.
            DataTable dt = SQLiteUtil2.ExecuteDataTable(cmd, new SQLiteParameter("@templateId", task.TemplateId));
            if (dt.Rows.Count > 0)
            {
                //当有结果时，不更新AppRpLevel
                appTemplateParas = new SQLiteParameter[11];
                // After InitSQLiteParas, slot 9 holds the message's interfereSeat. updatePara9
                // renames it to @ExcellentSeat, so for excellent apps that value becomes the
                // excellence seat. This path requires the "interfereSeat" key, because updatePara9
                // reads slot 9's value.
                this.InitSQLiteParas(appTemplateParas, task, dict, iconPath);
                //精品应用在于服务器没有的话就是值为-1，更改为未设置，排在结尾
                updatePara9(appTemplateParas);
                // Stores cateId exactly as the message spells it, and the lookup of dict["cateId"]
                // is repeated on each branch.
                appTemplateParas[10] = new SQLiteParameter("@cateId", dict["cateId"]);

                // The update leaves InterfereSeat as it was; only the new-row branches below set
                // it to NOT_INTERFERE_SEAT.
                cmd.CommandText = @"update AppTemplate set AppTemplateType=@templateType,TreePath=@treePath,AppName=@AppName,AppIcon=@appIcon,AppDlTime=@dlTime,AppDesc=@desc,AppStateDate=@stateDate,AppRpLevel=@rpLevel,ExcellentSeat=@ExcellentSeat,CateId=@cateId where TemplateId=@templateId";
                SQLiteUtil2.ExecuteNonQuery(cmd, appTemplateParas);

                // Same iPhone flag as in updateHotAndGame, written after the main update.
                if (curModelId == ClientUtils.OfflineAppUtils.IPHONE_MODELID)
                {
                    SQLiteParameter[] paras = new SQLiteParameter[]{
                        new SQLiteParameter("@isAppleDown","apple"),
                            new SQLiteParameter("@tId",task.TemplateId)
                    };
                    cmd.CommandText = @"update AppTemplate set isAppleDown=@isAppleDown where TemplateId=@tId";
                    SQLiteUtil2.ExecuteNonQuery(cmd, paras);

                }


            }
            else
            {
                // New excellent templates get InterfereSeat NOT_INTERFERE_SEAT, so in category
                // lists sorted by seat they come after templates that have a real seat.
                if (curModelId == ClientUtils.OfflineAppUtils.IPHONE_MODELID)
                {
                    appTemplateParas = new SQLiteParameter[13];
                    this.InitSQLiteParas(appTemplateParas, task, dict, iconPath);
                    //应用在首次插入的时候也要判断是否为null，如果是就用9999
                    updatePara9(appTemplateParas);
                    appTemplateParas[10] = new SQLiteParameter("@cateId", dict["cateId"]);
                    appTemplateParas[11] = new SQLiteParameter("@isAppleDown", "apple");
                    // Slot 12 fills the InterfereSeat column; the insert names thirteen
                    // placeholders, matching the thirteen slots.
                    appTemplateParas[12] = new SQLiteParameter("@InterfereSeat", NOT_INTERFERE_SEAT);

                    cmd.CommandText = @"insert into AppTemplate(TemplateId,isAppleDown,AppTemplateType,TreePath,AppName,AppIcon,AppDesc,AppDlTime,AppStateDate,AppRpLevel,CateId,ExcellentSeat,InterfereSeat) values(@templateId,@isAppleDown,@templateType,@treePath,@AppName,@appIcon,@desc,@dlTime,@stateDate,@rpLevel,@cateId,@ExcellentSeat,@InterfereSeat)";
                    SQLiteUtil2.ExecuteNonQuery(cmd, appTemplateParas);
                }
                else
                {
                    // The Android variant has twelve slots: no isAppleDown.
                    appTemplateParas = new SQLiteParameter[12];
                    this.InitSQLiteParas(appTemplateParas, task, dict, iconPath);
                    updatePara9(appTemplateParas);
                    appTemplateParas[10] = new SQLiteParameter("@cateId", dict["cateId"]);
                    // Slot 11 carries NOT_INTERFERE_SEAT for the InterfereSeat column.
                    appTemplateParas[11] = new SQLiteParameter("@InterfereSeat", NOT_INTERFERE_SEAT);

                    cmd.CommandText = @"insert into AppTemplate(TemplateId,AppTemplateType,TreePath,AppName,AppIcon,AppDesc,AppDlTime,AppStateDate,AppRpLevel,CateId,ExcellentSeat,InterfereSeat) values(@templateId,@templateType,@treePath,@AppName,@appIcon,@desc,@dlTime,@stateDate,@rpLevel,@cateId,@ExcellentSeat,@InterfereSeat)";
                    SQLiteUtil2.ExecuteNonQuery(cmd, appTemplateParas);

                }

                Logger.Logger.GetLogger(this).Info("插入数据库成功.....");
            }
        }

        /// <summary>
        /// 更新参数9
        /// </summary>
        /// <param name="appTemplateParas"></param>
        private void updatePara9(SQLiteParameter[] appTemplateParas)
        {
            // Reads slot 9 as text. Example: the message has "-1", InitSQLiteParas has already
            // turned that into "9999", so this keeps "9999"; a value of "5" stays "5".
            string str= appTemplateParas[9].Value.ToString();
            // "-1" and "NULL" in any letter case are mapped to NOT_INTERFERE_SEAT; all other
            // values pass through unchanged.
            if (appTemplateParas[9].Value.ToString() == "-1" || appTemplateParas[9].Value.ToString().ToUpper() == "NULL")
            {
                // The parameter name switches from @interfereSeat to @ExcellentSeat, so that slot
                // no longer binds InterfereSeat in the statements that follow.
                appTemplateParas[9] = new SQLiteParameter("@ExcellentSeat", NOT_INTERFERE_SEAT);
            }
            else
            {
                // The value is kept as text; SQLite column affinity decides how it is stored.
                appTemplateParas[9] = new SQLiteParameter("@ExcellentSeat", str);
            }
        }

        /// <summary>
        /// 更新数据库里面的包里的应用
        /// </summary>
        /// <param name="task"></param>
        /// <param name="dict"></param>
        /// <param name="iconPath"></param>
        private void updatePackTemplate(SQLiteParameter[] appTemplateParas, AppTask task, Dictionary<string, string> dict, string iconPath, SQLiteCommand cmd, string curModelId)
        {
            // Pack members need the "name", "templateType" and "treePath" keys; a missing key
            // throws, and updateTable rolls back.
            DataTable dt = SQLiteUtil2.ExecuteDataTable(cmd, new SQLiteParameter("@templateId", task.TemplateId));
            if (dt.Rows.Count > 0)
            {

                //更新AppTemplate
                SQLiteParameter[] paras = new SQLiteParameter[]{
                    new SQLiteParameter("@TemplateId",task.TemplateId),
                    new SQLiteParameter("@AppName",dict["name"].ToString()),
                    new SQLiteParameter("@appIcon",iconPath),
                    new SQLiteParameter("@templateType",dict["templateType"].ToString()),
                    new SQLiteParameter("@treePath",dict["treePath"].ToString())
                };

                // Existing templates keep their download count, description and seats; only the
                // name, icon and tree fields change.
                cmd.CommandText = @"update AppTemplate set AppName=@AppName,AppIcon=@appIcon,AppTemplateType=@templateType,TreePath=@treePath where TemplateId=@TemplateId";

                SQLiteUtil2.ExecuteNonQuery(cmd, paras);

                if (curModelId == ClientUtils.OfflineAppUtils.IPHONE_MODELID)
                {
                    SQLiteParameter[] paras1 = new SQLiteParameter[]{
                        new SQLiteParameter("@isAppleDown","apple"),
                            new SQLiteParameter("@tId",task.TemplateId)
                    };

                    cmd.CommandText = @"update AppTemplate set isAppleDown=@isAppleDown where TemplateId=@tId";
                    SQLiteUtil2.ExecuteNonQuery(cmd, paras1);
                }

            }
            else
            {
                // A new pack member also needs "dlTime". convertDlTime turns "2.5万" into "25000"
                // before it is stored.
                SQLiteParameter[] paras = new SQLiteParameter[]{
                    new SQLiteParameter("@TemplateId",task.TemplateId),
                    new SQLiteParameter("@AppName",dict["name"].ToString()),
                    new SQLiteParameter("@appIcon",iconPath),
                    new SQLiteParameter("@dlTime",convertDlTime(dict["dlTime"])),
                    new SQLiteParameter("@templateType",dict["templateType"].ToString()),
                    new SQLiteParameter("@treePath",dict["treePath"].ToString())
                };
                // Seats, description, date and rpLevel are not written for new pack members.
                cmd.CommandText = @"insert into AppTemplate(TemplateId,AppName,AppIcon,AppDlTime,TreePath,AppTemplateType) values(@TemplateId,@AppName,@appIcon,@dlTime,@treePath,@templateType)";
                SQLiteUtil2.ExecuteNonQuery(cmd, paras);

                if (curModelId == ClientUtils.OfflineAppUtils.IPHONE_MODELID)
                {
                    SQLiteParameter[] paras1 = new SQLiteParameter[]{
                        new SQLiteParameter("@isAppleDown","apple"),
                            new SQLiteParameter("@tId",task.TemplateId)
                    };

                    cmd.CommandText = @"update AppTemplate set isAppleDown=@isAppleDown where TemplateId=@tId";
                    SQLiteUtil2.ExecuteNonQuery(cmd, paras1);
                }
            }
        }

        /// <summary>
        /// 初始化插入数据库参数
        /// </summary>
        /// <param name="appTemplateParas"></param>
        private void InitSQLiteParas(SQLiteParameter[] appTemplateParas, AppTask task, Dictionary<string, string> dict, string iconPath)
        {
            // Slot layout relied on by the callers: 0 templateId, 1 name, 2 icon, 3 desc, 4
            // dlTime, 5 stateDate, 6 rpLevel, 7 templateType, 8 treePath, 9 interfereSeat. "name"
            // is required; the other keys fall back to null.
            appTemplateParas[0] = new SQLiteParameter("@templateId", task.TemplateId);
            appTemplateParas[1] = new SQLiteParameter("@AppName", dict["name"].ToString());
            appTemplateParas[2] = new SQLiteParameter("@appIcon", iconPath);
            // A missing description binds null rather than throwing.
            if (dict.ContainsKey("desc"))
            {
                appTemplateParas[3] = new SQLiteParameter("@desc", dict["desc"]);
            }
            else
            {
                appTemplateParas[3] = new SQLiteParameter("@desc", null);
            }
            if (dict.ContainsKey("dlTime"))
            {
                // "1.2亿" becomes "120000000" in convertDlTime and then 120000000.0 here, so
                // AppDlTime stores a number that the "hot" sort can order by.
                double dlTime = Convert.ToDouble(convertDlTime(dict["dlTime"]));
                appTemplateParas[4] = new SQLiteParameter("@dlTime", dlTime);
            }
            else
            {
                appTemplateParas[4] = new SQLiteParameter("@dlTime", null);
            }
            // Optional keys default to null, which overwrites an existing value on update.
            string stateDate = dict.ContainsKey("stateDate") ? dict["stateDate"] : null;
            appTemplateParas[5] = new SQLiteParameter("@stateDate", stateDate);
            string rpLevel = dict.ContainsKey("rpLevel") ? dict["rpLevel"] : null;
            appTemplateParas[6] = new SQLiteParameter("@rpLevel", rpLevel);
            string templateType = dict.ContainsKey("templateType") ? dict["templateType"] : null;
            appTemplateParas[7] = new SQLiteParameter("@templateType", templateType);
            string treePath = dict.ContainsKey("treePath") ? dict["treePath"] : null;
            appTemplateParas[8] = new SQLiteParameter("@treePath", treePath);
            // Slot 9 is assigned only inside the key check below; without the key it stays null.
            string interfereSeat = string.Empty;
            //当服务器没有为这两个字段设置值的时候返回-1
            if (dict.ContainsKey("interfereSeat"))
            {
                // "-1" or "NULL" in any letter case means the server gave no seat, so
                // NOT_INTERFERE_SEAT is used and the template sorts toward the end.
                if (dict["interfereSeat"].ToString() == "-1" || dict["interfereSeat"].ToString().ToUpper() == "NULL")
                {
                    interfereSeat = NOT_INTERFERE_SEAT;
                    appTemplateParas[9] = new SQLiteParameter("@interfereSeat", interfereSeat);
                }
                else
                {
                    // Any other value, including an empty string, is bound exactly as received.
                    appTemplateParas[9] = new SQLiteParameter("@interfereSeat", dict["interfereSeat"]);
                }
            }
        }

      

        /// <summary>
        /// (1 已完成)更新数据库里面离线包
        /// </summary>
        /// <param name="dict"></param>
        /// <param name="task"></param>
        /// <param name="iconPath"></param>
        /// <param name="curModelId"></param>
        private void updatePackTable(Dictionary<string, string> dict, AppTask task, string iconPath, string curModelId)
        {

            // Same pattern as updateTable: one transaction upserts AppTemplate and App and commits
            // through lockedCommit.
            SQLiteConnection conn = null;
            SQLiteTransaction trans = null;
            try
            {
                conn = new SQLiteConnection(StrConn);
                conn.Open();
                trans = conn.BeginTransaction();
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    // Requires the "name", "dlTime" and "show" keys; the show value is stored in
                    // AppShow.
                    SQLiteParameter[] appTemplateParas = new SQLiteParameter[]{
                    new SQLiteParameter("@templateId",task.TemplateId),
                    new SQLiteParameter("@AppName",dict["name"].ToString()),
                    new SQLiteParameter("@appIcon",iconPath),
                    new SQLiteParameter("@dlTime",convertDlTime(dict["dlTime"])),
                    new SQLiteParameter("@show",dict["show"])
                };


                    // The template exists if a row with this TemplateId is found; otherwise it is
                    // inserted.
                    cmd.CommandText = "select AppName from AppTemplate where TemplateId = @templateId";

                    //更新数据库中应用是否存在，存在则更新，不存在则插入
                    if (SQLiteUtil2.ExecuteDataTable(cmd, appTemplateParas[0]).Rows.Count > 0)
                    {

                        cmd.CommandText = @"update AppTemplate set AppName=@AppName,AppIcon=@appIcon,AppDlTime=@dlTime,AppShow=@show where TemplateId=@templateId";
                        SQLiteUtil2.ExecuteNonQuery(cmd, appTemplateParas);

                    }
                    else
                    {
                        //插入数据库
                        cmd.CommandText = @"insert into AppTemplate(TemplateId,AppName,AppIcon,AppDlTime,AppShow) values(@templateId,@AppName,@appIcon,@dlTime,@show)";
                        SQLiteUtil2.ExecuteNonQuery(cmd, appTemplateParas);

                        Logger.Logger.GetLogger(this).Info("插入数据库成功.....");
                    }


                    //往app表插入数据
                    SQLiteParameter[] appParas = new SQLiteParameter[8];

                    appParas[0] = new SQLiteParameter("@appid", task.AppIdForOrder);
                    appParas[1] = new SQLiteParameter("@modelid", curModelId);
                    appParas[2] = new SQLiteParameter("@md5", task.AppMD5);
                    appParas[3] = new SQLiteParameter("@appsize", task.AppSize);

                    string url = string.Empty;
                    url = task.AppSavePath.Substring(this.OfflineSavePath.Length + 1);

                    appParas[4] = new SQLiteParameter("@appurl", url);
                    appParas[5] = new SQLiteParameter("@templateid", task.TemplateId);
                    appParas[6] = new SQLiteParameter("@appname", task.AppName);
                    appParas[7] = new SQLiteParameter("@version", task.AppVersion);

                    // The App row is looked up by MD5 and AppId, but the update below targets
                    // ModelId and TemplateId.
                    cmd.CommandText = @"select AppId from App where MD5=@md5 and AppId=@appid";

                    if (SQLiteUtil2.ExecuteDataTable(cmd, appParas[0], appParas[2]).Rows.Count > 0)
                    {

                        //update应用
                        cmd.CommandText = @"update App set AppId=@appid,MD5=@md5,AppSize=@appsize,AppLocalPath=@appurl,AppName=@appname,AppVersion=@version 
                                where ModelId=@modelid and TemplateId=@templateid";

                        SQLiteUtil2.ExecuteNonQuery(cmd, appParas);

                    }
                    else
                    {
                        //插入应用
                        cmd.CommandText = @"insert into App(AppId,ModelId,TemplateId,AppName,MD5,AppSize,AppLocalPath,AppVersion) values(@appid,@modelid,@templateid,@appname,@md5,@appsize,@appurl,@version)";
                        SQLiteUtil2.ExecuteNonQuery(cmd, appParas);
                    }


                    //commit
                    this.lockedCommit(trans);

                    Logger.Logger.GetLogger(this).Info("提交成功............updatePackTable");
                }

            }
            catch (Exception e)
            {
                Logger.Logger.GetLogger(this).Info("\r\n" + e.Message);
                if (trans != null)
                {
                    trans.Rollback();
                }
            }
            finally
            {
                if (conn != null)
                {
                    conn.Dispose();
                    conn = null;
                }
            }


        }

        /// <summary>
        /// (1 已完成)预安装离线包
        /// </summary>
        /// <param name="packageId"></param>
        /// <param name="packageExtraMessage"></param>
        protected void UpdateOfflinePackDB(string packageId, string packageExtraMessage, string curModelId)
        {
            // A missing pack id or description means nothing is written.
            if (string.IsNullOrEmpty(packageId) || string.IsNullOrEmpty(packageExtraMessage))
            {
                return;
            }

            SQLiteConnection conn = null;
            SQLiteTransaction trans = null;
            try
            {
                conn = new SQLiteConnection(StrConn);
                conn.Open();
                trans = conn.BeginTransaction();
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    // Needs the keys name, dlTime, capacity and date; "list" and "show", when
                    // present, are JSON arrays stored as strings inside the values.
                    Dictionary<string, string> dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(packageExtraMessage);
                    // Every stored pack gets CateId "PACKINST", the same value GetOfflineAppList
                    // uses to switch to pack mode.
                    string cateId = "PACKINST";

                    SQLiteParameter[] recPackParas = new SQLiteParameter[]{
                    new SQLiteParameter("@cateId",cateId),
                    new SQLiteParameter("@packId",packageId),
                    new SQLiteParameter("@packName",dict["name"]),
                    new SQLiteParameter("@dlTime",convertDlTime(dict["dlTime"])),
                    new SQLiteParameter("@capacity",dict["capacity"]),
                    new SQLiteParameter("@date",dict["date"])
                };

                    string tableRecPack = "recPackApp";
                    string tableRecPackTemplate = "recPackAppTemplate";

                    // iPhone packs use their own pair of tables; the names come only from these
                    // fixed literals.
                    if (curModelId.Equals(IPHONE_MODELID))
                    {
                        tableRecPack = "recPackIOSApp";
                        tableRecPackTemplate = "recPackAppIOSTemplate";
                    }

                    //往recPack表里插入数据
                    cmd.CommandText = @"select * from " + tableRecPack + " where PackId=@packId";

                    // Upsert by PackId: a new pack is inserted, a known one has all its fields
                    // rewritten.
                    if (SQLiteUtil2.ExecuteDataTable(cmd, recPackParas[1]).Rows.Count <= 0)
                    {
                        //插入离线包
                        cmd.CommandText = @"insert into " + tableRecPack + "(CateId,PackId,name,dlTime,capacity,date) values(@cateId,@packId,@packName,@dlTime,@capacity,@date)";
                        SQLiteUtil2.ExecuteNonQuery(cmd, recPackParas);
                    }
                    else
                    {
                        //更新离线包
                        cmd.CommandText = @"update " + tableRecPack + @" set CateId=@cateId,PackId=@packId,name=@packName,dlTime=@dlTime,capacity=@capacity,date=@date 
                                            where PackId=@packId";

                        SQLiteUtil2.ExecuteNonQuery(cmd, recPackParas);

                    }

                    //往recPackAppTemplate表里插入数据
                    if (dict.ContainsKey("list"))
                    {
                        // A template's seat is its 0-based position in "list", and its show flag
                        // comes from "show" at the same position. For example, list ["11","12"]
                        // with show ["1","0"] gives 11 → seat 0, show "1" and 12 → seat 1, show
                        // "0". "show" must have at least as many entries as "list".
                        List<string> list = JsonConvert.DeserializeObject<List<string>>(dict["list"]);
                        int i = 0;
                        // "show" is required whenever "list" is present; a missing key throws and
                        // the whole pack write is rolled back.
                        List<string> showlist = JsonConvert.DeserializeObject<List<string>>(dict["show"]);
                        int j = 0;
                        // Copies the show flags into an array so they can be indexed by position.
                        string[] showList = new string[showlist.Count];
                        foreach (string str in showlist)
                        {
                            showList[j] = str;
                            j++;
                        }
                        j = 0;

                        foreach (string template in list)
                        {
                            // Each template in the pack gets a fresh parameter set carrying its
                            // seat i and its show flag.
                            SQLiteParameter[] packageParas = new SQLiteParameter[]{
                        new SQLiteParameter("@pack",packageId),
                        new SQLiteParameter("@template",template),
                        new SQLiteParameter("@seat",i),
                        new SQLiteParameter("@show",showList[j])
                    };

                            cmd.CommandText = @"select templateId from " + tableRecPackTemplate + " where templateId=@template and PackId=@pack";

                            // Keyed by pack and template. Templates linked earlier but absent from
                            // the new list keep their rows.
                            if (SQLiteUtil2.ExecuteDataTable(cmd, packageParas[0], packageParas[1]).Rows.Count <= 0)
                            {
                                cmd.CommandText = @"insert into " + tableRecPackTemplate + "(PackId,templateId,seat,show) values(@pack,@template,@seat,@show)";
                                SQLiteUtil2.ExecuteNonQuery(cmd, packageParas);
                                Logger.Logger.GetLogger(this).Info("插入推荐包" + packageId + "到数据库成功.....");

                            }
                            else
                            {
                                // Existing links only get a new seat and show flag.
                                cmd.CommandText = @"update " + tableRecPackTemplate + @" set seat=@seat,show=@show 
                                            where PackId=@pack and templateId=@template";
                                SQLiteUtil2.ExecuteNonQuery(cmd, packageParas);
                            }

                            i++;
                            j++;
                        }
                    }

                    // Pack, template links and seats commit together, or all are rolled back.
                    this.lockedCommit(trans);

                    Logger.Logger.GetLogger(this).Info("提交成功............UpdateOfflinePackDB");


                }
            }
            catch (Exception e)
            {
                //回滚
                if (trans != null)
                {
                    trans.Rollback();
                }
                // The raw pack JSON is logged with the error, so the failing input can be seen.
                Logger.Logger.GetLogger(this).Error(packageExtraMessage, e);
                return;
            }
            finally
            {

                if (conn != null)
                {
                    conn.Dispose();
                    conn = null;
                }
            }
        }

        /// <summary>
        /// 转换“亿” “万结尾的”为text
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private string convertDlTime(string value)
        {
            // Returns a plain number as text. Examples: "1.2亿" → "120000000", "35万" → "350000",
            // "8000" → "8000", null → "0". A unit prefix that is not a number is logged and yields
            // "0".
            string result = "0";

            try
            {
                if (value != null)
                {
                    double dlTime = 0;
                    // 亿 is checked first, so a value containing both units is read as 亿.
                    int index = value.IndexOf("亿");

                    if (index != -1)
                    {
                        // Only the text before the unit is parsed, after trimming spaces.
                        dlTime = Convert.ToDouble(value.Substring(0, index).Trim()) * 100000000;
                        result = dlTime.ToString();
                    }
                    else if ((index = value.IndexOf("万")) != -1)
                    {
                        // 万 multiplies by 10,000.
                        dlTime = Convert.ToDouble(value.Substring(0, index).Trim()) * 10000;
                        result = dlTime.ToString();
                    }
                    else
                    {
                        result = value;
                    }
                }
            }
            catch (Exception e)
            {
                // On error result is still "0", so callers never receive null.
                Logger.Logger.GetLogger(this).Error("转换下载次数出错", e);
            }

            return result;
        }


        #region 获取当前的modelId并返回给前端

        /// <summary>
        /// 设置modelID
        /// </summary>
        /// <param name="modelId"></param>
        public void SetModelId(string modelId)
        {
            // Any value other than IPHONE_MODELID selects ANDROID_MODELID; modelId must not be
            // null.
            if (modelId.Equals(ClientUtils.OfflineAppUtils.IPHONE_MODELID))
            {
                this.DbModelId = ClientUtils.OfflineAppUtils.IPHONE_MODELID;
            }
            else
            {
                this.DbModelId = ClientUtils.OfflineAppUtils.ANDROID_MODELID;
            }

        }
        #endregion

        /// <summary>
        /// 返回前端需要与数据库绑定的类
        /// </summary>
        public class ResultBean
        {
            /// <summary>
            /// In the app list this echoes the requested offset string exactly as passed.
            /// </summary>
            public string offSet;
            public int pageSize;
            /// <summary>
            /// Total count of templates whose package file exists on disk, before paging.
            /// </summary>
            public int dataSize;
            public int pageNum;
            public int interfereNum;
            /// <summary>
            /// The app list always sets this and interfereNum to 0.
            /// </summary>
            public int position;
            public List<AppResult> list = new List<AppResult>();
        }
        /// <summary>
        /// One app row of a page; seat is its 0-based place on that page and fileSize is text such
        /// as "2.5M" or "500K".
        /// </summary>
        public class AppResult
        {
            public int id;
            public string name;
            public string desc;
            public string dlTime;
            public string stateDate;
            public int seat;
            public string url;
            public string cateId;
            public string fileSize;
            public string appIdMark;
        }

        /// <summary>
        /// Filled by GetAppList from App rows; url is the absolute package path and match is always
        /// 1.
        /// </summary>
        public class AppInfo
        {
            public int id;
            public string rate;
            public string name;
            public string appname;
            public string md5;
            public int appid;
            /// <summary>
            /// Always 1 when built by GetAppList.
            /// </summary>
            public int match;
            public string url;
            public string version;
            public string size;
            public string packagename;
        }

        /// <summary>
        /// Pack-list page: the same paging fields as ResultBean, with offSet as an int and the
        /// interfere fields as "0".
        /// </summary>
        public class ResultBeanRec
        {
            public int offSet;
            public int pageSize;
            public int dataSize;
            public int pageNum;
            /// <summary>
            /// Always "0" in the pack list, together with position.
            /// </summary>
            public string interfereNum;
            public string position;
            public List<PackResultRec> list = new List<PackResultRec>();
        }

        /// <summary>
        /// One pack; capacity is recomputed from the files present, for example "约3M", and list
        /// holds only members whose file exists.
        /// </summary>
        public class PackResultRec
        {
            public int id;
            public string name;
            public string dlTime;
            /// <summary>
            /// Rebuilt from the package sizes of members present on disk.
            /// </summary>
            public string capacity;
            public string date;
            public string cateId;
            public List<AppResultRec> list = new List<AppResultRec>();
        }

        /// <summary>
        /// A pack member: seat and show come from the link table, appIdMark is the package name
        /// from the App row.
        /// </summary>
        public class AppResultRec
        {
            public int id;
            public string name;
            public string url;
            public string rate;
            public string show;
            /// <summary>
            /// Position taken from the pack's "list" when it was stored.
            /// </summary>
            public int seat;
            public string appIdMark;
        }

        /// <summary>
        /// 获取指定模板的应用信息
        /// </summary>
        /// <param name="modelId"></param>
        /// <param name="templateIdList"></param>
        /// <returns></returns>
        public List<OfflineAppUtils.AppInfo> GetAppList(string modelId, List<string> templateIdList)
        {
            // Returns an empty list when both modelId is empty and the list is null. A null list
            // with a modelId set reaches the loop, fails there, and the catch also returns an
            // empty list.
            if (string.IsNullOrEmpty(modelId) && templateIdList == null)
            {
                return new List<AppInfo>();
            }
            // Anything other than IPHONE_MODELID, including null, is treated as Android.
            if (modelId != IPHONE_MODELID)
            {
                modelId = ANDROID_MODELID;
            }
            List<AppInfo> list = new List<AppInfo>();
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(StrConn))
                {
                    conn.Open();
                    using (SQLiteCommand cmd = conn.CreateCommand())
                    {
                        // One query per template id, run on the same command; a template with no
                        // App row adds nothing.
                        foreach (string templateId in templateIdList)
                        {
                            cmd.CommandText = @"select * from App where ModelId=@modelId and TemplateId=@template";
                            SQLiteParameter[] paras = new SQLiteParameter[]{
                                new SQLiteParameter("@modelId",modelId),
                                new SQLiteParameter("@template",templateId)
                            };
                            // Each matching row becomes its own AppInfo, so the result can be
                            // longer or shorter than templateIdList.
                            DataTable dt = SQLiteUtil2.ExecuteDataTable(cmd, paras);
                            foreach (DataRow row in dt.Rows)
                            {
                                AppInfo appInfo = new AppInfo();
                                // AppId and TemplateId must parse as integers; one bad row makes
                                // the whole call return an empty list.
                                appInfo.appid = Convert.ToInt32(row["AppId"].ToString());
                                appInfo.appname = row["AppName"].ToString();
                                appInfo.id = Convert.ToInt32(row["TemplateId"].ToString());
                                appInfo.match = 1;
                                appInfo.md5 = row["MD5"].ToString();
                                appInfo.name = row["AppName"].ToString();
                                appInfo.rate = row["AppRate"].ToString();
                                appInfo.size = row["AppSize"].ToString();
                                string localPath = row["AppLocalPath"].ToString();
                                // Strips one leading slash or backslash so Path.Combine keeps
                                // OfflineSavePath in front.
                                if (localPath.StartsWith("/") || localPath.StartsWith("\\"))
                                {
                                    localPath = localPath.Substring(1);
                                }
                                // For example, stored apps\ab12.apk becomes <save>\apps\ab12.apk.
                                appInfo.url = Path.Combine(OfflineSavePath, localPath);
                                appInfo.version = row["AppVersion"].ToString();
                                appInfo.packagename = row["PackageName"].ToString();
                                list.Add(appInfo);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure, including a missing column, returns an empty list rather than
                // partial results.
                Logger.Logger.GetLogger(this).Error("OfflineAppUtils.GetAppList", e);
                return new List<AppInfo>();
            }
            return list;
        }

        /// <summary>
        /// 提交事务，失败时重试
        /// </summary>
        /// <param name="trans"></param>
        private void lockedCommit(SQLiteTransaction trans)
        {
            // Commit is tried up to 10 times, 100 ms apart, for up to about a second in total.
            // Only SQLiteException is retried. If every attempt fails, the last error is thrown,
            // so the caller rolls back and logs it.
            int retry = 10;
            // With retry at 1, a failure rethrows; at any higher value the loop logs, decrements,
            // sleeps and tries again.
            while (retry > 0)
            {
                try
                {
                    // Only the Commit call itself is locked, so other threads' reads and
                    // statements keep running in between.
                    lock (mCommitLock)
                    {
                        trans.Commit();
                        break;
                    }
                }
                catch (SQLiteException e)
                {
                    Logger.Logger.GetLogger(this).Error("OfflineAppUtils commit", e);
                    // The last attempt rethrows the SQLiteException so the caller's catch rolls
                    // back.
                    if (retry == 1)
                    {
                        throw;
                    }
                }
                retry--;
                // The sleep runs only after a failed attempt; a successful commit breaks out
                // before reaching it.
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// 获取离线应用列表
        /// </summary>
        /// <param name="modelId"></param>
        /// <param name="appTemplateType"></param>
        /// <param name="strPageSize"></param>
        /// <param name="strOffSet">当前页码，不是偏移量</param>
        /// <param name="sort"></param>
        /// <param name="searchName"></param>
        /// <returns></returns>
        public object GetOfflineAppList(string modelId, string appTemplateType, string strPageSize,
            string strOffSet, string sort, string searchName = null)
        {
            // Null or any value other than IPHONE_MODELID becomes ANDROID_MODELID.
            if (modelId == null || modelId != IPHONE_MODELID)
            {
                modelId = ANDROID_MODELID;
            }
            // "PACKINST" returns packs in a ResultBeanRec; every other type returns an app list in
            // a ResultBean.
            if (appTemplateType != "PACKINST")
            {
                string sType = appTemplateType;
                ResultBean resultBean = new ResultBean();
                try
                {
                    using (SQLiteConnection conn = new SQLiteConnection(StrConn))
                    {
                        conn.Open();
                        using (SQLiteCommand cmd = conn.CreateCommand())
                        {
                            // The helper fills resultBean in place; its string offset is copied
                            // through unchanged.
                            getAppListBySort(sort, sType, strPageSize, strOffSet, cmd, searchName, resultBean, modelId);
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.Logger.GetLogger(this).Error("OfflineAppUtils.GetOfflineAppList", e);
                    // On error the caller gets an empty ResultBean rather than null.
                    return new ResultBean();
                }
                return resultBean;
            }
            else
            {
                // These conversions sit outside the try, so a non-numeric size or offset reaches
                // the caller as an exception.
                int nPageSize = Convert.ToInt32(strPageSize);
                int nOffSet = Convert.ToInt32(strOffSet);
                // Paging uses 1-based positions nOffSet+1 through nOffSet+nPageSize; offset 10
                // with size 5 returns visible packs 11 to 15.
                int num = nOffSet + 1;
                int num1 = nOffSet + nPageSize;
                appTemplateType = "4";
                string recAppTable = "recPackApp";
                string recAppTemplateTableName = "recPackAppTemplate";
                // iPhone packs are read from the iPhone table pair written by UpdateOfflinePackDB.
                if (modelId.Equals(IPHONE_MODELID))
                {
                    recAppTable = "recPackIOSApp";
                    recAppTemplateTableName = "recPackAppIOSTemplate";
                }
                ResultBeanRec resultBean = new ResultBeanRec();
                try
                {
                    using (SQLiteConnection conn = new SQLiteConnection(StrConn))
                    {
                        conn.Open();
                        int i = 0;
                        using (SQLiteCommand cmd = conn.CreateCommand())
                        {
                            List<PackResultRec> recResultList = new List<PackResultRec>();
                            // Packs are ordered by PackId, highest first.
                            cmd.CommandText = "select * from " + recAppTable + " order by PackId desc";
                            DataTable recResultTable = SQLiteUtil2.ExecuteDataTable(cmd);
                            // Every pack is examined, even those outside the page, because the
                            // total count only includes packs that have an app on disk.
                            foreach (DataRow row in recResultTable.Rows)
                            {
                                List<AppResultRec> recAppList = new List<AppResultRec>();
                                PackResultRec packResultRec = new PackResultRec();
                                string packId = row["PackId"].ToString();
                                // Both queries take the pack's templates in link-table row order, so
                                // the templates and their seat and show flags line up.
                                string packTemplates = " from " + recAppTemplateTableName + " l join AppTemplate on AppTemplate.TemplateId = l.templateId where l.PackId=@packId order by l.rowid";
                                cmd.CommandText = "select AppTemplate.*" + packTemplates;
                                SQLiteParameter packIdParameter = new SQLiteParameter("@packId", packId);
                                // Template rows for this pack, in link-table order.
                                DataTable recAppTemplateTable = SQLiteUtil2.ExecuteDataTable(cmd, packIdParameter);

                                cmd.CommandText = "select l.seat as seat, l.show as show" + packTemplates;
                                DataTable twoIndex = SQLiteUtil2.ExecuteDataTable(cmd, new SQLiteParameter("@packId", packId));
                                // seat and show are read in that order into parallel arrays,
                                // indexed by m in the loop below.
                                string[] seatArray = new string[twoIndex.Rows.Count];
                                // m walks the seat and show arrays in step with the template rows.
                                int m = 0;
                                string[] showArray = new string[twoIndex.Rows.Count];
                                foreach (DataRow twoRow in twoIndex.Rows)
                                {
                                    seatArray[m] = twoRow["seat"].ToString();
                                    showArray[m] = twoRow["show"].ToString();
                                    m++;
                                }
                                m = 0;

                                long tempCapacity = 0;
                                // tempCapacity adds up only the sizes of member packages found on
                                // disk.
                                foreach (DataRow row1 in recAppTemplateTable.Rows)
                                {
                                    AppResultRec appResultRec = new AppResultRec();
                                    appResultRec.id = Convert.ToInt32(row1["TemplateId"].ToString());
                                    appResultRec.name = row1["AppName"].ToString();
                                    // Matches seats and show flags to templates by row position.
                                    appResultRec.seat = Convert.ToInt32(seatArray[m]);
                                    string iconPath = row1["AppIcon"].ToString();
                                    string iconUrl = getIconUrl(iconPath);
                                    string str = iconUrl.Replace("file:///", "");
                                    appResultRec.url = str;
                                    appResultRec.show = showArray[m].ToString();
                                    m++;

                                    string appAbsPath = "";
                                    long appSize = 0;
                                    // The first App row for this template and model supplies the
                                    // package name, local path and size.
                                    cmd.CommandText = "select * from [app] where  templateId =" + appResultRec.id + " and modelId=" + modelId;
                                    using (DataTable appTable = SQLiteUtil2.ExecuteDataTable(cmd))
                                    {
                                        if (appTable.Rows.Count != 0)
                                        {
                                            try
                                            {
                                                DataRow appRow = appTable.Rows[0];
                                                appResultRec.appIdMark = appRow["PackageName"].ToString();
                                                appAbsPath = Path.Combine(OfflineSavePath, appRow["AppLocalPath"].ToString());
                                                appSize = Convert.ToInt64(appRow["AppSize"]);
                                            }
                                            catch (Exception e)
                                            {
                                                Logger.Logger.GetLogger(this).Error("", e);
                                            }
                                        }
                                    }

                                    // appAbsPath stays "" when there is no App row, and
                                    // File.Exists("") is false, so members without a row or file
                                    // are left out.
                                    if (File.Exists(appAbsPath))
                                    {
                                        tempCapacity += appSize;
                                        recAppList.Add(appResultRec);
                                    }
                                }

                                packResultRec.id = Convert.ToInt32(packId);
                                // Bytes to megabytes rounded to two places: 3,145,728 bytes gives
                                // "约3M".
                                packResultRec.capacity = "约" + Math.Round(tempCapacity / 1024.0 / 1024.0, 2) + "M";
                                packResultRec.date = row["date"].ToString();
                                packResultRec.dlTime = row["dlTime"].ToString();
                                packResultRec.name = row["name"].ToString();
                                packResultRec.list = recAppList;
                                // Packs with no member on disk are skipped and not counted; i
                                // counts visible packs, and only those inside the window are
                                // returned.
                                if (recAppList.Count != 0)
                                {
                                    i++;
                                    if (i >= num && i <= num1)
                                    {
                                        recResultList.Add(packResultRec);
                                    }
                                }
                            }

                            resultBean.list = recResultList;
                            resultBean.pageSize = nPageSize;
                            resultBean.interfereNum = "0";
                            resultBean.offSet = nOffSet;
                            resultBean.position = "0";
                            // dataSize is the total number of visible packs, not the page length.
                            resultBean.dataSize = i;

                            // Ceiling division: 11 packs with page size 5 gives a=2.2 and b=2, so
                            // pageNum is 3; 10 packs give 2. A page size of 0 makes i / nPageSize
                            // throw, and the catch returns an empty ResultBean.
                            double a = i * 1.0 / nPageSize;
                            int b = i / nPageSize;
                            if ((a - b * 1.0) > 0)
                            {
                                resultBean.pageNum = b + 1;
                            }
                            else
                            {
                                resultBean.pageNum = b;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.Logger.GetLogger(this).Error("OfflineAppUtils.GetOfflineAppList", e);
                    // Pack-mode errors also return a ResultBean, not a ResultBeanRec.
                    return new ResultBean();
                }

                return resultBean;
            }
        }


        /// <summary>
        /// 按各种需求返回APP列表
        /// </summary>
        /// <param name="sort"></param>
        /// <param name="templateType"></param>
        /// <param name="strPageSize"></param>
        /// <param name="strOffSet"></param>
        /// <param name="cmd"></param>
        /// <param name="resultBean"></param>
        /// <param name="modelId"></param>
        private void getAppListBySort(string sort, string templateType,
            string strPageSize, string strOffSet, SQLiteCommand cmd,
            string searchName, ResultBean resultBean, string modelId)
        {
            // Starts empty: an unrecognised sort or type leaves no rows, so the result is an empty
            // page with dataSize 0.
            DataTable dt = new DataTable();


            // Non-numeric strings throw here and surface through GetOfflineAppList's catch as an
            // empty ResultBean.
            int nPageSize = Convert.ToInt32(strPageSize);
            int nOffSet = Convert.ToInt32(strOffSet);


            // "hot" orders by AppDlTime descending, "new" by AppStateDate descending, and
            // "default" by seat ascending and then AppDlTime descending; letter case is ignored.
            if (sort.Equals("hot", StringComparison.CurrentCultureIgnoreCase))
            {
                // Any type other than EXCELLENT and "0" is taken as a category id and matched as
                // "/<id>/" inside TreePath, so "12" matches "/1/12/" but not "/112/".
                if (!templateType.Equals("EXCELLENT", StringComparison.CurrentCultureIgnoreCase) && templateType != "0")
                {
                    string templateCateId = templateType;

                    if (modelId == IPHONE_MODELID)
                    {
                        // iPhone lists filter on the isAppleDown flag set by the update helpers.
                        cmd.CommandText = @"select * from AppTemplate where IsAppleDown='apple' and treePath like @treePath order by AppDlTime desc";

                        dt = SQLiteUtil2.ExecuteDataTable(cmd, new SQLiteParameter("@treePath", "%/" + templateCateId + "/%"));
                    }
                    else
                    {
                        // Android lists keep only templates that have an App row with modelId
                        // '303', the value of ANDROID_MODELID; the modelId argument itself is not
                        // bound here.
                        cmd.CommandText = @"select * from AppTemplate where templateId in(select templateId from App where modelId='303') and treePath like @treePath order by AppDlTime desc";
                        dt = SQLiteUtil2.ExecuteDataTable(cmd, new SQLiteParameter("@treePath", "%/" + templateCateId + "/%"));
                    }

                }
                else if (templateType.Equals("EXCELLENT", StringComparison.CurrentCultureIgnoreCase))
                {
                    if (modelId == IPHONE_MODELID)
                    {
                        cmd.CommandText = @"select * from AppTemplate where IsAppleDown='apple' and CateId='EXCELLENT' order by AppDlTime desc";
                        dt = SQLiteUtil2.ExecuteDataTable(cmd);
                    }
                    else
                    {
                        cmd.CommandText = @"select * from AppTemplate where templateId in(select templateId from App where modelId='303') and CateId='EXCELLENT' order by AppDlTime desc";
                        dt = SQLiteUtil2.ExecuteDataTable(cmd);
                    }


                }
                else if (templateType.Equals("FAVORITE", StringComparison.CurrentCultureIgnoreCase))
                {
                    if (modelId == IPHONE_MODELID)
                    {
                        cmd.CommandText = @"select * from AppTemplate where IsAppleDown='apple' and CateId='FAVORITE' order by AppDlTime desc";
                        dt = SQLiteUtil2.ExecuteDataTable(cmd);
                    }
                    else
                    {
                        cmd.CommandText = @"select * from AppTemplate where templateId in(select templateId from App where modelId='303') and CateId='FAVORITE' order by AppDlTime desc";
                        dt = SQLiteUtil2.ExecuteDataTable(cmd);
                    }


                }
                else if (templateType == "0")
                {
                    if (modelId == IPHONE_MODELID)
                    {
                        // Type "0" is a name search: "%" + searchName + "%" with LIKE, ordered by
                        // ID; a null searchName becomes "%%".
                        cmd.CommandText = @"select * from AppTemplate where IsAppleDown='apple' and AppName like @searchName order by ID";
                        dt = SQLiteUtil2.ExecuteDataTable(cmd, new SQLiteParameter("@searchName", "%" + searchName + "%"));
                    }
                    else
                    {
                        cmd.CommandText = @"select * from AppTemplate where templateId in(select templateId from App where modelId='303') and AppName like @searchName order by ID";

                        dt = SQLiteUtil2.ExecuteDataTable(cmd, new SQLiteParameter("@searchName", "%" + searchName + "%"));
                    }

                }

            }
            else if (sort.Equals("new", StringComparison.CurrentCultureIgnoreCase))
            {
                // Same filters as "hot", but ordered by AppStateDate, newest first.
                if (!templateType.Equals("EXCELLENT", StringComparison.CurrentCultureIgnoreCase) && templateType != "0")
                {
                    string cateId = templateType;
                    if (modelId == IPHONE_MODELID)
                    {
                        cmd.CommandText = "select * from AppTemplate where IsAppleDown='apple' and treePath like @treePath order by AppStateDate desc";
                        dt = SQLiteUtil2.ExecuteDataTable(cmd, new SQLiteParameter("@treePath", "%/" + cateId + "/%"));
                    }
                    else
                    {
                        cmd.CommandText = "select * from AppTemplate where templateId in(select templateId from App where modelId='303') and treePath like @treePath order by AppStateDate desc";
                        dt = SQLiteUtil2.ExecuteDataTable(cmd, new SQLiteParameter("@treePath", "%/" + cateId + "/%"));
                    }

                }
                else if (templateType.Equals("EXCELLENT", StringComparison.CurrentCultureIgnoreCase))
                {
                    if (modelId == IPHONE_MODELID)
                    {
                        cmd.CommandText = @"select * from AppTemplate where IsAppleDown='apple' and CateId='EXCELLENT' order by AppStateDate desc";
                        dt = SQLiteUtil2.ExecuteDataTable(cmd);
                    }
                    else
                    {
                        cmd.CommandText = @"select * from AppTemplate where templateId in(select templateId from App where modelId='303') and CateId='EXCELLENT' order by AppStateDate desc";
                        dt = SQLiteUtil2.ExecuteDataTable(cmd);
                    }


                }
                else if (templateType.Equals("FAVORITE", StringComparison.CurrentCultureIgnoreCase))
                {
                    if (modelId == IPHONE_MODELID)
                    {
                        cmd.CommandText = @"select * from AppTemplate where IsAppleDown='apple' and CateId='FAVORITE' order by AppStateDate desc";
                        dt = SQLiteUtil2.ExecuteDataTable(cmd);
                    }
                    else
                    {
                        cmd.CommandText = @"select * from AppTemplate where templateId in(select templateId from App where modelId='303') and CateId='FAVORITE' order by AppStateDate desc";
                        dt = SQLiteUtil2.ExecuteDataTable(cmd);
                    }


                }
                else if (templateType == "0")
                {
                    if (modelId == IPHONE_MODELID)
                    {
                        cmd.CommandText = @"select * from AppTemplate where IsAppleDown='apple' and AppName like @searchName order by ID";
                        dt = SQLiteUtil2.ExecuteDataTable(cmd, new SQLiteParameter("@searchName", "%" + searchName + "%"));
                    }
                    else
                    {
                        cmd.CommandText = @"select * from AppTemplate where templateId in(select templateId from App where modelId='303') and AppName like @searchName order by ID";
                        dt = SQLiteUtil2.ExecuteDataTable(cmd, new SQLiteParameter("@searchName", "%" + searchName + "%"));
                    }


                }

            }

            //按座位排序
            else if (sort.Equals("default", StringComparison.CurrentCultureIgnoreCase))
            {
                // Seat order comes from SetOfflineAppsSort, and clearSeat resets every template to
                // NOT_INTERFERE_SEAT, so unseated templates follow seated ones, tied by download
                // count.
                if (!templateType.Equals("EXCELLENT", StringComparison.CurrentCultureIgnoreCase) && templateType != "0")
                {
                    string cateId = templateType;
                    if (modelId == IPHONE_MODELID)
                    {
                        // Category lists order by InterfereSeat.
                        cmd.CommandText = @"select * from AppTemplate where IsAppleDown='apple' and treePath like @treePath order by InterfereSeat asc,AppDlTime desc";
                        dt = SQLiteUtil2.ExecuteDataTable(cmd, new SQLiteParameter("@treePath", "%/" + cateId + "/%"));
                    }
                    else
                    {
                        cmd.CommandText = @"select * from AppTemplate where templateId in(select templateId from App where modelId='303') and treePath like @treePath order by InterfereSeat asc,AppDlTime desc";
                        dt = SQLiteUtil2.ExecuteDataTable(cmd, new SQLiteParameter("@treePath", "%/" + cateId + "/%"));
                    }

                }
                else if (templateType.Equals("EXCELLENT", StringComparison.CurrentCultureIgnoreCase))
                {
                    if (modelId == IPHONE_MODELID)
                    {
                        // Excellent lists order by ExcellentSeat, the column updateExcellent and
                        // the refinement list fill.
                        cmd.CommandText = @"select * from AppTemplate where IsAppleDown='apple' and CateId='EXCELLENT' order by ExcellentSeat asc,AppDlTime desc";
                        dt = SQLiteUtil2.ExecuteDataTable(cmd);
                    }
                    else
                    {
                        cmd.CommandText = @"select * from AppTemplate where templateId in(select templateId from App where modelId='303') and CateId='EXCELLENT' order by ExcellentSeat asc,AppDlTime desc";
                        dt = SQLiteUtil2.ExecuteDataTable(cmd);
                    }


                }
                else if (templateType.Equals("FAVORITE", StringComparison.CurrentCultureIgnoreCase))
                {
                    if (modelId == IPHONE_MODELID)
                    {
                        cmd.CommandText = @"select * from AppTemplate where IsAppleDown='apple' and CateId='FAVORITE' order by ExcellentSeat asc,AppDlTime desc";
                        dt = SQLiteUtil2.ExecuteDataTable(cmd);
                    }
                    else
                    {
                        cmd.CommandText = @"select * from AppTemplate where templateId in(select templateId from App where modelId='303') and CateId='FAVORITE' order by ExcellentSeat asc,AppDlTime desc";
                        dt = SQLiteUtil2.ExecuteDataTable(cmd);
                    }

                }
                else if (templateType == "0")
                {
                    if (modelId == IPHONE_MODELID)
                    {
                        cmd.CommandText = @"select * from AppTemplate where IsAppleDown='apple' and AppName like @searchName order by ID";
                        dt = SQLiteUtil2.ExecuteDataTable(cmd, new SQLiteParameter("@searchName", "%" + searchName + "%"));
                    }
                    else
                    {
                        cmd.CommandText = @"select * from AppTemplate where templateId in(select templateId from App where modelId='303') and AppName like @searchName order by ID";
                        dt = SQLiteUtil2.ExecuteDataTable(cmd, new SQLiteParameter("@searchName", "%" + searchName + "%"));
                    }

                }

            }

            // Rows are filtered by file presence here, not in SQL, so every matching template is
            // checked even when only one page is returned.
            List<AppResult> listAppResult = new List<AppResult>();

            int i = 0;
            int count = 0;
            // 1-based window, for example offset 0 and size 10 gives positions 1 to 10.
            int beginNum = nOffSet + 1;
            int endNum = nOffSet + nPageSize;
            //判断文件是否已下载，如果没有下载则不显示该应用。
            foreach (DataRow row in dt.Rows)
            {
                int id = Convert.ToInt32(row["TemplateId"]);
                string appAbsPath = "";
                string fileSize = "";
                string appPackageName = "";
                // The template id is an int from Convert and modelId is one of the two constants,
                // which are joined directly into the SQL text.
                cmd.CommandText = "select * from [app] where  templateId =" + id + " and modelId=" + modelId;
                using (DataTable appTable = SQLiteUtil2.ExecuteDataTable(cmd))
                {
                    if (appTable.Rows.Count != 0)
                    {
                        try
                        {
                            DataRow appRow = appTable.Rows[0];
                            long size = 0;
                            long.TryParse(appRow["AppSize"].ToString(), out size);
                            // Sizes of 1024 KB or more are shown in MB: 2,621,440 bytes → 2560 KB
                            // → "2.5M"; 512,000 bytes → 500 KB → "500K".
                            double size1 = size / 1024.0;
                            if (size1 >= 1024)
                            {
                                double size2 = size1 / 1024.0;
                                fileSize = Math.Round(size2, 2) + "M";
                            }
                            else
                            {
                                fileSize = Math.Round(size1, 2) + "K";
                            }
                            appPackageName = appRow["PackageName"].ToString();
                            appAbsPath = Path.Combine(OfflineSavePath, appRow["AppLocalPath"].ToString());
                        }
                        catch (Exception e)
                        {
                            Logger.Logger.GetLogger(this).Error("", e);
                        }
                    }
                }


                // Only templates whose package file exists are counted; count runs over all of
                // them, while i counts just the rows placed on this page.
                if (File.Exists(appAbsPath))
                {
                    count++;
                    // count is 1-based, so it is compared with beginNum and endNum directly.
                    if (count >= beginNum && count <= endNum)
                    {
                        AppResult appResult = new AppResult();
                        if (row["AppDesc"] is DBNull)
                        {
                            appResult.desc = null;
                        }
                        else
                        {
                            appResult.desc = row["AppDesc"].ToString();
                        }
                        // A template stored without a download count shows 0.
                        double dlTime = row["AppDlTime"] is DBNull ? 0 : Convert.ToDouble(row["AppDlTime"]);
                        // Counts are shortened to one decimal: 123,456,789 → "1.2亿", 56,000 →
                        // "5.6万", 9,999 → "9999". The comparisons are strict, so exactly 10,000
                        // stays "10000".
                        string returnit = string.Empty;
                        if (dlTime > 100000000)
                        {
                            double dlTime1 = Math.Round(dlTime / 100000000, 1);
                            returnit = dlTime1.ToString() + "亿";
                        }
                        else if (dlTime > 10000)
                        {
                            double dlTime2 = Math.Round(dlTime / 10000, 1);
                            returnit = dlTime2.ToString() + "万";
                        }
                        else
                        {
                            // Below 10,000 the count is rounded to a whole number.
                            returnit = Math.Round(dlTime).ToString();
                        }
                        appResult.dlTime = returnit;
                        appResult.name = row["AppName"].ToString();
                        appResult.stateDate = row["AppStateDate"].ToString();
                        string iconPath = row["AppIcon"].ToString();
                        string iconUrl = getIconUrl(iconPath);
                        string str = iconUrl.Replace("file:///", "");
                        appResult.url = str;
                        // Seat here is the 0-based position within the returned page, not the
                        // stored seat value.
                        appResult.seat = i;
                        appResult.appIdMark = appPackageName;
                        appResult.fileSize = fileSize;
                        appResult.id = id;
                        i++;
                        listAppResult.Add(appResult);
                    }
                }
            }

            // dataSize is the total number of templates present on disk across all pages.
            int dataSize = count;
            resultBean.list = listAppResult;
            // The offset is echoed as the caller's string, unparsed.
            resultBean.offSet = strOffSet;
            resultBean.pageSize = nPageSize;
            resultBean.position = 0;
            resultBean.interfereNum = 0;
            resultBean.dataSize = dataSize;
            // Same ceiling division as the pack list: 21 items at 10 per page gives 3 pages.
            double a = dataSize * 1.0 / nPageSize;
            int b = dataSize / (Convert.ToInt32(strPageSize));
            if ((a - b * 1.0) > 0)
            {
                resultBean.pageNum = b + 1;
            }
            else
            {
                resultBean.pageNum = b;
            }


        }

        /// <summary>
        /// 设置页面展现顺序
        /// </summary>
        /// <param name="json"></param>
        public void SetOfflineAppsSort(string json)
        {
            // Expects a JSON object with "app", "game" and "refinement" entries, each holding
            // userId and a list of {id, interfereSeat}; the online path reads all three, the
            // offline path only "app".
            Dictionary<string, VelrinixApplicationInfo> dict = JsonConvert.DeserializeObject<Dictionary<string, VelrinixApplicationInfo>>(json);
            // Every seat is reset in its own committed transaction before the new seats are
            // written. If the write below fails, all templates remain at NOT_INTERFERE_SEAT.
            clearSeat();

            //当在线状态下或获取到干扰座位的情况下list的count > 0
            if (dict["app"].list.Count > 0)
            {
                // A non-empty app list means the server sent seats. An empty one means seats are
                // restored from UserExtInfo for this account.
                Logger.Logger.GetLogger(this).Debug("list.count > 0");
                SQLiteConnection conn = null;
                SQLiteTransaction trans = null;
                // Seats are stored per account, keyed by the userId in the "app" entry.
                string onlineUserId = dict["app"].userId;
                List<TemplateInterfere> interfere = new List<TemplateInterfere>();

                try
                {
                    conn = new SQLiteConnection(StrConn);
                    conn.Open();
                    trans = conn.BeginTransaction();
                    using (SQLiteCommand cmd = conn.CreateCommand())
                    {
                        // App and game seats are applied together to InterfereSeat; the refinement
                        // list is handled separately and goes to ExcellentSeat.
                        interfere.AddRange(dict["app"].list);
                        interfere.AddRange(dict["game"].list);

                        // A single existing row for the account sends it to the update path for
                        // all its templates.
                        cmd.CommandText = @"select id from UserExtInfo where Account=@userId";

                        //当数据库中已经存在账户的干扰，则update列表中的字段，当不存在时，Insert
                        if (SQLiteUtil2.ExecuteDataTable(cmd, new SQLiteParameter("@userId", onlineUserId)).Rows.Count > 0)
                        {
                            Logger.Logger.GetLogger(this).Debug("Update数据库前..........干扰!!!!");
                            // The update path only changes rows that already exist for the
                            // account.
                            updateInterfereWithUserId(interfere, onlineUserId, cmd, dict);
                            Logger.Logger.GetLogger(this).Debug("Update数据库hou..........干扰!!!!");
                        }
                        else
                        {
                            Logger.Logger.GetLogger(this).Debug("插入数据库前..........干扰!!!!");
                            // The first seat list for an account inserts one row per entry.
                            insertInterfereWithUserId(interfere, onlineUserId, cmd, dict);
                            Logger.Logger.GetLogger(this).Debug("插入数据库后..........!!!!!..........干扰!!!!");
                        }

                        Logger.Logger.GetLogger(this).Debug("Update模版里面前...的..........干扰!!!!");
                        // AppTemplate gets the same seats, so the "default" sort reflects them
                        // right away.
                        updateApptemplateSeat(interfere, dict, cmd);
                        Logger.Logger.GetLogger(this).Debug("Update模版里面后...的..........干扰!!!!");


                        // Stored seats and template seats commit together.
                        this.lockedCommit(trans);

                    }
                }
                catch (Exception e)
                {
                    if (trans != null)
                    {
                        trans.Rollback();
                    }
                    Logger.Logger.GetLogger(this).Error("ClientUtils.OfflineAppUtils.SetOfflineAppsSort()  " + e.Message);
                }
                finally
                {
                    if (conn != null)
                    {
                        conn.Dispose();
                        conn = null;
                    }
                }
            }
            else //这种情况出现在 离线&&数据库中不存在此账户的时候
            {
                // Offline path: the account's stored seats are copied back onto AppTemplate; an
                // account with no rows leaves every seat cleared.
                Logger.Logger.GetLogger(this).Debug("list.count <= 0");
                SQLiteConnection conn = null;
                SQLiteTransaction trans = null;

                try
                {
                    conn = new SQLiteConnection(StrConn);
                    conn.Open();
                    trans = conn.BeginTransaction();
                    string onlineUserId = dict["app"].userId;

                    DataTable dt = new DataTable();
                    using (SQLiteCommand cmd = conn.CreateCommand())
                    {
                        // Reads every stored seat row for the account.
                        cmd.CommandText = @"select * from UserExtInfo where Account=@userId";

                        dt = SQLiteUtil2.ExecuteDataTable(cmd, new SQLiteParameter("@userId", onlineUserId));

                        // A null stored seat reads back as "" and is written as such.
                        if (dt.Rows.Count > 0)
                        {
                            foreach (DataRow row in dt.Rows)
                            {
                                // Both seat columns are restored for each stored template.
                                cmd.CommandText = @"update AppTemplate set InterfereSeat=@interfereSeat,ExcellentSeat=@excllentSeat where TemplateId=@templateId";
                                SQLiteParameter[] paras = new SQLiteParameter[]{
                                    new SQLiteParameter("@interfereSeat",row["InterfereSeat"].ToString()),
                                    new SQLiteParameter("@excllentSeat",row["ExcellentSeat"].ToString()),
                                    new SQLiteParameter("@templateId",row["TemplateId"].ToString())
                            };
                                SQLiteUtil2.ExecuteNonQuery(cmd, paras);
                            }
                        }

                        this.lockedCommit(trans);

                    }
                }
                catch (Exception e)
                {
                    if (trans != null)
                    {
                        trans.Rollback();
                    }
                    Logger.Logger.GetLogger(this).Error("ClientUtils.OfflineAppUtils.SetOfflineAppsSort()  " + e.Message);
                }
                finally
                {
                    if (conn != null)
                    {
                        conn.Dispose();
                        conn = null;
                    }
                }
            }
        }

        /// <summary>
        /// 清空座位
        /// </summary>
        private void clearSeat()
        {
            SQLiteConnection conn = null;
            SQLiteTransaction trans = null;
            try
            {
                conn = new SQLiteConnection(StrConn);
                conn.Open();
                trans = conn.BeginTransaction();
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    // Resets both seat columns on every AppTemplate row to NOT_INTERFERE_SEAT.
                    cmd.CommandText = @"update AppTemplate set InterfereSeat=@interfereSeat,ExcellentSeat=@excllentSeat";
                    SQLiteParameter[] paraTemplateId = new SQLiteParameter[]{
                        new SQLiteParameter("@interfereSeat",NOT_INTERFERE_SEAT),
                        new SQLiteParameter("@excllentSeat",NOT_INTERFERE_SEAT)
                        };
                    SQLiteUtil2.ExecuteNonQuery(cmd, paraTemplateId);

                    this.lockedCommit(trans);

                }
            }
            catch (Exception)
            {
                // A failure here is rolled back silently, leaving the earlier seats in place.
                if (trans != null)
                {
                    trans.Rollback();
                }
            }
            finally
            {
                if (conn != null)
                {
                    conn.Dispose();
                    conn = null;
                }
            }
        }

        /// <summary>
        /// 当在数据库中发现账户Id存在时，更新干扰到UserExtInfo
        /// </summary>
        /// <param name="list"></param>
        /// <param name="onlineUserId"></param>
        /// <param name="cmd"></param>
        /// <param name="dict"></param>
        private void updateInterfereWithUserId(List<TemplateInterfere> list, string onlineUserId, SQLiteCommand cmd, Dictionary<string, VelrinixApplicationInfo> dict)
        {
            //先清空UserExtInfo中的Account为空的字段
            cmd.CommandText = @"delete from UserExtInfo where Account is NULL";
            // Removes rows with no account for any account, not only the current one.
            SQLiteUtil2.ExecuteNonQuery(cmd);

            // Updates only the existing rows for this account. A template new to the server list
            // gets no UserExtInfo row here, although updateApptemplateSeat still applies its seat
            // to AppTemplate.
            foreach (TemplateInterfere tf in list)
            {
                //update数据库
                cmd.CommandText = @"update UserExtInfo set InterfereSeat=@interfereSeat where Account=@accountId and TemplateId=@templateId";
                SQLiteParameter[] paras = new SQLiteParameter[]{
                    new SQLiteParameter("@interfereSeat",tf.interfereSeat),
                    new SQLiteParameter("@templateId",tf.id),
                    new SQLiteParameter("@accountId",onlineUserId)
                };
                Console.WriteLine(tf.id);
                SQLiteUtil2.ExecuteNonQuery(cmd, paras);
            }
            // Refinement seats go to ExcellentSeat on existing rows only.
            foreach (TemplateInterfere tf in dict["refinement"].list)
            {
                //update数据
                cmd.CommandText = @"update UserExtInfo set ExcellentSeat=@excellentSeat where Account=@accountId and TemplateId=@templateId";
                SQLiteParameter[] paras = new SQLiteParameter[]{
                    new SQLiteParameter("@excellentSeat",tf.interfereSeat),
                    new SQLiteParameter("@templateId",tf.id),
                    new SQLiteParameter("@accountId",onlineUserId)
                };

                SQLiteUtil2.ExecuteNonQuery(cmd, paras);
            }

        }

        /// <summary>
        /// 当账户Id在数据库中不存在时，插入干扰到UserExtInfo
        /// </summary>
        /// <param name="list"></param>
        /// <param name="onlineUserId"></param>
        /// <param name="cmd"></param>
        /// <param name="dict"></param>
        private void insertInterfereWithUserId(List<TemplateInterfere> list, string onlineUserId, SQLiteCommand cmd, Dictionary<string, VelrinixApplicationInfo> dict)
        {
            // Each app or game entry gets its own row with ExcellentSeat NOT_INTERFERE_SEAT; a
            // template listed twice produces two rows.
            foreach (TemplateInterfere tf in list)
            {
                //insert数据
                cmd.CommandText = @"insert into UserExtInfo(Account,TemplateId,InterfereSeat,ExcellentSeat) values(@Account,@TemplateId,@InterfereSeat,@ExcellentSeat)";
                SQLiteParameter[] paras = new SQLiteParameter[]{
                    new SQLiteParameter("@Account",onlineUserId),
                    new SQLiteParameter("@TemplateId",tf.id),
                    new SQLiteParameter("@InterfereSeat",tf.interfereSeat),
                    new SQLiteParameter("@ExcellentSeat",NOT_INTERFERE_SEAT)
                };
                SQLiteUtil2.ExecuteNonQuery(cmd, paras);
            }
            // A refinement entry reuses the row just inserted for the same template when there is
            // one; otherwise it adds a row with InterfereSeat NOT_INTERFERE_SEAT.
            foreach (TemplateInterfere tf in dict["refinement"].list)
            {
                cmd.CommandText = @"select id from UserExtInfo where TemplateId=@tid and Account=@usid";

                if (SQLiteUtil2.ExecuteDataTable(cmd,
                    new SQLiteParameter("@tid", tf.id), new SQLiteParameter("@usid", onlineUserId)).Rows.Count > 0)
                {

                    // The template appeared in the app or game list too, so only its excellence
                    // seat changes.
                    cmd.CommandText = @"update UserExtInfo set ExcellentSeat=@excellentSeat where TemplateId=@templateId and Account=@uid";
                    SQLiteParameter[] paras = new SQLiteParameter[]{
                    new SQLiteParameter("@excellentSeat",tf.interfereSeat),
                    new SQLiteParameter("@templateId",tf.id),
                    new SQLiteParameter("@uid",onlineUserId)
                };
                    SQLiteUtil2.ExecuteNonQuery(cmd, paras);
                }
                else
                {
                    // Parameters are bound by name, so their order in the array does not have to
                    // match the column list.
                    cmd.CommandText = @"insert into UserExtInfo(Account,TemplateId,InterfereSeat,ExcellentSeat) values(@Account,@TemplateId,@InterfereSeat,@ExcellentSeat)";
                    SQLiteParameter[] paras = new SQLiteParameter[]{
                    new SQLiteParameter("@ExcellentSeat",tf.interfereSeat),
                    new SQLiteParameter("@TemplateId",tf.id),
                    new SQLiteParameter("@InterfereSeat",NOT_INTERFERE_SEAT),
                    new SQLiteParameter("@Account",onlineUserId)
                };
                    SQLiteUtil2.ExecuteNonQuery(cmd, paras);
                }
            }
        }

        /// <summary>
        /// 更新模板中的座位
        /// </summary>
        /// <param name="list"></param>
        /// <param name="dict"></param>
        /// <param name="cmd"></param>
        private void updateApptemplateSeat(List<TemplateInterfere> list, Dictionary<string, VelrinixApplicationInfo> dict, SQLiteCommand cmd)
        {
            // Templates missing from both lists keep the NOT_INTERFERE_SEAT value set by
            // clearSeat.
            foreach (TemplateInterfere tf in list)
            {
                //update数据
                cmd.CommandText = @"update AppTemplate set InterfereSeat=@interfereSeat where TemplateId=@templateId";
                SQLiteParameter[] paras = new SQLiteParameter[]{
                    new SQLiteParameter("@interfereSeat",tf.interfereSeat),
                    new SQLiteParameter("@templateId",tf.id)
                };


                SQLiteUtil2.ExecuteNonQuery(cmd, paras);
            }

            // Refinement seats set ExcellentSeat, which orders excellent lists in "default" mode.
            foreach (TemplateInterfere tf in dict["refinement"].list)
            {
                //update数据
                cmd.CommandText = @"update AppTemplate set ExcellentSeat=@ExcellentSeat where TemplateId=@templateId";
                SQLiteParameter[] paras = new SQLiteParameter[]{
                    new SQLiteParameter("@ExcellentSeat",tf.interfereSeat),
                    new SQLiteParameter("@templateId",tf.id)
                };


                SQLiteUtil2.ExecuteNonQuery(cmd, paras);
            }
        }

        /// <summary>
        /// 获取模板图片地址
        /// </summary>
        /// <param name="iconPath"></param>
        /// <returns></returns>
        private string getIconUrl(string iconPath)
        {
            // With RelativePath, the stored icon path is joined onto OfflineSavePath; otherwise it
            // is prefixed with "app", giving app\icon\1024.png.
            if (Website.GetInstance().Type == Website.WebsiteType.RelativePath)
            {
                iconPath = Path.Combine(OfflineSavePath, iconPath);
            }
            else
            {
                // The "app" prefix is joined the same way as the cache folder path in the branch
                // above.
                iconPath = Path.Combine("app", iconPath);
            }

            return Website.GetInstance().RoutePath(iconPath);
        }


        /// <summary>
        /// Carries one template name for GetLocalApps.
        /// </summary>
        public class LocalApps
        {
            public string appName;
        }

        public List<OfflineAppUtils.LocalApps> GetLocalApps()
        {
            List<LocalApps> list = new List<LocalApps>();
            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(StrConn))
                {
                    conn.Open();
                    using (SQLiteCommand cmd = conn.CreateCommand())
                    {
                        // Returns every AppTemplate name, including templates whose package is not
                        // on disk or has no App row.
                        cmd.CommandText = @"select AppName from AppTemplate";
                        DataTable dt = SQLiteUtil2.ExecuteDataTable(cmd);
                        foreach (DataRow row in dt.Rows)
                        {
                            LocalApps localApp = new LocalApps();
                            localApp.appName = row[0].ToString();
                            list.Add(localApp);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Logger.GetLogger(this).Error("OfflineAppUtils.GetLocalApps", e);
                return new List<LocalApps>();
            }
            return list;
        }
        #region 析构函数
        /// <summary>
        /// Stops the download manager when the instance is finalized; while the static singleton
        /// field references it, that does not happen.
        /// </summary>
        ~OfflineAppUtils()
        {
            mDownloadFilesManager.Stop();
        }
        #endregion


        #region 内部类

        /// <summary>
        /// JSON shape of each "app", "game" and "refinement" entry read by SetOfflineAppsSort; of
        /// its fields, only userId and list are read there.
        /// </summary>
        private class VelrinixApplicationInfo
        {
            public string channel;
            public string region;
            public string version;
            public string position;
            /// <summary>
            /// Account key for UserExtInfo rows; the "app" entry's value is the one used.
            /// </summary>
            public string userId;
            public List<TemplateInterfere> list = new List<TemplateInterfere>();
        }

        /// <summary>
        /// One seat assignment; id and interfereSeat stay strings and are bound as SQLite
        /// parameters as they are.
        /// </summary>
        private class TemplateInterfere
        {
            public string id;
            public string interfereSeat;
        }
        #endregion
    }
}
