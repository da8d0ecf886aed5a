namespace MobileBaseLib
{
    /// <summary>
    /// 手机描述：型号、厂商、IMEI/IMSI、系统版本、存储空间等，连接成功时读出
    /// </summary>
    public class PhoneDescription
    {
        /// <summary>
        /// 型号
        /// </summary>
        public string ModelName { get; set; }

        /// <summary>
        /// 厂商
        /// </summary>
        public string VendorName { get; set; }

        /// <summary>
        /// 手机品牌
        /// </summary>
        public string PhoneType { get; set; }

        public string Imei { get; set; }

        public string Imsi { get; set; }

        /// <summary>
        /// 系统版本，如 "5.1"
        /// </summary>
        public string OsVersion { get; set; }

        /// <summary>
        /// 小米手机
        /// </summary>
        public bool IsXiaomi { get; set; }

        /// <summary>
        /// 这台手机这次连接的标识：USB 设备号，没有时为 adb 序列号
        /// </summary>
        public string MobileInstId { get; set; }

        /// <summary>
        /// SD 卡在手机上的路径，如 "/sdcard"
        /// </summary>
        public string SdCard { get; set; }

        /// <summary>
        /// SD 卡总空间（字节）
        /// </summary>
        public long SdTotalSize { get; set; }

        /// <summary>
        /// SD 卡可用空间（字节）
        /// </summary>
        public long SdAvailableSize { get; set; }

        /// <summary>
        /// 手机内存（/data）总空间（字节）
        /// </summary>
        public long InternalTotalSize { get; set; }

        /// <summary>
        /// 手机内存（/data）可用空间（字节）
        /// </summary>
        public long InternalAvailableSize { get; set; }
    }
}
