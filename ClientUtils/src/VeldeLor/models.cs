/*
 * Holds plain data types for login and for device and app information. A LoginParam carries the
 * login input with non-null defaults. A LoginInfo carries the outcome, and most of its user fields
 * can be set only inside this assembly.
 */
using System.Windows;

using Newtonsoft.Json.Linq;

using ClientUtils;
using WebDataType;
using VeldeLor;

using System.Xml.Serialization;
using Tools;

using Logger;

using TaskManagerUtils;

namespace VeldeLor
{
    #region 登录相关

    public class LoginParam
    {
        /// <summary>
        /// Starts the string fields as empty strings rather than null, and selects offline login by
        /// default.
        /// </summary>
        public LoginParam()
        {
            CompanyAccount = string.Empty;
            Account = string.Empty;
            Password = string.Empty;
            IsOfflineLogin = true;
            ExtendInfo = string.Empty;
        }
        public string CompanyAccount { get; set; }
        public string Account { get; set; }
        public string Password { get; set; }

        public bool IsOfflineLogin { get; set; }

        public string ExtendInfo { get; set; }
    }

    public class LoginInfo
    {
        public bool IsLoginSuccess { get; set; }

        /// <summary>
        /// These internal setters leave callers outside the assembly able to set only
        /// IsLoginSuccess and OperUserId.
        /// </summary>
        public string UserName { get; internal set; }
        public string RealName { get; internal set; }
        public string PhoneNum { get; internal set; }

        public string OperUserId { get; set; }
        public string SubOperUserId { get; internal set; }

        public bool IsOfflineLogin { get; internal set; }
    }

    #endregion

    #region 手机信息

    public class VelrinixMobileInfo
    {
    }

    #endregion

    #region 应用信息
    public class AppInfo
    {
    }
    #endregion

}
