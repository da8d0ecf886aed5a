namespace IphoneMobileCore
{
    /// <summary>
    /// One app icon of the iPhone's home screen.
    /// </summary>
    public class IconState
    {
        /// <summary>
        /// The app's bundle id.
        /// </summary>
        public string DisplayId { get; set; }

        public string DisplayName { get; set; }
    }
}
