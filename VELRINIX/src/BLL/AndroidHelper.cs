namespace CyclicSolution.Android
{
    /// <summary>
    /// 手机切换操作的状态
    /// </summary>
    public class AndroidHelper
    {
        private static readonly AndroidHelper mInstance = new AndroidHelper();

        public static AndroidHelper Instance
        {
            get { return mInstance; }
        }

        /// <summary>
        /// 最近开始的切换操作的序号（占着切换锁的操作）
        /// </summary>
        public int keyCodeForToggleOperation { get; set; }
    }
}
