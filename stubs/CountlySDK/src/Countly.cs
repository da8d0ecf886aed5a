// Stand-in for the Countly analytics SDK: it has only the members the program calls, writes each
// session and event to the log through Logger and sends nothing.
using System;

namespace CountlySDK
{
    /// <summary>
    /// The analytics entry: a session, and events recorded with their segmentation.
    /// </summary>
    public static class Countly
    {
        public static string AppVersion { get; set; }

        /// <summary>
        /// The app key of the session, null until a session started with one.
        /// </summary>
        public static string AppKey { get; private set; }

        /// <summary>
        /// The analytics server of the session, null until a session started with one.
        /// </summary>
        public static string ServerUrl { get; private set; }

        /// <summary>
        /// This machine's id for the analytics server, made at the first session.
        /// </summary>
        public static string DeviceId { get; private set; }

        public static void StartSession()
        {
            DeviceId = DeviceId ?? Guid.NewGuid().ToString("N");
            Logger.Logger.GetLogger(typeof(Countly)).Info("Countly session started, version " + AppVersion);
        }

        public static void StartSession(string appKey, string serverUrl)
        {
            AppKey = appKey;
            ServerUrl = serverUrl;
            StartSession();
        }

        public static void EndSession()
        {
            Logger.Logger.GetLogger(typeof(Countly)).Info("Countly session ended");
        }

        /// <summary>
        /// Writes the event and its segmentation to the log.
        /// </summary>
        public static void RecordEvent(string key, Segmentation segmentation, bool immediately = false)
        {
            Logger.Logger.GetLogger(typeof(Countly)).Info("Countly event " + key + " " + segmentation);
        }
    }
}
