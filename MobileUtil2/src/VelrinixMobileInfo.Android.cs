using Adb;

namespace MobileUtil2
{
    /// <summary>
    /// 页面读的手机详情（设备号、CPU、系统版本、区域、root）和手机帐号登录的状态。
    /// 安卓手机的值每次用adb的getprop从手机读；没有手机或不是安卓手机时为null、0或false
    /// </summary>
    public partial class VelrinixMobileInfo
    {
        /// <summary>
        /// 手机帐号登录失败时服务器给出的限制原因
        /// </summary>
        public NewLoginFault newLogin { get; set; }

        /// <summary>
        /// 服务器不允许这台手机的帐号登录
        /// </summary>
        public bool LoginUserBlock { get; set; }

        /// <summary>
        /// 手机的设备号：这次连接的USB设备号（没有时为adb序列号）
        /// </summary>
        public string DeviceNumber
        {
            get
            {
                if (mobile == null || mobile.PhoneDes == null)
                {
                    return null;
                }
                return mobile.PhoneDes.MobileInstId;
            }
        }

        /// <summary>
        /// 读手机帐号的帮助类
        /// </summary>
        public PhoneHelper PhoneHelper
        {
            get { return new PhoneHelper(this); }
        }

        /// <summary>
        /// 安卓系统版本，不是安卓手机时为null
        /// </summary>
        public AndroidVersionInfo Androidversioninfo
        {
            get
            {
                string sdk = GetProp("ro.build.version.sdk");
                if (sdk == null)
                {
                    return null;
                }
                AndroidVersionInfo info = new AndroidVersionInfo();
                int value;
                int.TryParse(sdk, out value);
                info.Sdk = value;
                info.Release = GetProp("ro.build.version.release");
                return info;
            }
        }

        /// <summary>
        /// CPU的指令集（ro.product.cpu.abi）
        /// </summary>
        public string Cpu
        {
            get { return GetProp("ro.product.cpu.abi"); }
        }

        /// <summary>
        /// CPU的平台（ro.board.platform）
        /// </summary>
        public string CpuTypeStr
        {
            get { return GetProp("ro.board.platform"); }
        }

        /// <summary>
        /// CPU的硬件名（ro.hardware）
        /// </summary>
        public string CpuTypeCode
        {
            get { return GetProp("ro.hardware"); }
        }

        /// <summary>
        /// 手机名：iPhone的设备名，其它手机的型号
        /// </summary>
        public string PhoneName
        {
            get
            {
                string deviceName = DeviceName;
                return deviceName ?? ModelName;
            }
        }

        /// <summary>
        /// 系统的区域（ro.product.locale，旧系统为 persist.sys.country）
        /// </summary>
        public string SystemArea
        {
            get
            {
                string locale = GetProp("ro.product.locale");
                return string.IsNullOrEmpty(locale) ? GetProp("persist.sys.country") : locale;
            }
        }

        /// <summary>
        /// 安卓手机在adb中的状态（Adb.AdbDevice.DeviceState：0 离线，1 在线，2 未授权），不是安卓手机时为-1
        /// </summary>
        public int ConnectStatusV2
        {
            get
            {
                AndroidMobile androidMobile = mobile as AndroidMobile;
                if (androidMobile == null || androidMobile.getFunction() == null)
                {
                    return -1;
                }
                return androidMobile.getFunction().AdbClient.Device.State;
            }
        }

        /// <summary>
        /// 安卓手机是否已root
        /// </summary>
        public bool HaveRoot
        {
            get
            {
                AndroidMobile androidMobile = mobile as AndroidMobile;
                return androidMobile != null && androidMobile.IsRoot();
            }
        }

        /// <summary>
        /// 在安卓手机上执行命令，返回输出；没有安卓手机或手机不应答时为null
        /// </summary>
        internal string Shell(string command)
        {
            AndroidMobile androidMobile = mobile as AndroidMobile;
            if (androidMobile == null || androidMobile.getFunction() == null)
            {
                return null;
            }
            string output;
            if (androidMobile.getFunction().AdbClient.ExecuteShell(command, out output) != AdbErrno.OK)
            {
                return null;
            }
            return output;
        }

        /// <summary>
        /// 安卓手机的一个系统属性，读不到时为null
        /// </summary>
        private string GetProp(string key)
        {
            string output = Shell("getprop " + key);
            if (output == null)
            {
                return null;
            }
            output = output.Trim();
            return output.Length == 0 ? null : output;
        }
    }
}
