using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace VeldeLor
{
    #region heloper    
    /// <summary>
    /// Declared with the same signature as the ClientUtils delegate, but it is a separate type that
    /// is not interchangeable with it.
    /// </summary>
    public delegate void BeginHttpGetHandler(string url, Action<object, string> info);

    /// <summary>
    /// 数据库连接失败
    /// </summary>
    public delegate void DatabaseConnectFailed();

    /// <summary>
    /// 显示连接管理向导
    /// </summary>
    public delegate void ShowConnectionWizard(Form MainForm, bool is_show);

    /// <summary>
    /// 获取应用列表结束
    /// </summary>
    public delegate void EndGetAppList(object error, List<AppInfo> apps);

    /// <summary>
    /// 登录结束
    /// </summary>
    public delegate void EndLogin(object error, LoginInfo info);

    /// <summary>
    /// 注销结束
    /// </summary>
    public delegate void EndLogout(object error);
    #endregion

    /// <summary>
    /// Contract for login, phone connection, backup and restore, app install and firmware upgrade.
    /// Begin* methods report synchronous failures through error and completion through the
    /// callback.
    /// </summary>
    public interface IVeldeLor
    {
        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="loginParam"></param>
        /// <param name="error"></param>
        /// <param name="endLogin"></param>
        void BeginLogin(LoginParam loginParam, out object error, EndLogin endLogin);

        /// <summary>
        /// 注销
        /// </summary>
        /// <param name="error"></param>
        /// <param name="endLogin"></param>
        void BeginLogout(out object error, EndLogout endLogin);

        #region 手机连接
        /// <summary>
        /// Returns information about the phone that is currently connected.
        /// </summary>
        VelrinixMobileInfo GetCruuentMobileInfo();

        /// <summary>
        /// 手机连接事件
        /// </summary>
        event OnMobileStatusChangeEventHandler OnMobileAdd;

        /// <summary>
        /// 手机断开事件
        /// </summary>
        event OnMobileStatusChangeEventHandler OnMobileRemove;

        /// <summary>
        /// 获取当前手机屏幕
        /// </summary>
        /// <returns></returns>
        Image GetCurrentMobileScreen();

        /// <summary>
        /// 跳转全屏
        /// </summary>
        void FullScreenPlayMobileScreen();

        #endregion

        #region 备份还原

        /// <summary>
        /// 备份还原
        /// </summary>
        /// <param name="types"></param>
        void BackupAndRestore(List<BackupRestoreType> types);

        /// <summary>
        /// 传输通道状态改变事件
        /// </summary>
        event OnBackupRestoreChannelStatusChangeEventHandler OnBackupRestoreChannelStatusChangeEvent;
        /// <summary>
        /// 通信完成事件
        /// </summary>
        event OnBackupRestoreCompletedEventHandler OnBackupRestoreCompletedEvent;
        /// <summary>
        /// 备份还原通信进度事件
        /// </summary>
        event OnBackupRestoreProgressEventHandler OnBackupRestoreProgressEvent;

        #endregion

        #region 应用下载安装
        /// <summary>
        /// Folder where downloaded app packages are saved.
        /// </summary>
        string GetAppSavePath();

        /// <summary>
        /// Changes the folder used for later app downloads.
        /// </summary>
        void SetAppSavePath(string path);

        /// <summary>
        /// 获取离线下载列表
        /// </summary>
        /// <param name="error"></param>
        /// <param name="endGegAppList"></param>
        /// <returns></returns>
        bool BeginGetAppListOffline(out object error, EndGetAppList endGegAppList);

        /// <summary>
        /// 下载并安装应用
        /// </summary>
        /// <param name="ids"></param>
        void DownloadAndInstallApps(Dictionary<string, List<string>> ids);

        /// <summary>
        /// Applies the action named by type to the apps with the given ids.
        /// </summary>
        void DownloadAndInstallApps(List<string> ids, DownloadInstallType type);

        /// <summary>
        /// 下载速度变化事件
        /// </summary>
        event OnAppDownloadSpeedsEventHandler OnAppDownloadSpeedsEvent;

        /// <summary>
        /// 下载安装状态改变事件
        /// </summary>
        event OnAppDownloadInstallStatusChangedEventHandler OnAppDownloadInstallStatusChangedEvent;

        /// <summary>
        /// 成功安装应用数量变化事件
        /// </summary>
        event OnAppDownloadInstallCountChangedEventHandler OnAppDownloadInstallCountChangedEvent;

        /// <summary>
        /// 当手机安装的应用数量变化时触发
        /// </summary>
        event OnTodayInstalledMobileCountChangedEvenHandler OnTodayInstalledMobileCountChangedEven;
        #endregion

        #region 固件升级

        /// <summary>
        /// 获取升级固件保存路径
        /// </summary>
        /// <returns></returns>
        string GetFirmwareSavePath();

        /// <summary>
        /// 设置升级固件保存路径
        /// </summary>
        /// <param name="path"></param>
        void SetFirmwareSavePath(string path);

        /// <summary>
        /// 获取可用的升级固件
        /// </summary>
        /// <returns></returns>
        List<ComponentType> GetSupportComponentList();

        /// <summary>
        /// 开始下载安装组件
        /// </summary>
        /// <param name="type"></param>
        void StartDownLoadAndInstallComponent(ComponentType type);

        /// <summary>
        /// 停止下载安装组件
        /// </summary>
        void StopDownloadInstallComponent();

        /// <summary>
        /// 组件安装进度
        /// </summary>
        event OnComponentDownloadProgressEventHandler OnComponentDownloadProgressEvent;

        /// <summary>
        /// 下载失败
        /// </summary>
        event OnComponentDownloadFailEventHandler OnComponentDownloadFailEvent;

        /// <summary>
        /// 升级固件开始
        /// </summary>
        event OnComponentInstallStartEventHandler OnComponentInstallStartEvent;

        /// <summary>
        /// 升级结束
        /// </summary>
        event OnComponentInstallFinishedEventHandler OnComponentInstallFinishedEvent;

        #endregion
    }
}
