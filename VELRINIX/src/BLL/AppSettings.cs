using System.Configuration;

namespace VELRINIX.BLL
{
    /// <summary>
    /// 程序配置（appSettings）中的开关
    /// </summary>
    public static class AppConfigurationSecurity
    {
        public static bool GetBoolValue(string key)
        {
            bool value;
            return bool.TryParse(ConfigurationManager.AppSettings[key], out value) && value;
        }
    }

    /// <summary>
    /// 云CRM登录配置
    /// </summary>
    public static class ConfigService
    {
        /// <summary>
        /// 是否在CRM引导下载后跳转（设置EnableCloudCrmLogin）
        /// </summary>
        public static bool EnableCloudCrmLogin
        {
            get { return AppConfigurationSecurity.GetBoolValue("EnableCloudCrmLogin"); }
        }
    }

    /// <summary>
    /// 客户端类型是否已知（版本信息中有客户端类型）
    /// </summary>
    public static class ResourceFileHelper
    {
        public static bool IsClientTypeExist { get; set; }
    }

    /// <summary>
    /// 登录后的界面状态
    /// </summary>
    public static class UserLoginUtils
    {
        /// <summary>
        /// 是否还是登录后的第一个视图
        /// </summary>
        public static bool IsFirstView = true;
    }
}
