namespace MobileBaseLib
{
    /// <summary>
    /// iPhone 的描述：在手机描述之外加上型号代码、容量、颜色、激活与越狱状态等
    /// </summary>
    public class IphoneDescription : PhoneDescription
    {
        /// <summary>
        /// 产品型号，如 "iPhone8,1"
        /// </summary>
        public string ModelType { get; set; }

        /// <summary>
        /// 标称容量，如 "64G"
        /// </summary>
        public string Storage { get; set; }

        public bool ActivationState { get; set; }

        public bool IsJailbreak { get; set; }

        public string SerialNumber { get; set; }

        /// <summary>
        /// 型号编号，如 "MKQN2CH/A"
        /// </summary>
        public string ModelNumber { get; set; }

        public string Color { get; set; }

        public string DeviceName { get; set; }

        public string FirmwareVersion { get; set; }

        public string UUID { get; set; }

        public long SystemTotalCapacity { get; set; }

        public long SystemAvailableCapacity { get; set; }
    }
}
