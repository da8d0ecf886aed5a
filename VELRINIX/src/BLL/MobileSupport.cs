using System.Collections.Generic;
using System.Diagnostics;
using Adb;
using Newtonsoft.Json;

namespace VELRINIX.BLL
{
    /// <summary>
    /// 安装手机助手（MC）的结果码和手机的连接状态
    /// </summary>
    public static class NewAndroidConnectApi
    {
        public const int malWare_Code = 1001;
        public const int reInstallMC_Code = 1002;
        public const int cpu_support_code = 1003;

        /// <summary>
        /// 有在线的adb手机时为 Constans.MOBILE_CONNECTED，否则 MOBILE_DISCONNECTED
        /// </summary>
        public static int NewAndroidGetPhoneState()
        {
            List<AdbDevice> devices;
            if (AdbClient.GetDevices(out devices) == AdbErrno.OK && devices.Exists(d => d.State == AdbDevice.DeviceState.ONLINE))
            {
                return Constans.MOBILE_CONNECTED;
            }
            return Constans.MOBILE_DISCONNECTED;
        }
    }

    public static class Constans
    {
        public const int MOBILE_CONNECTED = 1;
        public const int MOBILE_DISCONNECTED = 0;
    }

    /// <summary>
    /// 启动时要留着不释放的对象
    /// </summary>
    public static class CopyAssist
    {
        private static object mKept;

        public static void OnDoNotDispose(object target)
        {
            mKept = target;
        }
    }

    public static class ConvertHelper
    {
        public static T FromJSONString<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }

    /// <summary>
    /// 手机空间（页面的 getSpaceInfos）
    /// </summary>
    public class SpaceInfos
    {
        public double FreeSpace { get; set; }
    }

    public static class VelrinixApidll
    {
        public static class VelrinixClient
        {
            /// <summary>
            /// 手机空余空间低于它时提示（字节，100MB）
            /// </summary>
            public const double warning_space = 100 * 1024 * 1024;
        }
    }

    public static class SettingUtils
    {
        /// <summary>
        /// BlueStacks 模拟器是否在运行
        /// </summary>
        public static bool BlueStackOpenState
        {
            get { return Process.GetProcessesByName("HD-Player").Length > 0 || Process.GetProcessesByName("HD-Frontend").Length > 0; }
        }
    }

    public static class VelrinixWindowHandle
    {
        public static class urlCertificate
        {
            /// <summary>
            /// 升级程序应有的签名证书。它的值不知道，所以为空串，任何文件的证书都不等于它
            /// </summary>
            public static readonly string APP_CERTIFICATE_Mobile2 = string.Empty;
        }
    }
}
