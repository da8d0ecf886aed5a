namespace MobileUtil2
{
    /// <summary>
    /// Settings of the phone layer.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// In a debug version AdbSentry keeps phones whose adb device goes away. Off by default.
        /// </summary>
        public static bool DebugVersion = false;
    }
}
