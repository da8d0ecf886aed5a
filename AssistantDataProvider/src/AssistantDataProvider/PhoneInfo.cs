using WebDataType;

namespace AssistantDataProvider
{
    /// <summary>
    /// A phone model and the driver it needs, as the local database or the server gives it.
    /// </summary>
    public class PhoneInfo
    {
        /// <summary>
        /// Given when no model matches; compared by reference.
        /// </summary>
        public static readonly PhoneInfo NOT_SUPPORTED_PHONEINFO = new PhoneInfo();

        /// <summary>
        /// Given when the server reports an error; compared by reference.
        /// </summary>
        public static readonly PhoneInfo EXCEPTION_PHONEINFO = new PhoneInfo();

        public MobilePhone mobileInfo;

        public DriverInfo driverInfo;

        /// <summary>
        /// Takes the first model of the reply and its driver.
        /// </summary>
        public static PhoneInfo createPhoneInfo(GetMobileModelRsp rsp)
        {
            PhoneInfo info = new PhoneInfo();
            info.mobileInfo = rsp.MOBILE_PHONE_LIST[0];
            info.driverInfo = info.mobileInfo.DRIVER_INFO;
            return info;
        }
    }
}
