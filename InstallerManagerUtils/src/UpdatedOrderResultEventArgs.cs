using System;
using AssistantDataProvider;
using Tools;

namespace InstallerManagerUtils
{
    /// <summary>
    /// 静默安装成功后生成的订单：安装的任务及存入发件箱的订单
    /// </summary>
    public class UpdatedOrderResultEventArgs : EventArgs
    {
        public UpdatedOrderResultEventArgs(NewTask task, LocalOrder order)
        {
            Task = task;
            Order = order;
        }

        public NewTask Task { get; private set; }

        public LocalOrder Order { get; private set; }
    }
}
