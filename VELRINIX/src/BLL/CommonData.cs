using WelraLix;

namespace VELRINIX.BLL
{
    /// <summary>
    /// 交给页面的错误说明
    /// </summary>
    public static class CommonData
    {
        public static string GetUninstallErrorMsg(int errorCode)
        {
            switch (errorCode)
            {
                case ClientCallbackRes.NO_ANDROID_MOBILE:
                    return "请插入安卓手机";
                case ClientCallbackRes.UNINSTALL_FAILED:
                    return "卸载失败";
                default:
                    return "未知错误";
            }
        }
    }
}
