using System;

namespace HttpDownloader
{
    /// <summary>
    /// 下载任务的事件参数
    /// </summary>
    public static class AddTask
    {
        /// <summary>
        /// 下载进度：已下载字节数、总字节数（未知时为 0）
        /// </summary>
        public class ProgressEventArgs : EventArgs
        {
            public ProgressEventArgs(long value, long maxValue)
            {
                Value = value;
                MaxValue = maxValue;
            }

            public long Value { get; private set; }

            public long MaxValue { get; private set; }
        }
    }
}
