/*
 * Runs a daily Windows shutdown at a stored time of day. InitTask starts a one-second timer once
 * and loads the time and on/off flag from winTask.txt in the application base directory.
 * AddShutdownTask and CancelShutdownTask write that file and then change the shared static state
 * that the timer reads under a reader/writer lock. On each tick, if the flag is set and the stored
 * time lies within five seconds of now, ShutdownWindows starts the system shutdown command with a
 * ten-second delay.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using System.Diagnostics;
using System.IO;
using Newtonsoft.Json;

namespace ClientUtils
{
    public class WinTaskForShutdown
    {
        #region 关机任务属性

        /// <summary>
        /// 关机任务对象锁
        /// </summary>
        private static Tools.ReaderWriterObjectLocker sShutTimeLocker = new Tools.ReaderWriterObjectLocker();

        /// <summary>
        /// 关机任务对象
        /// </summary>
        private static ShutdownTime sShutTime;

        /// <summary>
        /// 定时器对象
        /// </summary>
        private static Timer sTimer;

        /// <summary>
        /// 关机任务配置文件
        /// </summary>
        private static string sFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "winTask.txt");

        /// <summary>
        /// 关机时间与当前时间间隔值(5秒)
        /// </summary>
        private static TimeSpan sIntervalTimeSpan = new TimeSpan(0, 0, 5);
        /// <summary>
        /// 是否选择关机
        /// </summary>
        public static bool IsShutdown { get; private set; }

        /// <summary>
        /// The reference is taken under the read lock, and ShutdownTime has private setters, so
        /// callers cannot change it; the result is null until a time has been loaded or added.
        /// </summary>
        public static ShutdownTime GetShutdownTime()
        {
            ShutdownTime shutdownTime;
            using (sShutTimeLocker.ReadLock())
            {
                shutdownTime = sShutTime;
            }
            return shutdownTime;
        }

        #endregion

        #region 关机任务方法
        /// <summary>
        ///  启动关机任务
        /// </summary>
        public static void InitTask()
        {
            //定时器只能初始化一次
            if (sTimer == null)
            {
                //初始化定时器
                sTimer = new Timer(1000);
                sTimer.Enabled = true;
                // The handler runs on a timer thread once a second and reads the shared state
                // under the read lock, so a concurrent add or cancel waits until the check
                // finishes.
                sTimer.Elapsed += (o, e) =>
                {
                    // Example: stored 22:30:00, now 22:29:57 gives a window of 22:29:52 to
                    // 22:30:02, which contains 22:30:00, so shutdown is requested.
                    DateTime dtNowBefore = DateTime.Now - sIntervalTimeSpan;
                    using (sShutTimeLocker.ReadLock())
                    {
                        if (IsShutdown && sShutTime != null)
                        {
                            DateTime dtNowAfter = DateTime.Now + sIntervalTimeSpan;
                            // The target is built on the date of the window start, so only the
                            // time of day is compared and the task repeats every day.
                            DateTime dtMinCurr = new DateTime(dtNowBefore.Year, dtNowBefore.Month, dtNowBefore.Day, sShutTime.Hour, sShutTime.Minute, sShutTime.Second);
                            // The window is about ten seconds wide and the timer ticks each
                            // second, so this condition holds on several consecutive ticks and
                            // ShutdownWindows can run more than once for one scheduled time.
                            if (dtNowBefore <= dtMinCurr && dtMinCurr <= dtNowAfter)
                            {
                                ShutdownWindows();
                            }
                        }
                    }
                };
                sTimer.Start();
            }
            // If the file is missing, the state stays as it was (null and false at first), so the
            // timer does nothing until AddShutdownTask is called.
            if (File.Exists(sFilePath))
            {
                Exception error = null;
                bool isShutdown = false;
                ShutdownTime config = readShutdownTime(sFilePath, out isShutdown, out error);
                // On a read error the in-memory state is left unchanged; an empty first line in
                // the file yields a null time and false.
                if (error == null)
                {
                    using (sShutTimeLocker.WriteLock())
                    {
                        IsShutdown = isShutdown;
                        sShutTime = config;
                    }
                }
                else
                {
                    Logger.Logger.GetLogger(typeof(WinTaskForShutdown)).Error("初始化关机模块中，读关机时间历史失败", error);
                }
            }
        }
        /// <summary>
        /// 添加关机任务
        /// </summary>
        /// <param name="shutdownTime"></param>
        /// <param name="isShutdown"></param>
        /// <param name="error"></param>
        public static void AddShutdownTask(ShutdownTime shutdownTime, bool isShutdown, out string error)
        {
            if (shutdownTime == null)
            {
                throw new ArgumentNullException("关闭时间对象为null");
            }
            error = null;
            // Out-of-range values return a message through error and change neither the file nor
            // memory; a null argument throws instead.
            if (shutdownTime.Hour < 0 || shutdownTime.Hour > 23 || shutdownTime.Minute < 0 || shutdownTime.Minute > 59 || shutdownTime.Second < 0 || shutdownTime.Second > 59)
            {
                error = "时间值超过正常时间范围";
                return;
            }
            Exception error0 = null;
            // The file is saved before memory is updated, so a failed save leaves the running
            // schedule unchanged.
            saveShutdownTime(sFilePath, shutdownTime, isShutdown, out error0);
            if (error0 != null)
            {
                error = "保存关机时间出错";
                Logger.Logger.GetLogger(typeof(WinTaskForShutdown)).Error(error, error0);
                return;
            }
            using (sShutTimeLocker.WriteLock())
            {
                IsShutdown = isShutdown;
                sShutTime = shutdownTime;
            }

        }

        /// <summary>
        /// 取消关机任务
        /// </summary>
        /// <returns></returns>
        public static bool CancelShutdownTask()
        {
            // The write lock is held across the save, so the timer cannot fire between writing the
            // file and clearing the flag.
            using (sShutTimeLocker.WriteLock())
            {
                Exception error = null;
                // The stored time is kept and only the flag is written as false; if no time was
                // set, the file records 0.
                saveShutdownTime(sFilePath, sShutTime, false, out error);
                if (error == null)
                {
                    IsShutdown = false;
                    return true;
                }
                else
                {
                    Logger.Logger.GetLogger(typeof(WinTaskForShutdown)).Error("取消关机失败", error);
                    return false;
                }
            }
        }

        /// <summary>
        /// 关闭Windows
        /// </summary>
        /// <returns></returns>
        public static bool ShutdownWindows()
        {
            bool b = ShutdownByCmd(10);
            if (!b)
            {
                Logger.Logger.GetLogger(typeof(WinTaskForShutdown)).Error("尝试关机不成功");
            }
            return b;
        }

        private static void saveShutdownTime(string path, ShutdownTime shutdownTime, bool isShutdown, out Exception ex)
        {
            ex = null;
            try
            {
                using (StreamWriter writer = new StreamWriter(sFilePath, false))
                {
                    // Packs the time as HHMMSS, e.g. 22:30:05 becomes 223005, and a null time
                    // becomes 0; the file holds one JSON object such as
                    // {"time":"223005","isShutdown":"True"}, overwritten on each save.
                    int time = shutdownTime != null ? shutdownTime.Hour * 10000 + shutdownTime.Minute * 100 + shutdownTime.Second : 0;
                    Dictionary<string, string> dic = new Dictionary<string, string>();
                    dic.Add("time", time.ToString());
                    dic.Add("isShutdown", isShutdown.ToString());
                    string para = JsonConvert.SerializeObject(dic);
                    writer.Write(para);
                    writer.Flush();
                }

            }
            catch (Exception ex0)
            {
                ex = ex0;
            }
        }

        private static ShutdownTime readShutdownTime(string path, out bool isShutdown, out Exception ex)
        {
            isShutdown = false;
            ex = null;
            try
            {
                using (StreamReader reader = new StreamReader(sFilePath))
                {
                    ShutdownTime templateTime = null;
                    // Only the first line is read, matching the single line that saveShutdownTime
                    // writes.
                    string param = reader.ReadLine();
                    if (!string.IsNullOrEmpty(param))
                    {
                        Dictionary<string, string> result = JsonConvert.DeserializeObject<Dictionary<string, string>>(param);
                        // A missing key or non-numeric time throws here and is returned through ex
                        // with a null result.
                        string para = result["time"];
                        string iss = result["isShutdown"];
                        int time = Convert.ToInt32(para);
                        // Unpacks HHMMSS: 223005 gives hour 22, minute (223005 - 220000) / 100 =
                        // 30, second 5; values are not range-checked here.
                        int hour = time / 10000;
                        int min = (time - hour * 10000) / 100;
                        int sec = time - hour * 10000 - min * 100;
                        // Matches the "True" that bool.ToString writes, ignoring case; any other
                        // text means false.
                        isShutdown = iss.Equals("True", StringComparison.OrdinalIgnoreCase);
                        templateTime = new ShutdownTime(hour, min, sec);
                    }
                    return templateTime;
                }
            }
            catch (Exception ex0)
            {
                ex = ex0;
                return null;
            }
        }

        /// <summary>
        /// 关闭windows
        /// </summary>
        /// <param name="secs">延迟关机时间</param>
        /// <returns></returns>
        public static bool ShutdownByCmd(int secs)
        {
            bool result = false;
            // Negative delays are clamped to 0, meaning an immediate shutdown.
            if (secs < 0)
            {
                secs = 0;
            }

            Process process = null;
            try
            {
                process = new Process();
                process.EnableRaisingEvents = true;
                process.StartInfo.FileName = "shutdown";
                process.StartInfo.Arguments = "-s -t " + secs;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.UseShellExecute = false;//只有该值为 false 时，才能将 CreateNoWindow 设置为 true。 

                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                // The process is not awaited, so true only means the shutdown command was started,
                // not that the system is shutting down.
                process.Start();

                result = true;
            }
            catch (Exception ex)
            {
                Logger.Logger.GetLogger(typeof(WinTaskForShutdown)).Error("关闭系统异常", ex);
                result = false;
            }
            finally
            {
                if (process != null)
                {
                    // Disposing the Process object releases the handle only; the started command
                    // keeps running.
                    process.Dispose();
                    process = null;
                }
            }
            return result;
        }

        /// <summary>
        /// 重启Windows
        /// </summary>
        /// <param name="secs">延时时间</param>
        /// <returns></returns>
        public static bool RebootWindowsByCmd(int secs)
        {
            bool result = false;
            if (secs < 0)
            {
                secs = 0;
            }

            Process process = null;
            try
            {
                process = new Process();
                process.EnableRaisingEvents = true;
                process.StartInfo.FileName = "shutdown";
                // Same flow as ShutdownByCmd, but "-r" asks for a restart after the delay.
                process.StartInfo.Arguments = "-r -t " + secs;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.UseShellExecute = false;//只有该值为 false 时，才能将 CreateNoWindow 设置为 true。 

                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.Start();

                result = true;
            }
            catch (Exception ex)
            {
                Logger.Logger.GetLogger(typeof(WinTaskForShutdown)).Error("重启系统异常", ex);
                result = false;
            }
            finally
            {
                if (process != null)
                {
                    process.Dispose();
                    process = null;
                }
            }
            return result;
        }
        #endregion
    }
    /// <summary>
    /// An immutable time of day; the only range check is in AddShutdownTask, so values read from
    /// the file may be out of range.
    /// </summary>
    public class ShutdownTime
    {
        public int Hour { get; private set; }
        public int Minute { get; private set; }
        public int Second { get; private set; }
        public ShutdownTime(int hour, int minute, int second)
        {
            Hour = hour;
            Minute = minute;
            Second = second;
        }
    }
}
