namespace VeldeLor
{
    /// <summary>
    /// 备份还原类型
    /// RESTORE：还原
    /// BACKUP：备份
    /// </summary>
    public enum BackupRestoreType
    {
        /// <summary>
        /// 备份联系人
        /// </summary>
        BACK_CONTACT,

        /// <summary>
        /// 备份短信
        /// </summary>
        BACK_SMS,

        /// <summary>
        /// 备份通话记录
        /// </summary>
        BACK_CALLLOG,

        /// <summary>
        /// 清空覆盖联系人
        /// </summary>
        RESTORE_CONTACT_CLEAR_COVER,

        /// <summary>
        /// 追加联系人
        /// </summary>
        RESTORE_CONTACT_APPEND,

        /// <summary>
        /// 覆盖联系人
        /// </summary>
        RESTORE_CONTACT_COVER,

        /// <summary>
        /// 还原短信
        /// </summary>
        RESTORE_SMS,

        /// <summary>
        /// 还原通话记录
        /// </summary>
        RESTORE_CALLLOG,

        /// <summary>
        /// 获取已安装软件
        /// </summary>
        GET_INSTALLED_APPS,

        /// <summary>
        /// 悦粉丝告诉手机开始处于闲置状态
        /// </summary>
        IAMHAPPY
    }

    /// <summary>
    /// The members carry default values, so their numeric values follow declaration order; new
    /// members should go at the end.
    /// </summary>
    public enum DownloadInstallType
    {
        /// <summary>
        /// 删除下载列表中的所有状态是 “下载中”，"队列中" 状态的应用
        /// </summary>
        DeleteDownloadingApps,

        /// <summary>
        /// 重新下载并安装
        /// </summary>
        ReDownloadAndInstallApps,

        /// <summary>
        /// 重新下载
        /// </summary>
        ReDownloadApps,

        /// <summary>
        /// 重新安装 （可能用不上）
        /// </summary>
        ReInstallApps,

        /// <summary>
        /// 取消下载任务
        /// </summary>
        CancelDownloadApps
    } 

    #region 升级固件
    /// <summary>
    /// The numeric value depends on declaration order; append new component kinds at the end.
    /// </summary>
    public enum ComponentType
    {
        /// <summary>
        /// android固件 
        /// </summary>
        ANDROID,

        /// <summary>
        /// 苹果固件
        /// </summary>
        IPHONE,

        /// <summary>
        /// 塞班固件
        /// </summary>
        SYMBIANM,

        /// <summary>
        /// 悦粉丝组件
        /// </summary>
        WIN
    } 
    #endregion

    /// <summary>
    /// Creating is followed by Created once the transfer channel is ready.
    /// </summary>
    public enum BackupRestoreChannelStatus
    {
        /// <summary>
        /// 正在创建
        /// </summary>
        Creating,

        /// <summary>
        /// 创建完成
        /// </summary>
        Created
    }
}
