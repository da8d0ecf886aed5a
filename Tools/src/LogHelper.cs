namespace Tools
{
    /// <summary>
    /// 调试日志
    /// </summary>
    public static class LogHelper
    {
        /// <summary>
        /// 写一条调试日志
        /// </summary>
        public static void DebugLog(string message)
        {
            Logger.Logger.GetLogger(typeof(LogHelper)).Debug(message);
        }
    }
}
