using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Adb;

namespace MobileBaseLib
{
    /// <summary>
    /// 一台安卓手机的功能：装上并启动手机助手（守护程序），通过 adb shell 读出手机描述。
    /// 手机描述不依赖守护程序：型号等来自 getprop，IMEI/IMSI 来自 service call iphonesubinfo，
    /// 存储空间来自 df。
    /// </summary>
    public class AndroidFunction
    {
        /// <summary>
        /// 守护程序的安装包。代码里没有它的文件名，所以没有默认值：没有配置时手机上没装守护程序就装不上
        /// </summary>
        public static string DaemonApkPath = ConfigurationManager.AppSettings["AndroidDaemonApk"];

        /// <summary>
        /// 手机内存所在的分区
        /// </summary>
        private const string INTERNAL_PATH = "/data";

        /// <summary>
        /// SD 卡（外部存储）的路径
        /// </summary>
        private const string SDCARD_PATH = "/sdcard";

        /// <summary>
        /// IPhoneSubInfo 的 getDeviceId（IMEI），各版本都是第 1 个方法
        /// </summary>
        private const int DEVICE_ID_CODE = 1;

        /// <summary>
        /// 守护程序的包名，或 "包名/组件"
        /// </summary>
        private readonly string mTarget;

        public AndroidFunction(AdbClient adbClient, string targetPackage)
        {
            AdbClient = adbClient;
            mTarget = targetPackage;
        }

        public AndroidFunction(AdbDevice device, string broadcastTarget)
            : this(new AdbClient(device), broadcastTarget)
        {
        }

        public AdbClient AdbClient { get; private set; }

        /// <summary>
        /// 激活守护程序：手机上没有就从 DaemonApkPath 安装，然后启动它。装不上时抛
        /// AndroidFunctionException.CannotInstallDaemon，这也是它唯一会抛的异常。
        /// msg 是交给守护程序的启动消息，启动方式带不了它，只记在日志里。
        /// </summary>
        public void active(string msg)
        {
            if (string.IsNullOrEmpty(mTarget))
            {
                throw new AndroidFunctionException.CannotInstallDaemon("No helper app is configured.");
            }
            string package = mTarget.Split('/')[0];
            string output;
            AdbErrno errno = AdbClient.ExecuteShell("pm path " + package, out output);
            if (errno != AdbErrno.OK)
            {
                throw new AndroidFunctionException.CannotInstallDaemon("Cannot ask the phone for " + package + ": " + errno);
            }
            if (!output.StartsWith("package:"))
            {
                if (string.IsNullOrEmpty(DaemonApkPath) || !File.Exists(DaemonApkPath))
                {
                    throw new AndroidFunctionException.CannotInstallDaemon("The helper app " + package + " is not on the phone and its package is not available: " + DaemonApkPath);
                }
                object result = AdbClient.Install(DaemonApkPath, "-r");
                if (!AdbErrno.OK.Equals(result))
                {
                    throw new AndroidFunctionException.CannotInstallDaemon("Installing the helper app " + package + " failed: " + result);
                }
            }
            Logger.Logger.GetLogger(this).Info("Starting the helper app " + package + ", message: " + msg);
            AdbClient.ExecuteShell("monkey -p " + package + " -c android.intent.category.LAUNCHER 1", out output);
            Logger.Logger.GetLogger(this).Info("monkey: " + (output ?? "").Trim());
        }

        public PhoneDescription RefreshPhoneDescription()
        {
            return RefreshPhoneDescription(null);
        }

        /// <summary>
        /// 读出手机描述；usbId 是这次连接的 USB 设备号，作为 MobileInstId（没有时用 adb 序列号）。
        /// 手机不应答时为 null；读不到的 IMEI/IMSI 为 null，读不到的空间为 0。
        /// </summary>
        public PhoneDescription RefreshPhoneDescription(string usbId)
        {
            Dictionary<string, string> props = ReadProps();
            if (props == null)
            {
                return null;
            }
            PhoneDescription description = new PhoneDescription();
            description.ModelName = Prop(props, "ro.product.model");
            description.VendorName = Prop(props, "ro.product.manufacturer");
            description.PhoneType = Prop(props, "ro.product.brand");
            description.OsVersion = Prop(props, "ro.build.version.release");
            description.IsXiaomi = string.Equals(description.VendorName, "Xiaomi", StringComparison.OrdinalIgnoreCase);
            description.MobileInstId = string.IsNullOrEmpty(usbId) ? AdbClient.Device.SerialNumber : usbId;
            int sdk;
            int.TryParse(Prop(props, "ro.build.version.sdk"), out sdk);
            description.Imei = ReadSubInfo(DEVICE_ID_CODE);
            description.Imsi = ReadSubInfo(SubscriberIdCode(sdk));
            long total;
            long free;
            if (ReadDf(INTERNAL_PATH, out total, out free))
            {
                description.InternalTotalSize = total;
                description.InternalAvailableSize = free;
            }
            if (ReadDf(SDCARD_PATH, out total, out free))
            {
                description.SdCard = SDCARD_PATH;
                description.SdTotalSize = total;
                description.SdAvailableSize = free;
            }
            Logger.Logger.GetLogger(this).Info("Phone " + description.MobileInstId + ": " + description.VendorName + " " + description.ModelName + ", Android " + description.OsVersion);
            return description;
        }

        /// <summary>
        /// IPhoneSubInfo 的 getSubscriberId（IMSI）的事务号，随系统版本（SDK）变：4.4 及以下是第 3 个方法，
        /// 5.0 是第 5 个，5.1 起是第 7 个
        /// </summary>
        private static int SubscriberIdCode(int sdk)
        {
            return sdk <= 20 ? 3 : sdk == 21 ? 5 : 7;
        }

        private static string Prop(Dictionary<string, string> props, string key)
        {
            string value;
            return props.TryGetValue(key, out value) ? value : null;
        }

        /// <summary>
        /// getprop 的全部属性，每行 "[键]: [值]"；手机不应答或没有属性时为 null
        /// </summary>
        private Dictionary<string, string> ReadProps()
        {
            string output;
            AdbErrno errno = AdbClient.ExecuteShell("getprop", out output);
            if (errno != AdbErrno.OK)
            {
                Logger.Logger.GetLogger(this).Info("getprop failed: " + errno);
                return null;
            }
            Dictionary<string, string> props = new Dictionary<string, string>();
            foreach (Match match in Regex.Matches(output, @"^\[(.+?)\]: \[(.*)\]\r?$", RegexOptions.Multiline))
            {
                props[match.Groups[1].Value] = match.Groups[2].Value;
            }
            return props.Count == 0 ? null : props;
        }

        /// <summary>
        /// "service call iphonesubinfo code" 返回的字符串。回答是一个 Parcel 的十六进制字：
        /// 第 1 个为异常码（0 为成功），第 2 个为字符数（ffffffff 为 null），之后每个字低 16 位在前装两个 UTF-16 字符
        /// </summary>
        private string ReadSubInfo(int code)
        {
            string output;
            if (AdbClient.ExecuteShell("service call iphonesubinfo " + code, out output) != AdbErrno.OK || !output.Contains("Parcel("))
            {
                return null;
            }
            List<uint> words = new List<uint>();
            foreach (Match match in Regex.Matches(Regex.Replace(output, "'[^']*'", " "), @"\b[0-9a-fA-F]{8}\b"))
            {
                words.Add(uint.Parse(match.Value, NumberStyles.HexNumber, CultureInfo.InvariantCulture));
            }
            if (words.Count < 2 || words[0] != 0 || words[1] == uint.MaxValue)
            {
                return null;
            }
            int length = (int)words[1];
            StringBuilder text = new StringBuilder();
            for (int i = 0; i < length && 2 + i / 2 < words.Count; i++)
            {
                text.Append((char)(i % 2 == 0 ? words[2 + i / 2] & 0xFFFF : words[2 + i / 2] >> 16));
            }
            return text.Length == length && length > 0 ? text.ToString() : null;
        }

        /// <summary>
        /// "df path" 的总空间和可用空间（字节）：表头之后那一行的第 2 列和第 4 列（toolbox 的
        /// Size/Free，toybox 的 1K-blocks/Available）。带单位 K/M/G/T 的按单位，不带单位的是 1K 块数
        /// </summary>
        private bool ReadDf(string path, out long total, out long free)
        {
            total = 0;
            free = 0;
            string output;
            if (AdbClient.ExecuteShell("df " + path, out output) != AdbErrno.OK)
            {
                return false;
            }
            foreach (string line in output.Split('\n'))
            {
                string[] columns = line.Split(new char[] { ' ', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                if (columns.Length >= 4 && ParseSize(columns[1]) > 0)
                {
                    total = ParseSize(columns[1]);
                    free = ParseSize(columns[3]);
                    return true;
                }
            }
            return false;
        }

        private static long ParseSize(string text)
        {
            int unit = "KMGT".IndexOf(char.ToUpperInvariant(text[text.Length - 1]));
            double value;
            if (!double.TryParse(unit < 0 ? text : text.Substring(0, text.Length - 1), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                return 0;
            }
            return (long)(value * Math.Pow(1024, unit < 0 ? 1 : unit + 1));
        }
    }
}
