// Stand-in for the KingRoot root tool, which roots and unroots an Android phone over adb: it has
// only the members the program calls, roots nothing and answers every request with a failure.
using System;
using Adb;

namespace NewAndroidConnection
{
    /// <summary>
    /// The root tool for the current phone.
    /// </summary>
    public class KingRoot
    {
        private static readonly KingRoot sInstance = new KingRoot();

        public static KingRoot Instance
        {
            get { return sInstance; }
        }

        /// <summary>
        /// The phone the tool works on.
        /// </summary>
        public AdbClient AdbClient { get; set; }

        /// <summary>
        /// Rooting the phone: done is told false, the phone is not rooted.
        /// </summary>
        public void AbortRoot(Action<bool> done)
        {
            Logger.Logger.GetLogger(this).Info("Root tool stand-in: rooting is not available");
            done(false);
        }

        /// <summary>
        /// Unrooting the phone: done is told false, nothing was changed.
        /// </summary>
        public void UnRoot(Action<bool> done)
        {
            Logger.Logger.GetLogger(this).Info("Root tool stand-in: unrooting is not available");
            done(false);
        }
    }
}
