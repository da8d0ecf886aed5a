/*
 * Serves calls from a scripted page hosted by the client: every public method takes its input as
 * JSON or plain arguments and, where it answers, returns a JSON array built by CreateJsonArray
 * through CallJs to the named callback. Task methods read and feed the task manager held in
 * AwoyvJV1gs, turning server app requests into install tasks plus optional icon download tasks.
 * Path and storage methods move values between the page, the Velrinix settings object, a key-value
 * store and a local config file. Login methods store the parsed login, push it to monitoring and
 * start a background report, while driver and ROM methods forward to the connection wizard and the
 * ROM downloader.
 */
using System;
using System.Collections.Generic;
using Tools;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using Logger;
using WelraLix;
using Newtonsoft.Json;
using UserLogin;
using NewAndroidConnectionGui;
using SolidTaskUtils;
using NewAndroidConnection;
using ClientUtils;
using Tools.KeyValueDbUtils;

namespace VELRINIX.BLL
{
    public  abstract partial class VelrinixMainBLL
    {
        #region 外观功能

        /// <summary>
        /// Builds the "finished" list from the task manager's completed tasks, skipping silent
        /// ones. An app download is listed only once its install status is AlreadyInstalled, and an
        /// image download only once its move status is MovedDone; every other type, ring tasks
        /// included, is left out. Each listed row carries operationStatus "Completed2", an empty
        /// sourceUrl and ondemand "false".
        /// </summary>
        public void GetCompleteList(string callback)
        {
            List<Dictionary<string, string>> taskList = new List<Dictionary<string, string>>();
            List<Tools.NewTask> completedIOSTaskList = this.AwoyvJV1gs.GetTaskCompletedList();
            foreach (Tools.NewTask task in completedIOSTaskList)
            {
                if(!task.IsSilent)
                {	
                    // The row is filled before the type checks, so a row whose task fails them is
                    // simply dropped and never reaches taskList.
                    Dictionary<string, string> td = new Dictionary<string, string>();
                    td.Add("taskId", task.ID);
                    td.Add("errInfo", task.ErrorInfo);
                
                    td.Add("appId", task.TemplateId);
                    td.Add("phoneType", task.PhoneType);    
                    td.Add("iconUrl",task.IconAddress);
                    td.Add("resType", task.ResourceType);

                    td.Add("appName", task.Name);
                    td.Add("appVersion", task.Version);
                    td.Add("sizeInfo", task.Size);

                    td.Add("sourceUrl", "");
                    td.Add("ondemand", "false");
                    td.Add("localDataPath", task.FilePath);


                    if (task.TaskType == Tools.NewTask.DownloadTaskType.AppDownloadTask)//应用下载
                    {
                        if (task.IsTargetInstallStatus(Tools.NewTask.InstallTaskStatus.AlreadyInstalled))
                        {
                            td.Add("operationStatus", "Completed2");	
                            taskList.Add(td);
                        }
                    }
                    else if (task.TaskType == Tools.NewTask.DownloadTaskType.ImageDownloadTask)//图片下载
                    {
                        if (task.IsTargetMoveStatus(Tools.NewTask.MoveAllStatus.MovedDone))
                        {
                            td.Add("operationStatus", "Completed2");	
                             taskList.Add(td);
                        }
                    }
                }
            }
            string retVal = CreateJsonArray(true, taskList);
            CallJs(callback, retVal);
        }

        /// <summary>
        /// Answers with an array holding one object with two ID lists. The undone list comes from
        /// all download tasks whose download status is anything but DownloadSuccess. The done list
        /// comes from the downloaded-task list with no status check. Both lists keep only
        /// non-silent app, ring and image tasks.
        /// </summary>
        public void GetTaskIdArray(string callback)
        {
            List<Dictionary<string, List<string>>> taskList = new List<Dictionary<string, List<string>>>();
            Dictionary<string, List<string>> td = new Dictionary<string, List<string>>();

            List<string> undoneTaskIdList = new List<string>();
            List<string> doneTaskIdList = new List<string>();
            List<Tools.NewTask> downloadList = this.AwoyvJV1gs.GetAllDownloadTaskList();
            foreach (Tools.NewTask task in downloadList)
            {
                if(!task.IsSilent)
                {
                if(task.TaskType == Tools.NewTask.DownloadTaskType.AppDownloadTask||
                    task.TaskType ==Tools.NewTask.DownloadTaskType.RingDownloadTask||
                    task.TaskType ==Tools.NewTask.DownloadTaskType.ImageDownloadTask)
                {
                    
                        //下载中
                        if (task.IsNotTargetDownloadStatus(
                        Tools.NewTask.DownloadTaskStatus.DownloadSuccess
                        ))
                        {
                            undoneTaskIdList.Add(task.ID);
                        }
                    }

                }
            }


           List<Tools.NewTask> downloadedList = this.AwoyvJV1gs.GetDownloadedTaskList();
            foreach (Tools.NewTask task in downloadedList)
            {
                if(!task.IsSilent)
                {
                    if (task.TaskType == Tools.NewTask.DownloadTaskType.AppDownloadTask ||
                    task.TaskType == Tools.NewTask.DownloadTaskType.RingDownloadTask ||
                    task.TaskType == Tools.NewTask.DownloadTaskType.ImageDownloadTask)
                    {

                        doneTaskIdList.Add(task.ID);

                    }
                }
            }
            // These key strings are what the page receives, so renaming either one changes the
            // reply's shape.
            td.Add("undowloadTask", undoneTaskIdList);
            td.Add("downloadedTask", doneTaskIdList);
            taskList.Add(td);
            string retVal = CreateJsonArray(true, taskList);

            CallJs(callback, retVal);
        }

        /// <summary>
        /// Expects a JSON array of objects with string values. Each entry yields an install task,
        /// queued through AddInitTask, and, when it has a download URL, an icon task queued through
        /// AddTask. One try wraps the whole loop, so a failure stops later entries while earlier
        /// ones stay queued. A "null" body deserializes to null and fails at the foreach, which is
        /// caught and logged.
        /// </summary>
        public void SetAppRequestResult(string json)
        {
            try
            {
                List<Dictionary<string, string>> jsonArr = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(json);
                foreach (Dictionary<string, string> appInfoDic in jsonArr)
                {
                    Tools.NewTask installTask = null;
                    Tools.NewTask DownloadTask = null;

                    // GetNewTaskByJson catches its own errors and hands back two nulls, so a
                    // malformed entry is skipped here rather than ending the loop.
                    GetNewTaskByJson(appInfoDic,out installTask,out DownloadTask); // 根据json解析返回安装任务和下载任务
                    if (installTask != null)
                    {
                        AwoyvJV1gs.AddInitTask(installTask);
                    }

                    if (DownloadTask != null)
                    {
                        AwoyvJV1gs.AddTask(DownloadTask, true);
                    }

                }

            }
            catch (Exception ex)
            {
            	Logger.Logger.GetLogger(this).Error("SetAppRequestResult er:" + json + "   ",ex);
            }
            
        }

        /// <summary>
        /// true maps to InstallModeEnum.Auto and false maps to WaitTaskAdd. No other mode is
        /// reachable from here.
        /// </summary>
        public  void SetAutoInstall(bool isAutoInstall)
        {
            AwoyvJV1gs.InstallMode = isAutoInstall ? TaskManager.InstallModeEnum.Auto : TaskManager.InstallModeEnum.WaitTaskAdd;
        }

        /// <summary>
        /// 根据json解析返回安装任务和下载任务
        /// </summary>
        private void GetNewTaskByJson(Dictionary<string, string> appInfoDic, out Tools.NewTask installTask, out Tools.NewTask downloadTask)
        {
            // Both outputs start as null, so an entry without a download URL leaves downloadTask
            // null, and the caller queues nothing for it.
            installTask = null;
            downloadTask = null;
            try
            {
                // The indexer throws KeyNotFoundException when any of these nine keys is absent.
                // The catch below then nulls both outputs, so the entry produces no task at all.
                string templateId = appInfoDic["templateId"];
                string phoneType = appInfoDic["phoneType"];
                string iconUrl = appInfoDic["iconUrl"];
                string downloadUrl = appInfoDic["downloadUrl"];
                string resType = appInfoDic["resType"];
                string version = appInfoDic["version"];
                string appName = appInfoDic["appName"];
                string extraMessage = appInfoDic["extraMessage"];
                string size = appInfoDic["size"];
                string fileName = this.JtSywty72t.GetVelrinixSetting().AppSavePath;
               // The task starts as AppInitTask, targeting the app save path, and resType then
               // picks the real type case-insensitively. For example, "Wallpaper" becomes
               // ImageDownloadTask. Any other value keeps AppInitTask, and a null resType throws
               // inside the try.
               installTask = new NewTask(phoneType, "", "", fileName, false, NewTask.DownloadTaskType.AppInitTask);

                if (resType.Equals("app", StringComparison.OrdinalIgnoreCase))
                {
                    installTask.TaskType = NewTask.DownloadTaskType.AppDownloadTask;
                }
                else if (resType.Equals("ring", StringComparison.OrdinalIgnoreCase))
                {
                    installTask.TaskType = NewTask.DownloadTaskType.RingDownloadTask;
                }
                else if (resType.Equals("wallpaper", StringComparison.OrdinalIgnoreCase))
                {
                    installTask.TaskType = NewTask.DownloadTaskType.ImageDownloadTask;
                }
                installTask.IsMatch = true;
                installTask.TemplateId = templateId;
                installTask.AppIdForOrder = "";
                installTask.PriorityType = NewTask.DownloadPriorityType.Hight;
                installTask.PackageName = "";

                installTask.Version = version;
                installTask.Name = appName;
                installTask.PhoneType = phoneType;
                installTask.ResourceType = resType;
                installTask.ExtraMessage = extraMessage;
                installTask.Size = size;
                // An icon task is made only when downloadUrl is non-empty. With phoneType "abc",
                // the template ID is "abc.ico" and the file is "abc.ico.png" under the "icon"
                // folder of the app save path.
                if (!string.IsNullOrEmpty(downloadUrl))
                {
                    installTask.IconUrl = downloadUrl;
                    string iconTemplateID = phoneType + ".ico";
                    string iconFileName = iconTemplateID+ ".png";
                    string iconpath = Path.Combine(this.JtSywty72t.GetVelrinixSetting().AppSavePath, 
                        "icon");
                    string iconFilePath = Path.Combine(iconpath, iconFileName);
                    // phoneType comes from the JSON and ends up in the file name, so ".." or
                    // separators in it could resolve outside the icon folder. In that case only
                    // the error is logged. The install task is still returned, but downloadTask
                    // stays null.
                    if (IsPathInsideFolder(iconpath, iconFilePath))
                    {
                        // The icon task is given Highest priority, one step above the Hight given
                        // to the install task.
                        downloadTask = new NewTask(iconTemplateID, "", downloadUrl, iconFilePath, true, NewTask.DownloadTaskType.AppInitTask);
                        downloadTask.TaskType = NewTask.DownloadTaskType.IconDownloadTask;
                        downloadTask.PriorityType = NewTask.DownloadPriorityType.Highest;
                    }
                    else
                    {
                        Logger.Logger.GetLogger(typeof(VelrinixMainBLL)).Error("getNewTaskByJson icon path outside icon folder: " + iconFilePath);
                    }
                }
            }
            catch (Exception ex)
            {
                installTask = null;
                downloadTask = null;
                Logger.Logger.GetLogger(typeof(VelrinixMainBLL)).Error("getNewTaskByJson er", ex);
            }
           
        }

        /// <summary>
        /// Both paths are fully resolved first, and the folder gets exactly one trailing separator,
        /// so "C:\a\icon" matches "C:\a\icon\x.png" but not "C:\a\iconX\x.png". The prefix test
        /// ignores case. GetFullPath throws on an invalid path, and the caller's try absorbs that.
        /// </summary>
        private static bool IsPathInsideFolder(string folder, string filePath)
        {
            string baseFull = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(filePath);
            return fullPath.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
        }

        private string XFolderDownloadUrl(string Url, string Path)
        {
            string downloadUrl = string.Empty;
            string webUrl = Url;
            string webPath = Path;
            if (Url.EndsWith("/"))
            {
                webUrl =  Url.Substring(0, Url.Length-1);
            }

            if (!Path.StartsWith("/"))
            {
                webPath = "/" + Path;
            }
            downloadUrl = webUrl + webPath;

              
            return downloadUrl;
        }

        /// <summary>
        /// A null or empty URL is logged at debug level and replaced by a fixed fallback, so
        /// P3EyYXn08f is never left empty by this method.
        /// </summary>
        public void SetXFolder(string url)
        {
            if (!string.IsNullOrEmpty(url))
            {
                this.P3EyYXn08f = url;
            }
            else
            {
                Logger.Logger.GetLogger(this).Debug("No Find Xfolder Service url");
                this.P3EyYXn08f = "http://f3.example";
            }
        }

        /// <summary>
        /// 读库的获取应用下载路径
        /// </summary>
        /// <param name="callback"></param>
        public void GetDefDownloadPath(string callback)
        {
            // Returns the default paths held in Yg0yQYkV14 and JBXyWcmtTu, not the values
            // currently saved in the settings. SetDownloadPath falls back to these same fields.
            Dictionary<string, string> downloadPath = new Dictionary<string, string>();
            downloadPath.Add("androidVelrinixAppPath", Yg0yQYkV14);
            downloadPath.Add("androidVelrinixResPath", JBXyWcmtTu);

            CallJs(callback, CreateJsonArray(true, downloadPath));
        }

        /// <summary>
        /// Each key that is missing, empty or the literal text "null" falls back to its default
        /// field independently. Invalid JSON, or a body of "null", which makes dicPath null and
        /// throws at TryGetValue, resets both paths to the defaults. Both settings are written on
        /// every call, whatever path was taken.
        /// </summary>
        public void SetDownloadPath(string json)
        {
             VelrinixSetting velrinixSetting = this.JtSywty72t.GetVelrinixSetting();
            string downloadPath = string.Empty;
            string xFolders = string.Empty;
            try
            {
                Dictionary<string, string> dicPath = JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
                dicPath.TryGetValue("androidVelrinixAppPath", out downloadPath);
                dicPath.TryGetValue("androidVelrinixResPath", out xFolders);
                if (String.IsNullOrEmpty(downloadPath)||downloadPath.Equals("null"))
                {
                    downloadPath = this.Yg0yQYkV14;
                }
                if (String.IsNullOrEmpty(xFolders)||xFolders.Equals("null"))
                {
                    xFolders = this.JBXyWcmtTu;
                }
            }
            catch (Exception e)
            {
                downloadPath = this.Yg0yQYkV14;
                xFolders = this.JBXyWcmtTu;
                Logger.Logger.GetLogger(this).Error("SetDownloadPath Json Wrong:" + json, e);
            }
            velrinixSetting.SetAppSavePath(downloadPath);
            velrinixSetting.SetFirmwareSavePath(xFolders);

        }

         /// <summary>
         /// Looks in the key-value store first and in the config file only when the stored value is
         /// null or empty. A stored empty string therefore behaves the same as a missing key. A
         /// null result is sent back as an empty string.
         /// </summary>
         public void GetLocalStorage(string key,string callback)
        {
            Dictionary<string, string> storageValue = new Dictionary<string, string>();
            string value = kn8y066T4p.GetValue(key);
            if (string.IsNullOrEmpty(value))
            {
                value = GetLocalStorageFromConfigFile(key);
            }
            storageValue.Add("value", value == null ? string.Empty : value);

            CallJs(callback, CreateJsonArray(true, storageValue));

        }




        /// <summary>
        /// The config path is the web config path with its last three characters swapped for "cfg".
        /// For example, "settings.ini" becomes "settings.cfg", and a path shorter than three
        /// characters throws. The method returns null when the file is absent, the parser returns
        /// null or the key is not found.
        /// </summary>
        string GetLocalStorageFromConfigFile(string key)
        {
            string localStorageValue = default(string);
            string localConfigUrl = VELRINIX.InnerCommon.WebConfigFilePath.Substring(0, VELRINIX.InnerCommon.WebConfigFilePath.Length - 3) + "cfg";
            //read localConfigFile

            Dictionary<string, string> dicLocalStorageBuffer;
            localStorageValue = null;
            dicLocalStorageBuffer = new Dictionary<string, string>();

            if (File.Exists(localConfigUrl))
            {
                dicLocalStorageBuffer = ClientUtils.LocalConfig.GetLocalConfigInfo(localConfigUrl);

                if (dicLocalStorageBuffer != null)
                {
                    if (dicLocalStorageBuffer.ContainsKey(key))
                    {
                        localStorageValue = dicLocalStorageBuffer[key];
                    }
                    else if (key == "Language")
                    {
                        string language = null, country = null;

                        dicLocalStorageBuffer.TryGetValue("Language", out language);
                        dicLocalStorageBuffer.TryGetValue("Country", out country);
                        if (!string.IsNullOrEmpty(language) && !string.IsNullOrEmpty(country))
                        {
                            string localStorageCode = Localizer.GetLocalStorageCode(language, country);
                            if (!string.IsNullOrEmpty(localStorageCode))
                            {
                                localStorageValue = localStorageCode;
                            }
                        }
                    }
                }
            }
            return localStorageValue;
        }

         /// <summary>
         /// The value is written unconditionally, and the reply is always success with an empty
         /// object.
         /// </summary>
         public void SetLocalStorage(string key,string value, string callback)
        {
           
            kn8y066T4p.InsertOrUpdateKeyValue(key, value);

                CallJs(callback, CreateJsonArray(true, new Dictionary<string, string>()));

        }

          /// <summary>
          /// LoginManager parses the JSON, and the parsed LoginInfo is read back into OxXyB8Hkyw.
          /// Monitoring and background reporting run only when that info has a UserInfo. CO4yHIxTqf
          /// is set to true on both branches.
          /// </summary>
          public void SetUserLoginInfo(string userInfoJson)
        {
            UserLogin.LoginManager.GetInstance().SetLoginInfo(userInfoJson);
            this.OxXyB8Hkyw =  UserLogin.LoginManager.GetInstance().GetLoginInfo();

            if (this.OxXyB8Hkyw != null && this.OxXyB8Hkyw.UserInfo != null)
            {
                Logger.Logger.GetLogger(this).Info("SetUserLoginInfo");
                ReportLoginMonitorInfo(this.OxXyB8Hkyw);
                StartReportLoginInfo(this.OxXyB8Hkyw);
            }
            else
            {
                Logger.Logger.GetLogger(this).Info("SetUserLoginInfo no user info");
            }
            this.CO4yHIxTqf = true;
        
        }

        /// <summary>
        /// Relies on the caller having checked that UserInfo is not null, while StaffInfo is
        /// optional. User fields are copied into the MonitorInfo singleton before the Countly
        /// UserLogin event is recorded, and that event also reads the MAC address and device ID
        /// from the same singleton.
        /// </summary>
        private static void ReportLoginMonitorInfo(LoginInfo loginInfo)
        {
            Tools.MonitorInfo.GetInstance().ChannelId = loginInfo.UserInfo.channelid;
            Tools.MonitorInfo.GetInstance().UserId = loginInfo.UserInfo.operuserid;
            Tools.MonitorInfo.GetInstance().UserName = loginInfo.UserInfo.username;
            Tools.MonitorInfo.GetInstance().RegionId = loginInfo.UserInfo.regionid;
            if (loginInfo.StaffInfo != null)
            {
                Tools.MonitorInfo.GetInstance().CpStaffId = loginInfo.StaffInfo.staffId;
            }
            CountlySDK.Segmentation segmentation = new CountlySDK.Segmentation();
            segmentation.Add("userId", loginInfo.UserInfo.operuserid);
            segmentation.Add("macAddress", Tools.MonitorInfo.GetInstance().MacAddress);
            segmentation.Add("deviceId", Tools.MonitorInfo.GetInstance().DeviceId);
            CountlySDK.Countly.RecordEvent(CountlySDK.CountlyEventEnum.UserLogin.ToString(), segmentation, false);
        }

        /// <summary>
        /// ReportLoginInfo runs on a new thread that is not marked as background, so it can keep
        /// the process alive until it finishes. The try covers only creating and starting the
        /// thread. An exception thrown inside ReportLoginInfo is not caught here.
        /// </summary>
        private void StartReportLoginInfo(LoginInfo loginInfo)
        {
            try
            {
                Thread reportThread = new Thread(() => ReportLoginInfo(loginInfo));
                reportThread.Start();
            }
            catch (Exception ex)
            {
                Logger.Logger.GetLogger(this).Error(ex);
            }
        }

        /// <summary>
        /// Returns true only when the proxy is enabled and auto-detect is also set. The auto-detect
        /// check is skipped when the first check is false.
        /// </summary>
        public bool CheckIEProxyResult()
        {
            return (Tools.IEProxyOptions.CheckIEProxyEnable() && Tools.IEProxyOptions.CheckIEAutoDetectProxy());
        }
        public void PopIEProxyDialog()
        {
            Tools.IEProxyOptions.PopIEProxyDialog();
        }

        #endregion
        #region AndroidAssistant
        /// <summary>
        /// These four driver and ADB actions take no input and return nothing. Each one forwards
        /// straight to the HtmlConnectionWizard singleton.
        /// </summary>
        public void NotifyUserSureUsbDebugOpen()
        {
             HtmlConnectionWizard.GetInstance().NotifyUserSureUsbDebugOpen();
        }
        public void ReInstallUsbDriver()
        {
             HtmlConnectionWizard.GetInstance().ReInstallUsbDriver();
        }
        public void ReInstallAdbDriver()
        {
             HtmlConnectionWizard.GetInstance().ReInstallAdbDriver();
        }

        public void ReStartAdbServer()
        {
            HtmlConnectionWizard.GetInstance().ReStartAdbServer();
        }
        #endregion

        /// <summary>
        /// Each object in the JSON array becomes one RomDownloadInfo and is started at once.
        /// Unknown keys are ignored, and missing keys stay as empty strings. A JSON null value
        /// fails at ToString. There is no try, so bad input throws before the callback, and ROMs
        /// already started keep downloading.
        /// </summary>
        public void DownloadRoms(string ids,string callbackStr)
        {
            List<Dictionary<string, object>> romObjList = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(ids);
            foreach (Dictionary<string, object> romDic in romObjList)
            {
                string romProductName = string.Empty;
                string romBoardId = string.Empty;
                string romFileName = string.Empty;
                string romFileSize = string.Empty;
                string romFileVersion = string.Empty;
                string romServerPath = string.Empty;
                string romID = string.Empty;
                string romDigest = string.Empty;
                string romType = string.Empty;
                string romLocalPath = string.Empty;
                foreach (KeyValuePair<string, object> item in romDic)
                {
                    if (item.Key == "productName")
                    {
                        romProductName = item.Value.ToString();
                    }
                    else if (item.Key == "boardId")
                    {
                        romBoardId = item.Value.ToString();
                    }
                    else if (item.Key == "filename")
                    {
                        romFileName = item.Value.ToString();
                    }
                    else if (item.Key == "size")
                    {
                        romFileSize = item.Value.ToString();
                    }
                    else if (item.Key == "version")
                    {
                        romFileVersion = item.Value.ToString();
                    }
                    else if (item.Key == "path")
                    {
                        romServerPath = item.Value.ToString();
                    }
                    else if (item.Key == "id")
                    {
                        romID = item.Value.ToString();
                    }
                    else if (item.Key == "md5")
                    {
                        romDigest = item.Value.ToString();
                    }
                    else if (item.Key == "filetype")
                    {
                        romType = item.Value.ToString();
                    }
                    else if (item.Key == "description")
                    {
                        // The "description" key fills the argument passed as the ROM's local path.
                        romLocalPath = item.Value.ToString();
                    }
                        
                    
                }
                // The constructor arguments are positional, so their order must match
                // RomDownloadInfo's parameter order.
                RomDownloadInfo downloadRom = new RomDownloadInfo(romProductName, romBoardId, romFileName, romFileSize, romFileVersion, romServerPath, romID, romDigest, romType, romLocalPath);
                Uu0ycbDfgj.StartDownload(downloadRom);

            }
            string resultContent = CreateJsonArray(true, null);
            CallJs(callbackStr, new object[] { resultContent });
        }

        /// <summary>
        /// Stops each ROM by ID from a JSON string array. The reply is success regardless of what
        /// StopDownload did.
        /// </summary>
        public void StopDownloadRoms(string ids,string callbackStr)
        {
            List<string> romIDList = JsonConvert.DeserializeObject<List<string>>(ids);
            foreach (string romID in romIDList)
            {
                Uu0ycbDfgj.StopDownload(romID);
            }
            string resultContent = CreateJsonArray(true, null);
            CallJs(callbackStr, new object[] { resultContent });
        }
         /// <summary>
         /// Same flow as StopDownloadRoms, but calls CancelDownload for each ID. It also always
         /// replies with success.
         /// </summary>
         public void CancelDownloadRoms(string ids,string callbackStr)
        {
             List<string> romIDList = JsonConvert.DeserializeObject<List<string>>(ids);
            foreach (string romID in romIDList)
            {
                Uu0ycbDfgj.CancelDownload(romID);
            }
            string resultContent = CreateJsonArray(true, null);
            CallJs(callbackStr, new object[] { resultContent });
        }
        /// <summary>
        /// The whole ID list goes to DeleteDownloadedRoms in one call. Unlike stop and cancel, the
        /// reply carries the boolean that call returns.
        /// </summary>
        public void DeleteRoms(string ids, string callbackStr)
        {
            bool retVal = false;
            List<string> romIDList = JsonConvert.DeserializeObject<List<string>>(ids);

            retVal = Uu0ycbDfgj.DeleteDownloadedRoms(romIDList);
            string resultContent = CreateJsonArray(retVal, null);
            CallJs(callbackStr, new object[] { resultContent });
        }
    }
}
