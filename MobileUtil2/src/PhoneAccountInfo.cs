namespace MobileUtil2
{
    /// <summary>
    /// 手机上登记的帐号（dumpsys account 的 "Account {name=..., type=...}"），以及它所在的手机
    /// </summary>
    public class PhoneAccountInfo
    {
        /// <summary>
        /// 帐号名，手机上没有帐号时为null
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 帐号类型（如 com.google）
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// 手机的设备号（VelrinixMobileInfo.DeviceNumber）
        /// </summary>
        public string DeviceNumber { get; set; }

        public string Imei { get; set; }

        public string ModelName { get; set; }
    }
}
