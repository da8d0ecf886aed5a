using System;
using System.Collections.Generic;

namespace VeldeLor
{
    /// <summary>
    /// 手机连接状态改变委托
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="velrinixMobileInfo"></param>
    public delegate void OnMobileStatusChangeEventHandler(object sender,
        VelrinixMobileInfo velrinixMobileInfo);

    /// <summary>
    /// 状态改变事件
    /// </summary>
    /// <param name="status"></param>
    public delegate void OnBackupRestoreChannelStatusChangeEventHandler(
        BackupRestoreChannelStatus status);

    /// <summary>
    /// 备份还原进度事件
    /// </summary>
    /// <param name="type"></param>
    public delegate void OnBackupRestoreProgressEventHandler(
        BackupRestoreType type, long Already,
        long Total, string Description);

    /// <summary>
    /// 备份还原完成事件
    /// </summary>
    /// <param name="type"></param>
    public delegate void OnBackupRestoreCompletedEventHandler(
        BackupRestoreType type, List<AppInfo> bkApplist);

    /// <summary>
    /// 应用下载安装速度变化事件
    /// </summary>
    /// <param name="DownloadedLength"></param>
    /// <param name="DownloadSpeed"></param>
    public delegate void OnAppDownloadSpeedsEventHandler(double DownloadedLength, double DownloadSpeed);

    /// <summary>
    /// 应用下载安装状态改变
    /// </summary>
    /// <param name="appList"></param>
    public delegate void OnAppDownloadInstallStatusChangedEventHandler(List<AppInfo> appList);

    /// <summary>
    /// 应用下载安装成功数量改变
    /// </summary>
    /// <param name="count"></param>
    public delegate void OnAppDownloadInstallCountChangedEventHandler(Int64 count);

    /// <summary>
    /// 组件下载进度事件
    /// </summary>
    /// <param name="type"></param>
    /// <param name="finished"></param>
    /// <param name="total"></param>
    public delegate void OnComponentDownloadProgressEventHandler(
        ComponentType type, Int64 finished, Int64 total);

    /// <summary>
    /// 组件下载失败事件
    /// </summary>
    /// <param name="type"></param>
    public delegate void OnComponentDownloadFailEventHandler(ComponentType type);

    /// <summary>
    /// 组件安装开始事件
    /// </summary>
    /// <param name="type"></param>
    public delegate void OnComponentInstallStartEventHandler(ComponentType type);

    /// <summary>
    /// 组件安装完成
    /// </summary>
    /// <param name="type"></param>
    public delegate void OnComponentInstallFinishedEventHandler(ComponentType type);

    /// <summary>
    /// 当手机安装的应用数量变化时触发
    /// </summary>
    /// <param name="count"></param>
    public delegate void OnTodayInstalledMobileCountChangedEvenHandler(int count);

}
