using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using WelraLix;
using Logger;
using System.Diagnostics;
using Tools;
using UiResource;

namespace VELRINIX.BLL
{
    /// <summary>
    /// JavaScript和C#通信的桥梁类
    /// </summary>
    public abstract partial class VelrinixMainBLL
    {
        #region 固件管理相关
        /// <summary>
        /// 获取下固件列表
        /// </summary>
        public void GetLocalRoms(string callbackStr)
        {
            try
            {
                List<RomDownloadInfo> cacheRomList = this.mRomDownloadManager.GetDownloadedRoms();

                List<Dictionary<string, string>> romDictionaryList = new List<Dictionary<string, string>>();

                foreach (RomDownloadInfo info in cacheRomList)
                {
                    Dictionary<string, string> romDictionary = new Dictionary<string, string>();
                    romDictionary.Add("ID", info.ID);
                    romDictionary.Add("FileName", info.FileName);
                    romDictionary.Add("MD5", info.MD5);
                    romDictionary.Add("Size", info.Size);
                    romDictionary.Add("Url", info.Url);
                    romDictionary.Add("Icon", info.Icon);
                    romDictionary.Add("PackageName", info.PackageName);
                    romDictionary.Add("StateDate", info.StateDate);
                    romDictionary.Add("ModelName", info.ModelName);
                    romDictionary.Add("AndroidVersion", info.AndroidVersion);
                    string relativePath = info.Path.Replace(ClientProfile.GetMobileAssistantViaDataFolder(), "{icloudloader}");
                    romDictionary.Add("Path", relativePath);
                    romDictionaryList.Add(romDictionary);
                }

                string jsonStr = ToJsonDataString(true, romDictionaryList);
                this.CallJs(callbackStr, jsonStr);
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// 选择路径
        /// </summary>
        public void ChooseRomPath(string callbackStr)
        {
            try
            {
                VelrinixSetting velrinixSetting = mVelrinixClient.GetVelrinixSetting();
                string firmwareSavePath = velrinixSetting.FirmwareSavePath;

                Dictionary<string, string> pathDictionary = new Dictionary<string, string>();

                if (!String.IsNullOrEmpty(firmwareSavePath) && Directory.Exists(firmwareSavePath))
                {
                    OpenFileDialog dialog = new OpenFileDialog();
                    dialog.RestoreDirectory = true;
                    dialog.InitialDirectory = firmwareSavePath;
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        string path = dialog.FileName;
                        path = path.Replace(@"\", "/");
                        pathDictionary.Add("path", path);
                        string fileExName = string.Empty;
                        fileExName = dialog.FileName.Substring(dialog.FileName.LastIndexOf('.') + 1, 3).ToLower();
                        if (fileExName == "otp")
                        {
                            pathDictionary.Add("result", "");
                        }
                        else
                        {
                            pathDictionary.Add("result", Language.Lang.InvalidKeyfile);
                        }
                    }
                    else
                        return;
                }
                else
                {
                    pathDictionary.Add("result", Language.Lang.FirmwareSavePathIsEmpty);
                }

                string jsonStr = ToJsonDataString(true, pathDictionary);
                this.CallJs(callbackStr, jsonStr);
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// 搞机
        /// </summary>
        public void KeyFlash(string path, string callbackStr)
        {
            Dictionary<string, string> resultDictionary = new Dictionary<string, string>();
            if (System.IO.File.Exists(path))
            {
                System.Diagnostics.Process.Start(path);
                resultDictionary.Add("result", string.Empty);
            }
            else
            {
                resultDictionary.Add("result", Language.Lang.TheKeyFileDoesNotExist);
            }

            string jsonStr = ToJsonDataString(true, resultDictionary);
            this.CallJs(callbackStr, jsonStr);
        }

        /// <summary>
        /// 打开固件文件夹
        /// </summary>
        public void OpenRomFolder()
        {
            VelrinixSetting velrinixSetting = mVelrinixClient.GetVelrinixSetting();
            string firmwareSavePath = velrinixSetting.FirmwareSavePath;
            if (!string.IsNullOrEmpty(firmwareSavePath) && Directory.Exists(firmwareSavePath))
            {
                System.Diagnostics.Process.Start(firmwareSavePath);
            }
        }

        /// <summary>
        /// 下载进度通知
        /// </summary>
        /// <param name="romDownloadInfoList">下载信息列表</param>
        private void OnRomDownloadProgress(List<RomDownloadInfo> romDownloadInfoList)
        {
            try
            {
                List<Dictionary<string, string>> romDictionaryList = new List<Dictionary<string, string>>();
                foreach (RomDownloadInfo info in romDownloadInfoList)
                {
                    Dictionary<string, string> romDictionary = new Dictionary<string, string>();
                    romDictionary.Add("ID", info.ID);

                    int percent = 0;

                    if (info.Already != 0)
                    {
                        percent = (int)(info.Already / (info.Total * 1.0) * 100);
                    }

                    romDictionary.Add("Percent", percent + "%");

                    double speed = 0;

                    if (info.Speed < 100)
                    {
                        speed = info.Speed;
                    }
                    else
                    {
                        speed = (int)info.Speed;
                    }

                    romDictionary.Add("Speed", speed + "KB");

                    string status = string.Empty;
                    if (info.RomDownloadStauts == RomDownloadStauts.Waitting)
                    {
                        status = "waiting";
                    }
                    else if (info.RomDownloadStauts == RomDownloadStauts.Downloading)
                    {
                        status = "downloading";
                    }
                    else if (info.RomDownloadStauts == RomDownloadStauts.Pause)
                    {
                        status = "pause";
                    }
                    else if (info.RomDownloadStauts == RomDownloadStauts.Success)
                    {
                        status = "success";
                    }
                    romDictionary.Add("Status", status);
                    romDictionary.Add("Path", info.Path);
                    romDictionaryList.Add(romDictionary);
                }

                string jsonStr = ToJsonDataString(true, romDictionaryList);
                this.CallJs("mamFirmwareDownloader.render.onDownloadProgress", jsonStr);
            }
            catch (Exception ex)
            {

            }
        }
        #endregion

        public void ShowBackupDefaultFolder(string callbackStr)
        {
            List<Dictionary<string, string>> result = new List<Dictionary<string, string>>();
            Dictionary<string, string> subResult = new Dictionary<string, string>();
            string dirPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "userdata");
            if (!Directory.Exists(dirPath))
            {
                Logger.Logger.GetLogger(this).Info(@"create the folder:" + dirPath);
                Directory.CreateDirectory(dirPath);
            }

            subResult.Add("path", dirPath);
            result.Add(subResult);

            string jsonStr = ToJsonDataString(true, result);
            this.CallJs(callbackStr, jsonStr);
        }


        /// <summary>
        /// 选择文件夹
        /// </summary>
        /// <param name="oldPath">设置旧的路径</param>
        /// <param name="callbackStr">返回的js方法</param>
        public void ShowSelectFolderDialog(string oldPath, string callbackStr)
        {
            if (!ProtectForm())
            {
                return;
            }
            string initialDirectory = string.Empty;
            Dictionary<string, string> jsonInfo = JsonConvert.DeserializeObject<Dictionary<string, string>>(oldPath);
            if (jsonInfo.Count > 0 && jsonInfo.ContainsKey("old_path"))
            {
                initialDirectory = jsonInfo["old_path"];
            }

            FolderBrowserDialog folderPathBP = new FolderBrowserDialog();
            folderPathBP.ShowNewFolderButton = true;
            if (String.IsNullOrEmpty(initialDirectory))
            {
                folderPathBP.RootFolder = Environment.SpecialFolder.DesktopDirectory;
            }
            else
            {
                folderPathBP.SelectedPath = initialDirectory;
            }

            if (folderPathBP.ShowDialog() == DialogResult.OK)
            {
                List<Dictionary<string, string>> result = new List<Dictionary<string, string>>();
                Dictionary<string, string> subResult = new Dictionary<string, string>();
                subResult.Add("path", folderPathBP.SelectedPath);
                result.Add(subResult);

                string jsonStr = ToJsonDataString(true, result);
                this.CallJs(callbackStr, jsonStr);
            }
        }

        /// <summary>
        /// 选择文件
        /// </summary>
        /// <param name="json">设置旧的路径</param>
        /// <param name="callbackStr">返回的js方法</param>
        public void ShowSelectFileDialog(string json, string callbackStr)
        {
            if (!ProtectForm())
            {
                return;
            }

            Logger.Logger.GetLogger(this).Info("打开文件管理器，参数：" + json);
            try
            {
                string intialDir = string.Empty;
                string filter = string.Empty;

                OpenFileDialog dialog = new OpenFileDialog();
                dialog.RestoreDirectory = true;
                if (!string.IsNullOrEmpty(json))
                {
                    Dictionary<string, string> jsonInfo = JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
                    if (jsonInfo.Count > 0)
                    {
                        if (jsonInfo.ContainsKey("initial_dir"))
                        {
                            intialDir = jsonInfo["initial_dir"];
                        }

                        if (jsonInfo.ContainsKey("filter"))
                        {
                            filter = jsonInfo["filter"];
                        }

                        if (File.Exists(intialDir))
                        {
                            FileInfo fileInfo = new FileInfo(intialDir);
                            intialDir = fileInfo.DirectoryName;
                        }
                    }
                }

                if (string.IsNullOrEmpty(intialDir))
                {
                    intialDir = Environment.GetFolderPath(Environment.SpecialFolder.MyComputer);
                    Logger.Logger.GetLogger(this).Info("默认设置为：" + intialDir);
                }

                dialog.InitialDirectory = intialDir;
                dialog.Filter = (string.IsNullOrEmpty(filter)) ? "所有文件|*.*" : filter;
                dialog.CheckFileExists = true;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    List<Dictionary<string, string>> result = new List<Dictionary<string, string>>();
                    Dictionary<string, string> subResult = new Dictionary<string, string>();
                    subResult.Add("files", dialog.FileName);
                    result.Add(subResult);
                    string jsonStr = ToJsonDataString(true, result);
                    this.CallJs(callbackStr, jsonStr);
                }
            }
            catch (Exception ex)
            {
                Logger.Logger.GetLogger(this).Error(ex);
            }
        }

        /// <summary>
        /// 选择多个文件
        /// </summary>
        /// <param name="json">设置旧的路径</param>
        /// <param name="callbackStr">返回的js方法</param>
        public void ShowSelectMultiFilesDialog(string json, string callbackStr)
        {
            if (!ProtectForm())
            {
                return;
            }

            string resultStr = string.Empty;
            try
            {
                string intialDir = string.Empty;
                string filter = string.Empty;

                OpenFileDialog dialog = new OpenFileDialog();
                dialog.RestoreDirectory = true;
                if (!string.IsNullOrEmpty(json))
                {
                    Dictionary<string, string> jsonInfo = JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
                    if (jsonInfo.Count > 0)
                    {
                        if (jsonInfo.ContainsKey("initial_dir"))
                        {
                            intialDir = jsonInfo["initial_dir"];
                        }

                        if (jsonInfo.ContainsKey("filter"))
                        {
                            filter = jsonInfo["filter"];
                        }

                        if (File.Exists(intialDir))
                        {
                            FileInfo fileInfo = new FileInfo(intialDir);
                            intialDir = fileInfo.DirectoryName;
                        }
                    }
                }

                if (string.IsNullOrEmpty(intialDir))
                {
                    intialDir = Environment.GetFolderPath(Environment.SpecialFolder.MyComputer);
                    Logger.Logger.GetLogger(this).Info("文件管理器初始位置：" + intialDir);
                }

                dialog.InitialDirectory = intialDir;
                dialog.Filter = (string.IsNullOrEmpty(filter)) ? "所有文件|*.*" : filter;
                dialog.CheckFileExists = true;
                dialog.SupportMultiDottedExtensions = true;
                dialog.Multiselect = true;

                Dictionary<string, List<string>> result = new Dictionary<string, List<string>>();

                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    string[] fileNames = dialog.FileNames;
                    if (fileNames != null && fileNames.Length > 0)
                    {
                        List<string> pathList = new List<string>();
                        for (int i = 0; i < fileNames.Length; i++)
                        {
                            pathList.Add(fileNames[i]);
                        }

                        result.Add("files", pathList);
                    }
                }
                resultStr = ToJsonDataString(true, result);
            }
            catch (Exception ex)
            {
                resultStr = "error";
                Logger.Logger.GetLogger(this).Error(ex);
            }

            this.CallJs(callbackStr, resultStr);
        }

        /// <summary>
        /// 打开文件夹
        /// </summary>
        /// <param name="json"></param>
        /// <param name="callbackStr"></param>
        public void OpenFolder(string json, string callbackStr)
        {
            if (!ProtectForm())
            {
                return;
            }
            string path = string.Empty;
            Dictionary<string, string> jsonInfo = JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
            if (jsonInfo.Count > 0)
            {
                if (jsonInfo.ContainsKey("path"))
                {
                    path = jsonInfo["path"];
                    if (!Directory.Exists(path) && File.Exists(path))
                    {
                        FileInfo fileInfo = new FileInfo(path);
                        path = fileInfo.DirectoryName;
                    }
                }
            }

            string openFolderResult = string.Empty;

            if (Directory.Exists(path))
            {
                System.Diagnostics.Process.Start(path);
            }
            else
            {
                openFolderResult = Language.Lang.FolderNotExist;
            }

            List<Dictionary<string, string>> result = new List<Dictionary<string, string>>();
            Dictionary<string, string> subResult = new Dictionary<string, string>();
            subResult.Add("path", path);
            subResult.Add("result", openFolderResult);
            result.Add(subResult);

            string jsonStr = ToJsonDataString(true, result);
            this.CallJs(callbackStr, jsonStr);
        }

        /// <summary>
        /// 打开文件
        /// </summary>
        /// <param name="json"></param>
        /// <param name="callbackStr"></param>
        public void OpenFile(string json, string callbackStr)
        {
            if (!ProtectForm())
            {
                return;
            }
            string path = string.Empty;
            string arguments = string.Empty;
            Dictionary<string, string> jsonInfo = JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
            if (jsonInfo.Count > 0)
            {
                if (jsonInfo.ContainsKey("path"))
                {
                    path = jsonInfo["path"];
                }
                if (jsonInfo.ContainsKey("path"))
                {
                    path = jsonInfo["path"];
                }
            }

            string openFileResult = string.Empty;
            if (File.Exists(path))
            {
                FileInfo fileInfo = new FileInfo(path);
                Process process = new Process();
                process.StartInfo.FileName = path;
                process.StartInfo.WorkingDirectory = fileInfo.DirectoryName;
                process.StartInfo.Arguments = arguments;
                process.Start();
            }
            else
            {
                openFileResult = Language.Lang.FileNotExist;
            }

            List<Dictionary<string, string>> result = new List<Dictionary<string, string>>();
            Dictionary<string, string> subResult = new Dictionary<string, string>();
            subResult.Add("path", path);
            subResult.Add("result", openFileResult);
            result.Add(subResult);

            string jsonStr = ToJsonDataString(true, result);
            this.CallJs(callbackStr, jsonStr);
        }

        /// <summary>
        /// 设置备份数据库
        /// </summary>
        /// <param name="section"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool PutMobileBackupInfo(string section, string key, string value)
        {
            try
            {
                this.mMobileBackupDb.Put(section, key, value);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Logger.GetLogger(this).Error("设置手机备份数据库异常", ex);
            }

            return false;
        }

        /// <summary>
        /// 获得备份设置
        /// </summary>
        /// <param name="section"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public string GetMobileBackupInfo(string section, string key)
        {
            try
            {
                return this.mMobileRecoverDb.Get(section, key);
            }
            catch (Exception ex)
            {
                Logger.Logger.GetLogger(this).Error("获取手机备份数据库异常", ex);
            }

            return string.Empty;
        }

        /// <summary>
        /// 清除备份设置
        /// </summary>
        /// <param name="section"></param>
        /// <returns></returns>
        public bool ClearMobileBackupInfo(string section)
        {
            try
            {
                return this.mMobileBackupDb.Clear(section);
            }
            catch (Exception ex)
            {
                Logger.Logger.GetLogger(this).Error("清除手机备份数据源异常", ex);
            }

            return false;
        }

        /// <summary>
        /// 手机备份
        /// </summary>
        public void MobileInfoBackup(string filePath)
        {
            try
            {
                string backupFilePath = string.Format(@"{0}/{1}-backup.db", filePath, DateTime.Now.ToString("yyyy-MM-dd-ss"));
                this.mMobileBackupDb = CommonDbFactory.Create(backupFilePath, CommonDbTypeMode.SQLiteMode);
            }
            catch (Exception ex)
            {
                Logger.Logger.GetLogger(this).Error("手机备份异常：", ex);
            }
        }

        /// <summary>
        /// 手机恢复
        /// </summary>
        /// <param name="filePath"></param>
        public void MobileInfoRecover(string filePath)
        {
            try
            {
                this.mMobileRecoverDb = CommonDbFactory.Create(filePath, CommonDbTypeMode.SQLiteMode);
            }
            catch (Exception ex)
            {
                Logger.Logger.GetLogger(this).Error("手机恢复数据读取异常：", ex);
            }
        }

        /// <summary>
        /// 下载主题包
        /// </summary>
        /// <param name="data"></param>
        public void DownloadThemePackage(string data)
        {
            if (!ProtectForm())
            {
                return;
            }
            try
            {
                if (!string.IsNullOrEmpty(data))
                {
                    Dictionary<string, object> jsonInfo = JsonConvert.DeserializeObject<Dictionary<string, object>>(data);
                    if (mThemeResourcePackage == null)
                    {
                        this.mThemeResourcePackage = new ThemeResourcePackage();
                        this.mThemeResourcePackage.ResourcePackageProgress += new ResourcePackage.ResourcePackageProgressEventHandler(mResourcePackageProgress);
                        this.mThemeResourcePackage.ToJsonDataString = ToJsonDataString;
                    }
                    string downloadUrl = jsonInfo["downloadUrl"].ToString();
                    string fileName = jsonInfo["fileName"].ToString();
                    string salt = jsonInfo["salt"].ToString();
                    this.mThemeResourcePackage.ThemePackageName = jsonInfo["themePackageName"].ToString();
                    this.mThemeResourcePackage.DownloadResourcePackage(downloadUrl, this.mReleaseFileDir + fileName, salt);
                }
            }
            catch (Exception ex)
            {
                Logger.Logger.GetLogger(this).Error("下载主题包异常：", ex);
            }
        }
    }
}
