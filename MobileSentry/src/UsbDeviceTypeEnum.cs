namespace MobileSentry
{
    /// <summary>
    /// What DetectDeviceType takes a plugged USB device for.
    /// </summary>
    public enum UsbDeviceTypeEnum
    {
        Unknown,
        Android,
        iPhone
    }
}
