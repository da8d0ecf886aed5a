using System;
using System.Collections.Generic;

namespace VELRINIX.BLL
{
    /// <summary>
    /// 手机操作失败时通知的页面函数
    /// </summary>
    public enum ForwardToPageCode
    {
        backUpContact,
        restoreContact,
        getMobileRecords,
        setMobileAndroid,
        uploadMobile
    }

    /// <summary>
    /// 记录每台手机正在进行的操作：Pull 为开始，Push 为结束（记下用时）
    /// </summary>
    public class ForwardToPageHelper
    {
        private static readonly ForwardToPageHelper mInstance = new ForwardToPageHelper();

        private readonly Dictionary<string, DateTime> mRunning = new Dictionary<string, DateTime>();

        public static ForwardToPageHelper Instance
        {
            get { return mInstance; }
        }

        /// <summary>
        /// 手机上的一个操作开始
        /// </summary>
        public void Pull(string deviceNumber, string type)
        {
            lock (mRunning)
            {
                mRunning[deviceNumber + "|" + type] = DateTime.Now;
            }
            Logger.Logger.GetLogger(this).Info("手机操作开始: " + deviceNumber + " " + type);
        }

        /// <summary>
        /// 手机上的一个操作结束
        /// </summary>
        public void Push(string deviceNumber, string type)
        {
            DateTime start;
            bool known;
            lock (mRunning)
            {
                known = mRunning.TryGetValue(deviceNumber + "|" + type, out start);
                mRunning.Remove(deviceNumber + "|" + type);
            }
            Logger.Logger.GetLogger(this).Info("手机操作结束: " + deviceNumber + " " + type + (known ? " 用时" + (DateTime.Now - start).TotalSeconds + "秒" : ""));
        }
    }
}
