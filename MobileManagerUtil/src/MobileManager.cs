using System;
using System.Collections.Generic;
using MobileUtil2;

namespace MobileManagerUtil
{
    /// <summary>
    /// Starts the phone sentries (and the adb device watcher the Android connection reads) and
    /// tells the program of their phones. A phone a sentry finds is first announced by
    /// TCPConnected, on which the program starts its connection wizard, and then connected;
    /// MobileAdd follows once it is connected, MobileRemove when the sentry takes it away. Each
    /// event is raised with the manager as sender and a MobileEventArgs. getInstance() starts the
    /// sentries, so subscribe right after it; destroy() stops them.
    /// </summary>
    public class MobileManager
    {
        private static readonly object sInstanceLock = new object();

        private static MobileManager sInstance;

        private readonly object mLock = new object();

        private readonly List<MobileSentry.MobileSentry> mSentries = new List<MobileSentry.MobileSentry>();

        /// <summary>
        /// The phones announced and not yet taken away.
        /// </summary>
        private readonly List<Mobile> mMobiles = new List<Mobile>();

        /// <summary>
        /// A phone is connected.
        /// </summary>
        public event EventHandler MobileAdd;

        /// <summary>
        /// A phone is gone.
        /// </summary>
        public event EventHandler MobileRemove;

        /// <summary>
        /// A phone is found and is about to be connected.
        /// </summary>
        public event EventHandler TCPConnected;

        private MobileManager()
        {
        }

        public static MobileManager getInstance()
        {
            lock (sInstanceLock)
            {
                if (sInstance == null)
                {
                    sInstance = new MobileManager();
                    sInstance.start();
                }
                return sInstance;
            }
        }

        private void start()
        {
            NewAdbDeviceWatcher.NewAdbDeviceWatcher.getInstance().start();
            mSentries.Add(new MobileSentry.AndroidMobileSentry());
            mSentries.Add(new MobileSentry.IphoneMobileSentry());
            foreach (MobileSentry.MobileSentry sentry in mSentries)
            {
                sentry.OnMobileAdd += OnSentryMobileAdd;
                sentry.OnMobileRemove += OnSentryMobileRemove;
                sentry.Start();
            }
        }

        /// <summary>
        /// Stops the sentries and lets go of the phones; a later getInstance() starts anew.
        /// </summary>
        public void destroy()
        {
            lock (sInstanceLock)
            {
                foreach (MobileSentry.MobileSentry sentry in mSentries)
                {
                    sentry.OnMobileAdd -= OnSentryMobileAdd;
                    sentry.OnMobileRemove -= OnSentryMobileRemove;
                    sentry.Stop();
                }
                lock (mLock)
                {
                    foreach (Mobile mobile in mMobiles)
                    {
                        mobile.PhoneConnected -= OnPhoneConnected;
                        mobile.disconnect();
                    }
                    mMobiles.Clear();
                }
                if (sInstance == this)
                {
                    sInstance = null;
                }
            }
        }

        private void OnSentryMobileAdd(object sender, Mobile mobile)
        {
            Logger.Logger.GetLogger(this).Info("Mobile found: " + mobile.Type + " " + mobile.USB_ID);
            lock (mLock)
            {
                // The Android sentry hands its one connector to each phone in turn: a phone still
                // holding it is let go first.
                foreach (Mobile old in mMobiles.FindAll(m => m.Connector == mobile.Connector))
                {
                    old.PhoneConnected -= OnPhoneConnected;
                    old.disconnect();
                    mMobiles.Remove(old);
                }
                mMobiles.Add(mobile);
            }
            mobile.PhoneConnected += OnPhoneConnected;
            Raise(TCPConnected, mobile);
            mobile.connect();
        }

        private void OnPhoneConnected(object sender, EventArgs e)
        {
            Raise(MobileAdd, (Mobile)sender);
        }

        private void OnSentryMobileRemove(object sender, Mobile mobile)
        {
            Logger.Logger.GetLogger(this).Info("Mobile gone: " + mobile.Type + " " + mobile.USB_ID);
            lock (mLock)
            {
                if (mMobiles.Remove(mobile))
                {
                    mobile.PhoneConnected -= OnPhoneConnected;
                    mobile.disconnect();
                }
            }
            Raise(MobileRemove, mobile);
        }

        private void Raise(EventHandler handler, Mobile mobile)
        {
            if (handler != null)
            {
                handler(this, new MobileEventArgs(mobile));
            }
        }
    }
}
