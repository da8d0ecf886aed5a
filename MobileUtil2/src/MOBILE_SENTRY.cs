namespace MobileUtil2
{
    /// <summary>
    /// What AndroidMobileManager does about Android phones.
    /// </summary>
    public enum MOBILE_SENTRY
    {
        /// <summary>
        /// Watch for nothing more: the program is closing.
        /// </summary>
        DonothingAndExit
    }
}
