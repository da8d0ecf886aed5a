namespace WelraLix
{
    /// <summary>
    /// 手机的存储信息（字节）：SD卡和内存的可用与总大小
    /// </summary>
    public class StorageInfo
    {
        public long SdAvailableSize { get; set; }

        public long SdTotalSize { get; set; }

        public long MemoryAvailableSize { get; set; }

        public long MemoryTotalSize { get; set; }
    }
}
