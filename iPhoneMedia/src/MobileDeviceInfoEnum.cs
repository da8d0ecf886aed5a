namespace iPhoneMedia
{
    /// <summary>
    /// The device type of a MobileDeviceInfo. No line of the code names a member, so it has none.
    /// </summary>
    public enum MobileDeviceInfoEnum
    {
    }
}
