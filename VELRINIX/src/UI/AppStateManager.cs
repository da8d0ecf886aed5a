namespace VELRINIX.UI
{
    /// <summary>
    /// 程序状态
    /// </summary>
    public class AppStateManager
    {
        /// <summary>
        /// 程序的状态
        /// </summary>
        public enum AppState
        {
            RUNNING,
            CLOSING
        }

        private static readonly AppStateManager mInstance = new AppStateManager();

        public static AppStateManager GetInstance()
        {
            return mInstance;
        }

        /// <summary>
        /// 当前状态
        /// </summary>
        public AppState State { get; set; }
    }
}
