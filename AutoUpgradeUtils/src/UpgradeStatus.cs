using System;

namespace AutoUpgradeUtils
{
    /// <summary>
    /// 升级器的状态
    /// </summary>
    public enum UpgradeStatus
    {
        /// <summary>
        /// 等待下一次检查
        /// </summary>
        Waiting,

        /// <summary>
        /// 正在向服务器检查新版本
        /// </summary>
        UpgradeChecking,

        /// <summary>
        /// 正在下载升级包
        /// </summary>
        Upgrading,

        /// <summary>
        /// 升级包全部下载完成
        /// </summary>
        AllDownloadFinished,
    }
}
