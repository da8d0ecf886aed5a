namespace WelraLix
{
    /// <summary>
    /// 手机操作的结果：错误码，0为成功
    /// </summary>
    public class ClientCallbackRes
    {
        public const int SUCCESS = 0;

        /// <summary>
        /// 不是安卓手机或没有手机
        /// </summary>
        public const int NO_ANDROID_MOBILE = 1;

        /// <summary>
        /// 手机上卸载失败
        /// </summary>
        public const int UNINSTALL_FAILED = 2;

        public int ErrorCode { get; set; }
    }

    public partial class VelrinixClient
    {
        /// <summary>
        /// 卸载系统应用，结果为错误码
        /// </summary>
        public ClientCallbackRes UninstallSysApp(string app_name)
        {
            ClientCallbackRes res = new ClientCallbackRes();
            if (!(curMobile is MobileUtil2.AndroidMobile))
            {
                res.ErrorCode = ClientCallbackRes.NO_ANDROID_MOBILE;
            }
            else
            {
                res.ErrorCode = UninstallSystemApp(app_name) ? ClientCallbackRes.SUCCESS : ClientCallbackRes.UNINSTALL_FAILED;
            }
            return res;
        }
    }
}
