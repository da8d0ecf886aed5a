namespace MobileUtil2
{
    /// <summary>
    /// Holds what is done about Android phones. DonothingAndExit, set when the program closes,
    /// stops the adb device watcher, so no phone is found any more.
    /// </summary>
    public class AndroidMobileManager
    {
        private static readonly object sInstanceLock = new object();

        private static AndroidMobileManager sInstance;

        private AndroidMobileManager()
        {
        }

        public static AndroidMobileManager getInstance()
        {
            if (sInstance == null)
            {
                lock (sInstanceLock)
                {
                    if (sInstance == null)
                    {
                        sInstance = new AndroidMobileManager();
                    }
                }
            }
            return sInstance;
        }

        public void SetMoibleSentry(MOBILE_SENTRY sentry)
        {
            Logger.Logger.GetLogger(this).Info("Mobile sentry: " + sentry);
            if (sentry == MOBILE_SENTRY.DonothingAndExit)
            {
                NewAdbDeviceWatcher.NewAdbDeviceWatcher.getInstance().stop();
            }
        }
    }
}
