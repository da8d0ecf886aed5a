/// <summary>
/// Helpers of the connection wizard.
/// </summary>
internal static class MTools
{
    public static readonly MT mTools = new MT();

    internal class MT
    {
        private volatile string mDeviceType = "";

        /// <summary>
        /// The type (Mobile.Type) of the phone the wizard was last started for, "android" or
        /// "iPhone"; "" before.
        /// </summary>
        public string GetDeviceType()
        {
            return mDeviceType;
        }

        public void SetDeviceType(string deviceType)
        {
            mDeviceType = deviceType;
        }
    }
}
