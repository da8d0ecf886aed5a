using System.Text.RegularExpressions;

namespace MobileUtil2
{
    /// <summary>
    /// 读手机上的帐号：安卓手机用adb的 dumpsys account，其它手机没有帐号
    /// </summary>
    public class PhoneHelper
    {
        private readonly VelrinixMobileInfo mMobileInfo;

        public PhoneHelper(VelrinixMobileInfo mobileInfo)
        {
            mMobileInfo = mobileInfo;
        }

        /// <summary>
        /// 手机上的第一个帐号；手机上没有帐号或不应答时 Name 为null，设备号等照样填上
        /// </summary>
        public PhoneAccountInfo GetAccountInfo()
        {
            PhoneAccountInfo info = new PhoneAccountInfo();
            info.DeviceNumber = mMobileInfo.DeviceNumber;
            info.Imei = mMobileInfo.Imei;
            info.ModelName = mMobileInfo.ModelName;
            string output = mMobileInfo.Shell("dumpsys account");
            if (output != null)
            {
                Match match = Regex.Match(output, @"Account \{name=([^,}]*), type=([^}]*)\}");
                if (match.Success)
                {
                    info.Name = match.Groups[1].Value;
                    info.Type = match.Groups[2].Value;
                }
            }
            Logger.Logger.GetLogger(this).Info("手机帐号: " + (info.Name ?? "无") + " 设备: " + info.DeviceNumber);
            return info;
        }
    }
}
