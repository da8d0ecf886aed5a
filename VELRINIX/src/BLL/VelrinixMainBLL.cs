using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Tools;
using Tools.KeyValueDbUtils;
using UiResource;
using FileManager;
using WelraLix;
using SolidTaskUtils;
using iPhoneMedia;
using UserLogin;
using System.Windows.Forms;
using ClientUtils;
using ClientUtils.CustomAppUtils;
using System.Net.Sockets;
using System.Threading;
using SilentUtils;
using Logger;
using Microsoft.Win32;


namespace VELRINIX.BLL
{
    /// <summary>
    /// FBS核心模块
    /// </summary>
    public abstract partial class VelrinixMainBLL
    {
        private object lockObj = new object();
        /// <summary>
        /// 版本信息
        /// </summary>
        protected VersionInfo mVersionInfo;
        /// <summary>
        /// fbs底层接口
        /// </summary>
        private VelrinixClient mVelrinixClient;
        /// <summary>
        /// FBS目录路径
        /// </summary>
        protected DirectoryInfo mDirinfo;
        /// <summary>
        /// 任务管理器
        /// </summary>
        private TaskManager mTaskManager;
        /// <summary>
        /// 静默管理器
        /// </summary>
        private SilentManager mSilentManager;
        /// <summary>
        /// 文件上传同步
        /// </summary>
        private FileUploadManager fileUploadManager;
        /// <summary>
        /// Dispatcher使用的timer
        /// </summary>
        private System.Windows.Forms.Timer ImageTimer = new System.Windows.Forms.Timer();
        private string mCallJsAuth;
        /// <summary>
        /// 自定义应用管理器
        /// </summary>
        private CustomAppManager mCustomAppManager;
        /// <summary>
        /// 应用app存储位置路径
        /// </summary>
        private readonly string mAppSavePath;
        /// <summary>
        /// 下载固件存储路径
        /// </summary>
        private readonly string mFirmwareSavePath;
        /// <summary>
        /// 登陆的guid
        /// </summary>
        private string mloginGuid;
        /// <summary>
        /// 登陆信息
        /// </summary>
        LoginInfo mLoginInfo;
        /// <summary>
        /// 明确是否已经正常退出
        /// </summary>
        private bool m_isExit = false;
        private string displayName;
        private KeyValueDbManager mKeyValueDbManager;
        Form1 mForm;
        iOSPhotoProvider photoProvider;
        /// <summary>
        /// 静默
        /// </summary>
        ActionState SilentInstallState;
        ActionState AppInstallState;
        ActionState FirmwareInstallState;
        object m_muti_action_lock;
        /// <summary>
        /// 固件升级
        /// </summary>
        RomDownloadManager mRomDownloadManager;

        /// <summary>
        /// 手机检索到dbManager
        /// </summary>
        private ICommonDb mInsAppDataDbManager;

        private ICommonDb mFirewareownLoadDBManager;
        private ThemeResourcePackage mThemeResourcePackage;
        
        /// <summary>
        /// 资源解压管理
        /// </summary>
        private UiResourcePackage mResourcePackage;
        /// <summary>
        /// ipk文件下载器
        /// </summary>
        private FileDownload ipkDownload = null;
        private FileDownload jdFileDownload = null;


        TcpListener myListener = null;

        Thread myThread = null;

        Dictionary<int, TcpClient> TcpClients = new Dictionary<int, TcpClient>();

        int mTcpLinkPort = 0;

        /// <summary>
        /// 服务器下载根地址（页面SetXFolder设置）
        /// </summary>
        private string P3EyYXn08f;

        /// <summary>
        /// 登录后第一次静默下载前清空静默任务列表
        /// </summary>
        private bool CO4yHIxTqf;

        #region 其他文件使用的字段名
        private VelrinixClient JtSywty72t { get { return mVelrinixClient; } }
        private VelrinixClient silentServiceImp { get { return mVelrinixClient; } }
        private string mReleaseFileDir { get { return Path.GetTempPath(); } }
        private TaskManager AwoyvJV1gs { get { return mTaskManager; } }
        private TaskManager PackageTaskManagerImp { get { return mTaskManager; } }
        private SilentManager sSCy1UYrOg { get { return mSilentManager; } }
        private FileUploadManager vX4yN2DasF { get { return fileUploadManager; } }
        private LoginInfo OxXyB8Hkyw { get { return mLoginInfo; } set { mLoginInfo = value; } }
        private LoginInfo loginInfo { get { return mLoginInfo; } }
        private System.Windows.Forms.Timer Tocyp8axfF { get { return ImageTimer; } }
        private string KodyobGfH3 { get { return mloginGuid; } set { mloginGuid = value; } }
        private string Yg0yQYkV14 { get { return mAppSavePath; } }
        private string JBXyWcmtTu { get { return mFirmwareSavePath; } }
        private KeyValueDbManager kn8y066T4p { get { return mKeyValueDbManager; } }
        private RomDownloadManager Uu0ycbDfgj { get { return mRomDownloadManager; } }
        private UiResourcePackage zxMyeYfH3S { get { return mResourcePackage; } set { mResourcePackage = value; } }
        private FileDownload hCmy7h90FI { get { return ipkDownload; } set { ipkDownload = value; } }
        private FileDownload BeOyJ9Z669 { get { return jdFileDownload; } set { jdFileDownload = value; } }
        private object c1ZykNGQx5 { get { return lockObj; } }
        private ICommonDb mMobileBackupDb { get { return mInsAppDataDbManager; } set { mInsAppDataDbManager = value; } }
        private ICommonDb mMobileRecoverDb { get { return mFirewareownLoadDBManager; } set { mFirewareownLoadDBManager = value; } }
        #endregion

        /// <summary>
        /// 应用和固件的保存路径、固件下载管理和键值数据库，都在客户端的数据目录下
        /// </summary>
        protected VelrinixMainBLL()
        {
            string dataFolder = ClientProfile.GetMobileAssistantViaDataFolder();
            Directory.CreateDirectory(dataFolder);
            mAppSavePath = Path.Combine(dataFolder, "Apps");
            mFirmwareSavePath = Path.Combine(dataFolder, "Firmware");
            mRomDownloadManager = new RomDownloadManager(mFirmwareSavePath);
            mKeyValueDbManager = new KeyValueDbManager(Path.Combine(dataFolder, "KeyValue.db"));
        }

        /// <summary>
        /// 获取手机图片Url
        /// </summary>
        /// <returns></returns>
        protected abstract string getMobilePictureUrl();
        /// <summary>
        /// 获取保存手机的路径
        /// </summary>
        /// <returns></returns>
        protected abstract string getMobilePictureSavePath();
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="BeginHttpGet"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void Init(ClientUtils.BeginHttpGetHandler BeginHttpGet)
        {
            NewAndroidConnectionGui.HtmlConnectionWizard.GetInstance().CallJSMethedHandler = new Action<string, object>((methed, value) =>
                {
                    CallJs(methed, value);
                });



            if (!string.IsNullOrEmpty(mVersionInfo.ClientType))
            {
                ResourceFileHelper.IsClientTypeExist = true;
            }
            else
            {
                ResourceFileHelper.IsClientTypeExist = false;
            }
            mVelrinixClient = VelrinixClient.GetInstance(BeginHttpGet, mVersionInfo, true);

            mVelrinixClient.OnMobileAdd +=new  VelrinixClient.MobileStatusChangeEventHandler(mVelrinixClient_OnMobileAdd);
            mVelrinixClient.OnMobileRemove += new VelrinixClient.MobileStatusChangeEventHandler(mVelrinixClient_OnMobileRemove);
            mVelrinixClient.OnFullPhoneDesGot += new EventHandler(mVelrinixClient_OnFullPhoneDesGot);

            VelrinixSetting setting = mVelrinixClient.GetVelrinixSetting();
            setting.SetAppSavePath(mAppSavePath);
            setting.SetFirmwareSavePath(mFirmwareSavePath);

            mTaskManager = mVelrinixClient.GetTaskManager();
            mTaskManager.Init(mVersionInfo.ClientTypeMode, VELRINIX.InnerCommon.TaskInfoConfigFilePath);
            mTaskManager.LoadHistoryTask();

            mTaskManager.DownloadSucceeded += OnTaskCompleted;
            mTaskManager.DownloadFailed += task_ErrorMessageEvent;
            mTaskManager.DownloadPaused += task_Update;
            mTaskManager.DownloadWaiting += new EventHandler<TaskArgs>(mTaskManager_DownloadWaiting);
            mTaskManager.Downloading += new EventHandler<TasksArgs>(task_TasksHandler);

            mTaskManager.InstallWaiting += new EventHandler<TaskArgs>(task_TaskInstalling);
            mTaskManager.Installing += new EventHandler<TaskArgs>(task_Installing);
            mTaskManager.InstallSucceeded += task_Installed;
            mTaskManager.InstallFailed += task_DownLoaded;
            mTaskManager.InstallPaused += OnTaskFailed;
            mTaskManager.BeforeStopInstaller += new EventHandler(OnCustomPhoneNumberRequested);

            mSilentManager = mVelrinixClient.GetSilentManager();
            mSilentManager.Init(mVersionInfo.ClientTypeMode);

            ImageTimer.Tick += ImageTimer_Tick;
            ImageTimer.Interval = 500;
            mRomDownloadManager.RomDownloadProgress += new Action<List<RomDownloadInfo>>(OnRomDownloadProgress);
            mVelrinixClient.TcpTunnelSuccessed += OnSuccess;
            fileUploadManager = mVelrinixClient.GetFileUploadManager();

            CefDependency.CefWrapper.GetInstance().RegisterActionHandler(handleAction);
            CefDependency.CefWrapper.GetInstance().DragDrop += new EventHandler<CefDependency.CefWrapper.DragDropEventArgs>(VELRINIXMainForm_DragDrop);
            Uninstaller.GetInstance().Uninstalling += new EventHandler<UninstallTaskArgs>(OnUninstallTaskUpdated);
            Uninstaller.GetInstance().UninstallFailed += new EventHandler<UninstallTaskArgs>(OnUninstallTaskStatusChanged);
            Uninstaller.GetInstance().UninstallSuccess += new EventHandler<UninstallTaskArgs>(OnUninstallTaskFinished);

            //客户端

            string typeMode = ((int)(mVersionInfo.ClientTypeMode)).ToString();
            SystemUtils.GetInstance().SetClientInfo(SilentUtils.AssemblyInfoStrings.Channel, mVersionInfo.ClientType,
                typeMode, mVersionInfo.Version, mVersionInfo.VersionCode);

            CountlySDK.Countly.AppVersion = mVersionInfo.Version;
            if (mVersionInfo.ClientTypeMode == ClientTypeMode.FlipView)
            {
                CountlySDK.Countly.StartSession();
            }
            else if (mVersionInfo.ClientTypeMode == ClientTypeMode.MobileDJResource)
            {
                CountlySDK.Countly.StartSession(System.Configuration.ConfigurationManager.AppSettings["analytics_app_key_jd"], System.Configuration.ConfigurationManager.AppSettings["analytics_host_jd"]);
            }

            InitTcpLink();
            DisplaySettingsChangedHelper();
            StartProcessMessageListener();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DisplaySettingsChangedHelper()
        {
            try
            {
                SystemEvents.DisplaySettingsChanged += OnDisplaySettingsChanged;
            }
            catch (ExternalException ex)
            {
                Logger.Logger.GetLogger(this).Error("&&&DisplaySettingsChangedHelper ExternalException", ex);
            }
            catch (InvalidOperationException ex)
            {
                Logger.Logger.GetLogger(this).Error("&&&DisplaySettingsChangedHelper InvalidOperationException", ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RemoveDisplaySettingsChangedHelper()
        {
            try
            {
                SystemEvents.DisplaySettingsChanged -= OnDisplaySettingsChanged;
            }
            catch (ExternalException ex)
            {
                Logger.Logger.GetLogger(this).Error("&&&DisplaySettingsChanged ExternalException", ex);
            }
            catch (InvalidOperationException ex)
            {
                Logger.Logger.GetLogger(this).Error("&&&DisplaySettingsChanged InvalidOperationException", ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnDisplaySettingsChanged(object sender, EventArgs e)
        {
            CallJs("onDisplaySettingsChanged", null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void package_DownloadIphoneComponentArgsDelegate(object sender, IphoneComponent.DownloadIphoneComponentArgs args)
        {
            Logger.Logger.GetLogger(this).Info("&&&DownloadIPhoneRunTime args.DownloadIphoneDriverResult=");
            string jsonFile = string.Empty;
            Dictionary<string, string> params_dic = new Dictionary<string, string>();
            params_dic.Add(StringConsts.ActionMethod, StringConsts.ComponentDownloadIphoneClientStatusChanged);
            if (args.DownloadIphoneDriverResult == IphoneComponent.DownloadIphoneDriverResult.Succeed)
            {
                params_dic.Add(StringConsts.DownloadResult, StringConsts.Succeed);
                params_dic.Add(StringConsts.DownloadResultMessage, string.Empty);
                params_dic.Add(StringConsts.DownloadResultArg, string.Empty);
            }
            else
            {
                params_dic.Add(StringConsts.DownloadResult, StringConsts.Fail);
                params_dic.Add(StringConsts.DownloadResultMessage, StringConsts.CommonMessage);
                params_dic.Add(StringConsts.DownloadMessageArg, string.Empty);
            }
            jsonFile = ObjectToJson(true, params_dic);
            CallJs("downLoadIphoneClientCallBack", new object[] { jsonFile });
            Logger.Logger.GetLogger(this).Info("&&&DownloadIPhoneRunTime done");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void package_ComponentProgressChangedDelegate(object sender, IphoneComponent.DownloadIphoneComponentArgs args)
        {
            Logger.Logger.GetLogger(this).Debug("&&&DownloadIphoneComponent Flash.......");
            string jsonFile = string.Empty;
            Dictionary<string, string> params_dic = new Dictionary<string, string>();
            params_dic.Add(StringConsts.ActionMethod, StringConsts.ComponentDownloadIphoneClientProgressChanged);
            params_dic.Add(StringConsts.DownloadResult, StringConsts.Succeed);
            params_dic.Add(StringConsts.DownloadResultMessage, StringConsts.CommonMessage);
            params_dic.Add(StringConsts.DownloadResultArg, args.Progress + StringConsts.Flash);
            jsonFile = ObjectToJson(true, params_dic);
            CallJs("downLoadIphoneClientCallBack", new object[] { jsonFile });
            Logger.Logger.GetLogger(this).Debug("&&&DownloadIphoneComponent Flash done");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void package_DownloadIphoneDriverDelegate(object sender, IphoneComponent.DownloadIphoneComponentArgs args)
        {
            Logger.Logger.GetLogger(this).Info("&&&DownloadIPhoneDriver Flash.......");
            string jsonFile = string.Empty;
            Dictionary<string, string> params_dic = new Dictionary<string, string>();
            params_dic.Add(StringConsts.ActionMethod, StringConsts.ComponentDownloadIphoneDriverStatusChanged);
            params_dic.Add(StringConsts.DownloadResult, StringConsts.Succeed);
            params_dic.Add(StringConsts.DownloadResultMessage, StringConsts.CommonMessage);
            params_dic.Add(StringConsts.DownloadResultArg, StringConsts.Flash);
            jsonFile = ObjectToJson(true, params_dic);
            CallJs("downLoadIphoneDriverCallBack", new object[] { jsonFile });
            Logger.Logger.GetLogger(this).Info("&&&DownloadIPhoneDriver , done");
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void package_InstallingIphoneDriverDelegate(object sender, IphoneComponent.InstallingIphoneDriverArgs args)
        {
            Logger.Logger.GetLogger(this).Info("&&&InstallingIphoneDriver");
            string jsonFile = string.Empty;
            Dictionary<string, string> params_dic = new Dictionary<string, string>();
            params_dic.Add(StringConsts.ActionMethod, StringConsts.ComponentDownloadIphoneDriverStatusChanged);
            if (args.InstallingPhoneDriverResult == IphoneComponent.InstallingIphoneDriverResult.Succeed)
            {
                params_dic.Add(StringConsts.DownloadResult, StringConsts.Succeed);
                params_dic.Add(StringConsts.DownloadResultMessage, string.Empty);
                params_dic.Add(StringConsts.DownloadResultArg, string.Empty);
            }
            else
            {
                params_dic.Add(StringConsts.DownloadResult, StringConsts.Fail);
                params_dic.Add(StringConsts.DownloadResultMessage, StringConsts.CommonMessage);
                params_dic.Add(StringConsts.DownloadResultArg, string.Empty);
            }
            jsonFile = ObjectToJson(true, params_dic);
            CallJs("installingIphoneDriverCallBack", new object[] { jsonFile });
            Logger.Logger.GetLogger(this).Info("&&&InstallingIphoneDriver Done");
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void package_ReinstallingIphoneDriverDelegate(object sender, IphoneComponent.InstallingIphoneDriverArgs args)
        {
            Logger.Logger.GetLogger(this).Info("&&&Reinstalling Driver Done");
            string jsonFile = string.Empty;
            Dictionary<string, string> params_dic = new Dictionary<string, string>();
            params_dic.Add(StringConsts.ActionMethod, StringConsts.ComponentDownloadIphoneDriverStatusChanged);
            params_dic.Add(StringConsts.DownloadResult, StringConsts.Succeed);
            params_dic.Add(StringConsts.DownloadResultMessage, StringConsts.CommonMessage);
            params_dic.Add(StringConsts.DownloadResultArg, string.Empty);
            jsonFile = ObjectToJson(true, params_dic);
            CallJs("installingIphoneDriverCallBack", new object[] { jsonFile });
            Logger.Logger.GetLogger(this).Info("&&&ReinstallingDriver Done");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CefDependency.ActionResult handleAction(Uri uri)
        {
            string actionName;
            IDictionary<string, string> parameters;

            if (CefDependency.ActionResult.getActionName(uri, out actionName, out parameters))
            {
                switch (actionName)
                {
                    case "VELRINIXKit_DownloadResourceFile":
                        return handleGetResourceFile(parameters);

                    case "VELRINIXKit_DownloadAdditionalInfo":
                        return handleAdditionalInfoFile(parameters);
                    default:

                        break;
                }
            }
            return null;
        }



        [MethodImpl(MethodImplOptions.NoInlining)]
        private CefDependency.ActionResult handleGetResourceFile(IDictionary<string, string> parameters)
        {

            string fileID = parameters[StringConsts.ResourceId];
            string filePath = System.IO.Path.Combine(getMobilePictureSavePath(), fileID);
            if (System.IO.File.Exists(filePath))
            {
                CefDependency.ActionResult result = new CefDependency.ActionResult("image/jpg", System.IO.File.OpenRead(filePath));
                return result;
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private CefDependency.ActionResult handleAdditionalInfoFile(IDictionary<string, string> parameters)
        {

            string fileID = parameters[StringConsts.ResourceId];
            string filePath = System.IO.Path.Combine(System.IO.Path.Combine(mAppSavePath, "jdActivityInfo"), fileID + ".info");
            if (System.IO.File.Exists(filePath))
            {
                CefDependency.ActionResult result = new CefDependency.ActionResult("text/plain", System.IO.File.OpenRead(filePath));
                return result;
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void CallJs(string method, params object[] args)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object EvaluateJs(string method, params object[] args)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetApkInstallLocation(int apkInstallLocation)
        {
            this.mVelrinixClient.SetApkInstallLocation((ApkInstallLocationMode)apkInstallLocation);
        }

        /// <summary>
        /// 获取刷新手机图标
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ImageTimer_Tick(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(mloginGuid))
            {
                RefreshMobilePicture(mloginGuid);
            }
        }
        /// <summary>
        /// 当应用下载添加时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void mTaskManager_InstallTaskAdded(object sender, MusicTaskArgs e)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void mTaskManager_UninstallTaskAdded(object sender, MusicTaskArgs e)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void mTaskManager_InstallTaskFail(object sender, MusicTaskArgs e)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void mTaskManager_UninstallTaskSucceeded(object sender, MusicTaskArgs e)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void mTaskManager_UninstallTaskFail(object sender, MusicTaskArgs e)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void mTaskManager_DownloadWaiting(object sender, TaskArgs e)
        {
            NewTask task = e.Task;
            if (!task.IsSilent)
            {
                Dictionary<string, string> taskInfo = new Dictionary<string, string>();
                taskInfo.Add(StringConsts.ActionMethod, task.ID);
                taskInfo.Add(StringConsts.NowState, task.DownloadProgres.ToString() + StringConsts.Percent);
                taskInfo.Add(StringConsts.UsedTime, string.Empty);
                taskInfo.Add(StringConsts.TaskType, StringConsts.Download);
                taskInfo.Add(StringConsts.DownloadCode, StringConsts.Pending);
                taskInfo.Add(StringConsts.AppInstallCode, string.Empty);
                taskInfo.Add(StringConsts.TemplateID, task.TemplateId);
                taskInfo.Add(StringConsts.Name, task.Name);
                taskInfo.Add(StringConsts.PhoneType, task.PhoneType);
                taskInfo.Add(StringConsts.ResourceType, task.ResourceType);
                taskInfo.Add(StringConsts.Version, task.Version);
                taskInfo.Add(StringConsts.Size, task.Size);
                taskInfo.Add(StringConsts.IconAddress, task.IconAddress);
                taskInfo.Add(StringConsts.FilePath, task.FilePath);
                List<Dictionary<string, string>> valueList = new List<Dictionary<string, string>>();
                valueList.Add(taskInfo);
                string jsonValue = ObjectToJson(true, valueList);
                CallJs("activateTask", new object[] { jsonValue });

            }
        }
    }
}
