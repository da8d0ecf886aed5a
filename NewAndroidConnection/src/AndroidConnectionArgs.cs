using System;
using MobileBaseLib;

namespace NewAndroidConnection
{
    /// <summary>
    /// 连接过程的结果
    /// </summary>
    public enum MobileConnectorResult
    {
        SUCCESSFUL,
        FAILED,
        TIMEOUT
    }

    public enum InstallingUsbDriverResult
    {
        SUCCESSFUL,
        FAILED,
        TIMEOUT
    }

    public enum InstallingAdbDriverResult
    {
        SUCCESSFUL,
        FAILED,
        TIMEOUT
    }

    public enum GettingMobileInfoResult
    {
        SUCCESSFUL,
        FAILED,
        TIMEOUT
    }

    /// <summary>
    /// adb 设备的状态：未授权、离线、在线，或等不到它
    /// </summary>
    public enum AdbDeviceStatusResult
    {
        UNAUTHORIZED,
        OFFLINE,
        ONLINE,
        ERROR
    }

    /// <summary>
    /// 连接事件的参数：给用户看的消息
    /// </summary>
    public class MobileConnectionArgs : EventArgs
    {
        public MobileConnectionArgs(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }

    public class ConnectingDoneArgs : MobileConnectionArgs
    {
        public ConnectingDoneArgs(string message, MobileConnectorResult result)
            : base(message)
        {
            MobileConnectorResult = result;
        }

        public MobileConnectorResult MobileConnectorResult { get; private set; }
    }

    /// <summary>
    /// 安装 USB 驱动；开始时只有消息
    /// </summary>
    public class InstallingUsbDriverArgs : MobileConnectionArgs
    {
        public InstallingUsbDriverArgs(string message, InstallingUsbDriverResult result = InstallingUsbDriverResult.SUCCESSFUL)
            : base(message)
        {
            InstallingUsbDriverResult = result;
        }

        public InstallingUsbDriverResult InstallingUsbDriverResult { get; private set; }
    }

    /// <summary>
    /// 安装 adb 驱动；开始时只有消息
    /// </summary>
    public class InstallingAdbDriverArgs : MobileConnectionArgs
    {
        public InstallingAdbDriverArgs(string message, InstallingAdbDriverResult result = InstallingAdbDriverResult.SUCCESSFUL)
            : base(message)
        {
            InstallingAdbDriverResult = result;
        }

        public InstallingAdbDriverResult InstallingAdbDriverResult { get; private set; }
    }

    /// <summary>
    /// 读手机信息；成功时带上手机功能和手机描述
    /// </summary>
    public class GettingMobileInfoArgs : MobileConnectionArgs
    {
        public GettingMobileInfoArgs(string message)
            : base(message)
        {
        }

        public GettingMobileInfoArgs(string message, GettingMobileInfoResult result, AndroidFunction androidFunction, PhoneDescription mobileInfo)
            : base(message)
        {
            GettingMobileInfoResult = result;
            AndroidFunction = androidFunction;
            MobileInfo = mobileInfo;
        }

        public GettingMobileInfoResult GettingMobileInfoResult { get; private set; }

        public AndroidFunction AndroidFunction { get; private set; }

        public PhoneDescription MobileInfo { get; private set; }
    }

    public class AdbDeviceStatusArgs : MobileConnectionArgs
    {
        public AdbDeviceStatusArgs(string message, AdbDeviceStatusResult result)
            : base(message)
        {
            AdbDeviceStatusResult = result;
        }

        public AdbDeviceStatusResult AdbDeviceStatusResult { get; private set; }
    }

    /// <summary>
    /// 状态切换：切换后的状态
    /// </summary>
    public class AndroidConnectionStateArgs : EventArgs
    {
        public AndroidConnectionStateArgs(AndroidConnectionState preState, AndroidConnectionState currentState)
        {
            CurrentState = currentState;
        }

        public AndroidConnectionState CurrentState { get; private set; }
    }
}
