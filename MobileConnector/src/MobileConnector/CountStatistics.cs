namespace MobileConnector
{
    /// <summary>
    /// Segmentation keys of the connection statistics.
    /// </summary>
    public static class CountStatistics
    {
        public enum Tags
        {
            ConnectMode,
            ErrorInfo
        }
    }

    /// <summary>
    /// Segmentation keys shared by the analytics events.
    /// </summary>
    public static class CountlyUtils
    {
        public const string UsbId = "UsbId";
    }
}
