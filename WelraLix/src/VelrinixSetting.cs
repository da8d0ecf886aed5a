namespace WelraLix
{
    /// <summary>
    /// SDK的设置：应用和资源（固件）的下载保存路径
    /// </summary>
    public class VelrinixSetting
    {
        private static readonly object sInstanceLock = new object();

        private static VelrinixSetting sInstance;

        private VelrinixSetting()
        {
        }

        public static VelrinixSetting GetInstance()
        {
            if (sInstance == null)
            {
                lock (sInstanceLock)
                {
                    if (sInstance == null)
                    {
                        sInstance = new VelrinixSetting();
                    }
                }
            }
            return sInstance;
        }

        /// <summary>
        /// 应用的保存路径
        /// </summary>
        public string AppSavePath { get; private set; }

        /// <summary>
        /// 资源（固件）的保存路径
        /// </summary>
        public string FirmwareSavePath { get; private set; }

        public void SetAppSavePath(string path)
        {
            AppSavePath = path;
        }

        public void SetFirmwareSavePath(string path)
        {
            FirmwareSavePath = path;
        }
    }
}
