/*
 * Singleton, created on first GetInstance call, whose constructor starts a timer that fires at
 * once and then every five minutes into an empty callback; it also returns the current local time
 * as a formatted string.
 */
using System;
using System.Threading;

namespace Scheduling
{
    class TimerScheduler
    {
        public static TimerScheduler Instance;

        private Int32 interval;
        private Timer timer;

        public static TimerScheduler GetInstance()
        {
            if (Instance == null)
            {
                Instance = new TimerScheduler();
            }
            return Instance;
        }

        public void GetCurrentTime(out String time, out Int32 result)
        {
            time = System.DateTime.Now.ToString(ResourceLookup.ErrorMessages.Byte2String(107798));
            result = 1;
        }

        private void StartTimer()
        {
            timer = new Timer(OnTimerTick);
            // A due time of 0 fires the first tick immediately, and the constructor must set
            // interval before calling this.
            timer.Change(0, interval);
        }

        private TimerScheduler()
        {
            interval = 300000; //5*60*1000
            StartTimer();
        }

        private void OnTimerTick(Object state)
        {
        }
    }
}
