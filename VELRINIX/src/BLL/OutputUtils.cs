using System.Collections.Generic;

namespace VELRINIX.BLL
{
    /// <summary>
    /// 量产视频的任务队列：应用或资源任务入队后，视频随之入队一次
    /// </summary>
    public class OutputUtils
    {
        private static readonly OutputUtils sInstance = new OutputUtils();

        private readonly List<string> mVideoTasks = new List<string>();

        public static OutputUtils GetI()
        {
            return sInstance;
        }

        /// <summary>
        /// 还有没入队的视频
        /// </summary>
        public bool HaveRestTasks()
        {
            return !ContainsVideoTask(Keys.VIDEO_VALUT);
        }

        /// <summary>
        /// 视频入队
        /// </summary>
        public void InitVideo()
        {
            lock (mVideoTasks)
            {
                if (!mVideoTasks.Contains(Keys.VIDEO_VALUT))
                {
                    mVideoTasks.Add(Keys.VIDEO_VALUT);
                }
            }
            Logger.Logger.GetLogger(this).Info("量产视频入队：" + Keys.VIDEO_VALUT);
        }

        public bool ContainsVideoTask(string id)
        {
            lock (mVideoTasks)
            {
                return mVideoTasks.Contains(id);
            }
        }
    }
}
