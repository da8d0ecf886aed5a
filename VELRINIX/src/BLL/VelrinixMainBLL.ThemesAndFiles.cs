/*
 * Handles calls for themes, UI package downloads, startup-at-boot settings, single-file and
 * sort-file downloads, and file-existence checks, and reports every outcome through CallJs. Each
 * result is wrapped by ToCallBackSuccessResult first. Some results go to a callback name the
 * caller passes in. Others go to the fixed names "progressUpdateCallback" and "jsEvent". The
 * fields zxMyeYfH3S, hCmy7h90FI and BeOyJ9Z669 hold downloader objects. Each is created lazily on
 * first use and has its event handlers attached only then, so later requests reuse it and just add
 * tasks. Progress, success, failure and cancel events from both FileDownload instances feed the
 * same handlers, and those handlers all post to "jsEvent".
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

using ClientUtils;
using Logger;
using Tools;
using UiResource;
using FileManager;

using Newtonsoft.Json;

namespace VELRINIX.BLL
{
    public abstract partial class VelrinixMainBLL
    {
        #region 通知界面下载UI包进度
        /// <summary>
        /// Puts the five progress values into one dictionary inside a list, so the receiver gets an
        /// array with one element, and sends it to "progressUpdateCallback". Its body is the same
        /// as OnResourcePackageProgress.
        /// </summary>
        void mResourcePackageProgress(string clientName, string uiVersion, int downloadProgress, string downloadSpeed, string extraMessage)
        {
            try
            {
                List<Dictionary<string, string>> datanew = new List<Dictionary<string, string>>();
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("clientName", clientName.ToString());
                dic.Add("uiVersion", uiVersion.ToString());
                dic.Add("downloadProgress", downloadProgress.ToString());
                dic.Add("downloadSpeed", downloadSpeed);
                dic.Add("extraMessage", extraMessage);
                datanew.Add(dic);
                object[] param = new object[1];
                param[0] = ToCallBackSuccessResult(true, datanew);

                CallJs("progressUpdateCallback", param);
            }
            catch (Exception str)
            {
                // Any exception, such as a null clientName failing on ToString, is only logged and
                // no progress is sent.
                Logger.Logger.GetLogger(this).Error("DownloadProgressChanged", str);
            }
        }

        #endregion

        #region 获取当前主题
        /// <summary>
        /// 获取当前主题
        /// </summary>
        /// <returns><see cref="string"/></returns>
        public string GetCurrentTheme()
        {
            // Passes straight through to the UiResourceManager singleton, with no caching at this
            // level.
            return UiResourceManager.GetInstance().GetCurrentTheme();
        }
        #endregion

        #region 获取主题信息
        /// <summary>
        /// 获取主题信息
        /// </summary>
        /// <param name="themeName">主题名称</param>
        /// <param name="clientName">客户端名称</param>
        /// <returns>{<see cref="string"/>主题路径}</returns>
        public string GetThemeOf(string themeName, string clientName)
        {
            // The manager takes clientName first, so the two arguments are passed in the reverse
            // of this method's own parameter order.
            return UiResourceManager.GetInstance().GetThemeOf(clientName, themeName);
        }

        #endregion

        #region 切换主题
        /// <summary>
        /// 设置主题
        /// </summary>
        /// <param name="clientName">客户端名称</param>
        /// <param name="themeName">主题名称</param>
        /// <param name="deviceType">设备类型</param>
        /// <param name="callbackStr">返回值</param>
        public void SetTheme(string clientName, string themeName, string deviceType, string callbackStr)
        {
            // The work runs on a thread-pool thread, so SetTheme returns at once. The result
            // reaches callbackStr later, from that worker thread.
            ThreadPool.QueueUserWorkItem(info =>
            {
                try
                {
                    bool isSetSuccess = UiResourceManager.GetInstance().SetTheme(themeName, true);

                    object[] param = new object[1];
                    // On success the data is null. On failure the flag is false and the data is
                    // the fixed failure message string.
                    if (isSetSuccess)
                    {
                        param[0] = ToCallBackSuccessResult(true, null);
                    }
                    else
                    {
                        param[0] = ToCallBackSuccessResult(false, "设置主题失败");
                    }

                    CallJs(callbackStr, param);
                }
                catch (Exception ex)
                {
                }
            });
        }

        #endregion

        #region 下载Ui包
        /// <summary>
        /// 下载Ui包
        /// </summary>
        /// <param name="uiInfo"></param>
        public void DownloadUiPackage(string uiInfo)
        {
            try
            {
                if (!string.IsNullOrEmpty(uiInfo))
                {
                    // A missing key throws KeyNotFoundException and a null value throws on
                    // ToString. Both are caught below and logged, and no download starts and no
                    // callback is sent.
                    var n = JsonConvert.DeserializeObject<Dictionary<string, object>>(uiInfo);
                    var json = n["clientName"].ToString();
                    var url = n["url"].ToString();
                    var name = n["uiVersion"].ToString();
                    // Creating the object and subscribing only once keeps
                    // OnResourcePackageProgress attached a single time. Subscribing on every call
                    // would send each progress event once per call made.
                    if (zxMyeYfH3S == null)
                    {
                        zxMyeYfH3S = new UiResourcePackage();
                        zxMyeYfH3S.ResourcePackageProgress += OnResourcePackageProgress;
                    }
                    // The target is a plain string concatenation of P3EyYXn08f and uiVersion with
                    // no separator added, so any separator must already end P3EyYXn08f.
                    zxMyeYfH3S.DownloadResourcePackage(json, P3EyYXn08f + name, url);
                }
            }
            catch (Exception ex)
            {
                Logger.Logger.GetLogger(this).Error("DownloadUiPackage", ex);
            }
        }
        #endregion

        #region 通知界面下载UI包进度
        /// <summary>
        /// Handler for UiResourcePackage.ResourcePackageProgress. It forwards each update to
        /// "progressUpdateCallback" as a one-item list, and a conversion failure is only logged.
        /// </summary>
        void OnResourcePackageProgress(string clientName, string uiVersion, int downloadProgress, string downloadSpeed, string extraMessage)
        {
            try
            {
                List<Dictionary<string, string>> datanew = new List<Dictionary<string, string>>();
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("clientName", clientName.ToString());
                dic.Add("uiVersion", uiVersion.ToString());
                dic.Add("downloadProgress", downloadProgress.ToString());
                dic.Add("downloadSpeed", downloadSpeed);
                dic.Add("extraMessage", extraMessage);
                datanew.Add(dic);
                object[] param = new object[1];
                param[0] = ToCallBackSuccessResult(true, datanew);

                CallJs("progressUpdateCallback", param);
            }
            catch (Exception str)
            {
                Logger.Logger.GetLogger(this).Error("DownloadProgressChanged", str);
            }
        }

        #endregion

        #region 开机启动(true 开启/false 关闭)
        /// <summary>
        /// 开启/关闭开机启动
        /// </summary>
        /// <param name="isboot">true 开启/false 关闭</param>
        /// <param name="callbackStr"></param>
        public void SetWinStart(string isboot, string callbackStr)
        {
            string response = string.Empty;

            Dictionary<string, string> dic = new Dictionary<string, string>();
            bool isb = false;
            // TryParse leaves isb false on unparsable input. So null, "" or "yes" disable startup,
            // while "True" or " true " enable it.
            bool.TryParse(isboot, out isb);

            VersionInfo Version = VersionInfo.GetCurrentVersionInfo();
            // Without a version name there is no entry name or executable to register, so the
            // caller gets a false result carrying an "error" entry.
            if (Version == null || string.IsNullOrEmpty(Version.Name))
            {
                dic.Add("error", "Error setting up self-startup!");
                response = ToCallBackSuccessResult(false, dic);
            }
            else
            {
                // The command is built from the running process's directory plus Version.Name +
                // ".exe", not from the running file's own name. For example, a process in C:\App
                // with Version.Name "Foo" gives "C:\App\Foo.exe" followed by the fixed arguments.
                FileInfo PCHelperVersion = new FileInfo(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
                if (isb)
                {
                    string getvalue = string.Empty;
                    //开启开机启动
                    if (CommonApi.SetBootProgram(true, Version.Name, PCHelperVersion.Directory.FullName + "\\" + Version.Name + ".exe -runfrom AV_Mobile -bootstart", out getvalue))
                    {
                        response = ToCallBackSuccessResult(true, null);
                    }
                    else
                    {
                        dic.Add("error", "Windows startup setting failed!");
                        response = ToCallBackSuccessResult(false, dic);
                    }
                }
                //关闭开机启动
                else
                {
                    string getvalue = string.Empty;
                    // Disabling passes the same name and command string as enabling, so both calls
                    // address the same startup entry.
                    if (CommonApi.SetBootProgram(false, Version.Name, PCHelperVersion.Directory.FullName + "\\" + Version.Name + ".exe -runfrom AV_Mobile -bootstart", out getvalue))
                    {
                        response = ToCallBackSuccessResult(true, null);
                    }
                    else
                    {
                        dic.Add("error", "Windows power off setting failed!");
                        response = ToCallBackSuccessResult(false, dic);
                    }
                }
            }
            // Every path that returns normally reaches this line. An exception from MainModule or
            // SetBootProgram is not caught here and goes to the caller without a callback.
            CallJs(callbackStr, new object[] { response });
        }
        #endregion

        #region 获取当前开机启动状态
        /// <summary>
        /// 获取当前开机启动状态
        /// </summary>
        /// <param name="callbackStr"></param>
        /// 
        public void GetWinStart(string callbackStr)
        {
            string response = string.Empty;
            Dictionary<string, string> dic = new Dictionary<string, string>();
            VersionInfo Version = VersionInfo.GetCurrentVersionInfo();
            if (Version == null || string.IsNullOrEmpty(Version.Name))
            {
                dic.Add("error", "版本不存在");
                response = ToCallBackSuccessResult(false, dic);
            }
            else
            {
                FileInfo PCHelperVersion = new FileInfo(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
                // This command string must stay identical to the one built in SetWinStart, or an
                // entry that SetWinStart created would be reported as off.
                if (CommonApi.GetBootProgram(Version.Name, PCHelperVersion.Directory.FullName + "\\" + Version.Name + ".exe -runfrom AV_Mobile -bootstart"))
                {
                    dic.Add("isbootup", "开机启动状态为开启");
                    response = ToCallBackSuccessResult(true, dic);
                }
                else
                {
                    dic.Add("isbootup", "开机启动状态为关闭");
                    // The off state is sent with a false flag, so the caller reads the success
                    // flag as "startup enabled".
                    response = ToCallBackSuccessResult(false, dic);
                }
            }
            CallJs(callbackStr, new object[] { response });
        }
        #endregion

        #region 下载单个文件
        /// <summary>
        /// 下载单个文件
        /// </summary>
        /// <param name="json">传递Json字符串参数</param>
        /// <param name="callback">JS回调</param>

        public void DownloadWebFile(string json, string callback)
        {
            try
            {
                if (!string.IsNullOrEmpty(json))
                {
                    // Every value is a string here. The keys fileuniqueId, savadir, url and time
                    // must all be present, or KeyNotFoundException is caught and logged with no
                    // callback.
                    var n = JsonConvert.DeserializeObject<Dictionary<string, string>>(json);

                    var filename = n["fileuniqueId"];
                    string savepath = P3EyYXn08f + n["savadir"];
                    string fileurl = n["url"];
                    string timestamp = n["time"];

                    // A relative url is resolved against the current working directory by
                    // DirectoryInfo.FullName. For example, "files\a" with working directory C:\App
                    // becomes "C:\App\files\a".
                    if (!string.IsNullOrEmpty(fileurl) && !Path.IsPathRooted(fileurl))
                    {
                        fileurl = new DirectoryInfo(string.Format("{0}", fileurl)).FullName;

                    }
                    // The timestamp is appended as a last path segment. If timestamp is rooted,
                    // Path.Combine returns timestamp alone, and if it is null an
                    // ArgumentNullException is caught below.
                    string path = Path.Combine(fileurl, timestamp);
                    // A new GUID is made for each call, so repeated requests for the same file
                    // become separate tasks.
                    NewTask task = new NewTask(Guid.NewGuid().ToString(), filename, savepath, path,
                        true, NewTask.DownloadTaskType.JsonReq);

                    // Unlike BeOyJ9Z669, this downloader has no DownloadCancel handler, so
                    // cancellations of its tasks send nothing to "jsEvent".
                    if (hCmy7h90FI == null)
                    {
                        hCmy7h90FI = new FileDownload();
                        hCmy7h90FI.DownloadFailed += OnTasksDownloadFailed;
                        hCmy7h90FI.DownloadSucceeded += OnTasksDownloadSucceeded;
                        hCmy7h90FI.Downloading += OnTasksDownloading;
                    }
                    hCmy7h90FI.AddTask(task);
                }
            }
            catch (Exception ex)
            {
                Logger.Logger.GetLogger(this).Error("DownloadWebFile", ex);
            }
        }
        #endregion

        #region 判断文件是否存在
        /// <summary>
        /// 判断文件是否存在
        /// </summary>
        /// <param name="json">传递Json字符串参数</param>
        /// <returns></returns>
        public void FileIsExist(string json, string callback)
        {
            try
            {
                if (!string.IsNullOrEmpty(json))
                {
                    // All three keys are required. If json is empty, or any step throws, no
                    // callback is sent.
                    var n = JsonConvert.DeserializeObject<Dictionary<string, object>>(json);
                    var savepath = n["savapath"].ToString();
                    var url = n["url"].ToString();
                    var filename = n["fileuniqueId"].ToString();
                    // The existence result becomes the success flag, with null data.
                    bool result = FileDownload.FileIsExists(savepath, url, filename);
                    CallJs(callback, new object[] { ToCallBackSuccessResult(result, null) });
                }


            }
            catch (Exception ex)
            {
                Logger.Logger.GetLogger(this).Error("FileIsExist", ex);
            }
        }
        #endregion

        #region 下载排序文件
        /// <summary>
        /// 下载排序文件
        /// </summary>
        /// <param name="json"></param>
        public void DownloadMobileFile(string json)
        {
            try
            {
                if (!string.IsNullOrEmpty(json))
                {
                    // rev must be present. It is compared case-sensitively with "N", so "n" takes
                    // the directory branch.
                    var n = JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
                    var rev = n["rev"];
                    var url = n["url"];
                    var username = n["username"];

                    var filename = n["file_name"];
                    // The path is relative, in the form username\config\file_name, so file APIs
                    // resolve it against the current working directory.
                    string fileUrl = Path.Combine(username, "config", filename);
                    if (rev.Equals("N"))
                    {
                        NewTask task = new NewTask(Guid.NewGuid().ToString(), string.Empty, url, fileUrl,
                            true, NewTask.DownloadTaskType.JsonReq);
                        // Created once and kept, so CancelDownloadMobileFile can later cancel the
                        // tasks queued here.
                        if (BeOyJ9Z669 == null)
                        {
                            BeOyJ9Z669 = new FileDownload();
                            BeOyJ9Z669.DownloadFailed += OnTasksDownloadFailed;
                            BeOyJ9Z669.DownloadSucceeded += OnTasksDownloadSucceeded;
                            BeOyJ9Z669.Downloading += OnTasksDownloading;
                            BeOyJ9Z669.DownloadCancel += this.OnTasksDownloadCancel;
                        }

                        BeOyJ9Z669.AddTask(task);
                    }
                    else
                    {
                        try
                        {
                            // CreateDirectory does not throw when the directory already exists, so
                            // an existing folder also takes this branch and reports savaStatus 4.
                            Directory.CreateDirectory(fileUrl);
                            Dictionary<string, object> dic = new Dictionary<string, object>();
                            dic.Add("isError", false);
                            dic.Add("errorMessage", "文件夹构建成功!");
                            dic.Add("savaNumber", 0);
                            dic.Add("savaStatus", 4);
                            dic.Add("savaMessage", "");
                            string str = ToCallBackSuccessResult(true, dic);
                            CallJs("jsEvent", new object[] { str });
                        }
                        catch (Exception ex)
                        {
                            Logger.Logger.GetLogger(this).Error("DownloadMobileFile", ex);
                            // If creation threw, it is attempted once more. A second throw goes to
                            // the outer catch, which logs it, and no "jsEvent" is sent.
                            Directory.CreateDirectory(fileUrl);
                            Dictionary<string, object> dic = new Dictionary<string, object>();
                            dic.Add("isError", false);
                            dic.Add("errorMessage", "文件夹已存在!");
                            dic.Add("savaNumber", 0);
                            dic.Add("savaStatus", 3);
                            dic.Add("savaMessage", "排序文件为rev版本");
                            string str = ToCallBackSuccessResult(true, dic);
                            CallJs("jsEvent", new object[] { str });
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Logger.Logger.GetLogger(this).Error("DownloadMobileFile", ex);
            }
        }
        #endregion

        #region 取消下载
        /// <summary>
        /// Subscribed only on BeOyJ9Z669, so only cancellations of sort-file downloads arrive here.
        /// The status enum is passed without an int cast, unlike the other handlers, so its JSON
        /// form depends on how ToCallBackSuccessResult serializes enums.
        /// </summary>
        void OnTasksDownloadCancel(object sender, EventArgs e)
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic.Add("isError", false);
            dic.Add("errorMessage", "用户取消下载！");
            dic.Add("savaNumber", 0);
            dic.Add("savaStatus", NewTask.DownloadTaskStatus.UserCancel);
            dic.Add("savaMessage", string.Empty);
            string str = ToCallBackSuccessResult(true, dic);
            CallJs("jsEvent", new object[] { str });
        }
        #endregion

        #region 通知界面下载进度
        /// <summary>
        /// Sends one "jsEvent" per task in e.Tasks, and an empty list sends nothing. Both
        /// downloaders share this handler, and the payload does not say which one raised it.
        /// </summary>
        void OnTasksDownloading(object sender, TasksArgs e)
        {
            Dictionary<string, object> dic;
            foreach (NewTask item in e.Tasks)
            {
                dic = new Dictionary<string, object>();
                dic.Add("isError", false);
                // errorMessage carries the progress value followed by a fixed suffix, and
                // savaNumber carries the speed. The receiver has to read these keys by these
                // meanings.
                dic.Add("errorMessage", item.DownloadProgres + ":当前文件大小");
                dic.Add("savaNumber", item.DownloadSpeed);
                dic.Add("savaStatus", (int)item.DownloadStatus);
                dic.Add("savaMessage", item.ExtraMessage);
                string str = ToCallBackSuccessResult(true, dic);


                CallJs("jsEvent", new object[] { str });
            }
        }
        #endregion

        #region 通知界面下载失败
        void OnTasksDownloadFailed(object sender, TaskArgs e)
        {
            // Failure uses the same payload shape as progress, with isError false and a true flag.
            // The receiver can tell it apart only by savaStatus.
            Dictionary<string, object> dic = new Dictionary<string, object>();

            dic.Add("isError", false);
            dic.Add("errorMessage", e.Task.DownloadProgres + ":当前文件大小");
            dic.Add("savaNumber", e.Task.DownloadSpeed);
            dic.Add("savaStatus", (int)e.Task.DownloadStatus);
            dic.Add("savaMessage", e.Task.ExtraMessage);
            string str = ToCallBackSuccessResult(true, dic);
            CallJs("jsEvent", new object[] { str });
        }
        #endregion

        #region 通知界面下载成功
        void OnTasksDownloadSucceeded(object sender, TaskArgs e)
        {
            // Success builds the same payload as failure. Only the task's DownloadStatus value
            // separates the two events for the receiver.
            Dictionary<string, object> dic = new Dictionary<string, object>();

            dic.Add("isError", false);
            dic.Add("errorMessage", e.Task.DownloadProgres + ":当前文件大小");
            dic.Add("savaNumber", e.Task.DownloadSpeed);
            dic.Add("savaStatus", (int)e.Task.DownloadStatus);
            dic.Add("savaMessage", e.Task.ExtraMessage);
            string str = ToCallBackSuccessResult(true, dic);
            CallJs("jsEvent", new object[] { str });
        }
        #endregion

        /// <summary>
        /// 取消当前下载
        /// </summary>
        public void CancelDownloadMobileFile()
        {
            // Before the first sort-file download, BeOyJ9Z669 is null and nothing happens. Tasks
            // queued on hCmy7h90FI by DownloadWebFile are not cancelled here.
            if (BeOyJ9Z669 != null)
            {
                BeOyJ9Z669.CancelAllTask();
            }
        }
    }
}
