namespace VELRINIX.UI
{
    /// <summary>
    /// 窗口布局
    /// </summary>
    public class WindowLayout
    {
        /// <summary>
        /// 当前的布局选项
        /// </summary>
        public static WindowLayout Options { get; } = new WindowLayout();

        /// <summary>
        /// 布局固定时页面不能改变窗口的大小和位置
        /// </summary>
        public bool IsFixed { get; set; }
    }
}
