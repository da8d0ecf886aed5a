using System;
using System.Collections.Generic;
using System.IO;

namespace Tools
{
    /// <summary>
    /// 已认出的苹果手机的 USB 产品号（PID），存于程序目录下的 ApplePid.txt，一行一个；
    /// 同型号的手机再插入时不必再检查
    /// </summary>
    public class ApplePidManager
    {
        private const string PID_FILE = "ApplePid.txt";

        private static readonly ApplePidManager sInstance = new ApplePidManager();

        private readonly object mLock = new object();

        private readonly List<string> mPids = new List<string>();

        private readonly string mFile;

        private ApplePidManager()
        {
            mFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, PID_FILE);
            try
            {
                if (File.Exists(mFile))
                {
                    foreach (string line in File.ReadAllLines(mFile))
                    {
                        string pid = line.Trim().ToUpper();
                        if (pid != "" && !mPids.Contains(pid))
                        {
                            mPids.Add(pid);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Logger.GetLogger(this).Error("Reading " + mFile + " failed", e);
            }
        }

        public static ApplePidManager GetInstance()
        {
            return sInstance;
        }

        /// <summary>
        /// 产品号（不分大小写）是否已记录
        /// </summary>
        public bool CheckContainCurrenPid(string pid)
        {
            lock (mLock)
            {
                return !string.IsNullOrEmpty(pid) && mPids.Contains(pid.ToUpper());
            }
        }

        /// <summary>
        /// 记录产品号，并追加到文件；已记录的不再写
        /// </summary>
        public void AddApplePidToFile(string pid)
        {
            lock (mLock)
            {
                if (string.IsNullOrEmpty(pid) || mPids.Contains(pid.ToUpper()))
                {
                    return;
                }
                mPids.Add(pid.ToUpper());
                try
                {
                    File.AppendAllText(mFile, pid.ToUpper() + Environment.NewLine);
                }
                catch (Exception e)
                {
                    Logger.Logger.GetLogger(this).Error("Writing " + mFile + " failed", e);
                }
            }
        }
    }
}
