using iPhoneDevice;

namespace VELRINIX.BLL
{
    /// <summary>
    /// 检查电脑上是否装有iTunes（苹果设备支持）
    /// </summary>
    public static class ItunesDetector
    {
        /// <summary>
        /// 装有iTunes的苹果移动设备支持时为true（其服务可以未运行）
        /// </summary>
        public static bool CheckItunes()
        {
            return MobileDevice.GetSupportState() != SupportState.Missing;
        }
    }
}
