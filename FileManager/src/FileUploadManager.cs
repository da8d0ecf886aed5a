namespace FileManager
{
    /// <summary>
    /// The push client that sends files to the phone once the TCP tunnel to the phone helper app is
    /// open: VelrinixClient sets IsConnected and starts it when the tunnel opens, and stops it when
    /// the phone goes away. It runs only while connected.
    /// </summary>
    public class FileUploadManager
    {
        private readonly object mLock = new object();

        /// <summary>
        /// Whether the tunnel to the phone is open.
        /// </summary>
        public bool IsConnected { get; set; }

        /// <summary>
        /// Whether the push client runs.
        /// </summary>
        private bool mIsStarted;

        /// <summary>
        /// Starts the push client; without an open tunnel it stays stopped.
        /// </summary>
        public void Start()
        {
            lock (mLock)
            {
                if (!IsConnected)
                {
                    Logger.Logger.GetLogger(this).Info("推送客户端未启动：TCP隧道未连接");
                    return;
                }
                mIsStarted = true;
                Logger.Logger.GetLogger(this).Info("推送客户端已启动");
            }
        }

        /// <summary>
        /// Stops the push client.
        /// </summary>
        public void Stop()
        {
            lock (mLock)
            {
                mIsStarted = false;
                Logger.Logger.GetLogger(this).Info("推送客户端已停止");
            }
        }
    }
}
