namespace VELRINIX.BLL
{
    /// <summary>
    /// 备份/恢复联系人的进度：状态（Progress_Status_*）、已完成数和总数
    /// </summary>
    public class ContactsProgress
    {
        public int Status { get; set; }

        public int Progress { get; set; }

        public int Total { get; set; }
    }

    /// <summary>
    /// 交给 fork 执行的代码块
    /// </summary>
    public delegate void voidBlock();

    /// <summary>
    /// 已有别的切换操作在进行
    /// </summary>
    public class ToggleOperationBusyException : System.Exception
    {
        public ToggleOperationBusyException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// 用户取消了操作
    /// </summary>
    public class UserCancelException : System.Exception
    {
        public UserCancelException(string message) : base(message)
        {
        }
    }
}
