using System;

namespace ClientUtils
{
    /// <summary>
    /// 卸载任务的状态
    /// </summary>
    public enum UninstallTaskStatus
    {
        Uninstalling,
        UninstallFailed,
        UninstallSuccess
    }

    /// <summary>
    /// 卸载任务的事件参数：包名、状态，以及这批卸载是否都已完成
    /// </summary>
    public class UninstallTaskArgs : EventArgs
    {
        public string PackageName { get; set; }

        public bool IsAllCompleted { get; set; }

        public UninstallTaskStatus TaskStatus { get; set; }
    }
}
