using ClientUtils;
using MobileManagerUtil;
using MobileUtil2;
using SilentUtils;
using SolidTaskUtils;

namespace WelraLix
{
    public partial class VelrinixClient
    {
        /// <summary>
        /// 创建SDK：各管理器和当前手机的信息，并订阅手机管理器的插入、拔出和连接事件
        /// （MobileManager.getInstance() 同时启动手机的检测）
        /// </summary>
        private VelrinixClient(ClientUtils.BeginHttpGetHandler onBeginHttpGet, VersionInfo versionInfo, bool isOpenIphone)
        {
            mobHandleLocker = new object();
            clientType = versionInfo.ClientTypeMode;
            velrinixSetting = VelrinixSetting.GetInstance();
            module = new ModuleManager();
            curMobile2Info = new VelrinixMobileInfo();
            InstallManager = TaskManager.CreateTaskManager();
            SilentManager = SilentManager.GetInstance();
            FileUploadManager = new FileManager.FileUploadManager();

            MobileManager mobileManager = MobileManager.getInstance();
            mobileManager.TCPConnected += mobileManager_TCPConnected;
            mobileManager.MobileAdd += mobileManager_MobileAdd;
            mobileManager.MobileRemove += mobileManager_MobileRemove;
        }
    }
}
