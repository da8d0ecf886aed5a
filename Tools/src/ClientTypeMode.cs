using System;

namespace Tools
{
    /// <summary>
    /// 客户端类型，取自配置文件 update-res 节点的 type 属性
    /// </summary>
    public enum ClientTypeMode
    {
        SEARCH,
        FlipView,
        MobileDJResource,
        MobileAssistant_Baidu,
        MikuAPP,
        ClientTypeMode_AWMS,
    }

    /// <summary>
    /// 客户端类型名称无法识别
    /// </summary>
    public class InvalidCastClientTypeException : Exception
    {
        public InvalidCastClientTypeException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// 客户端类型转换
    /// </summary>
    public static class ClientTypeTool
    {
        /// <summary>
        /// 类型名称（不区分大小写）转为客户端类型
        /// </summary>
        public static ClientTypeMode ParseClientType(string clientType)
        {
            try
            {
                ClientTypeMode mode = (ClientTypeMode)Enum.Parse(typeof(ClientTypeMode), clientType, true);
                if (!Enum.IsDefined(typeof(ClientTypeMode), mode))
                {
                    throw new ArgumentException(clientType);
                }
                return mode;
            }
            catch (Exception ex)
            {
                throw new InvalidCastClientTypeException("未知的客户端类型：" + clientType, ex);
            }
        }

        /// <summary>
        /// 类型名称转为服务器使用的类型编号
        /// </summary>
        public static string ClientTypeToClientTypeId(string clientType)
        {
            return ((int)ParseClientType(clientType)).ToString();
        }
    }

    /// <summary>
    /// APK 安装位置
    /// </summary>
    public enum ApkInstallLocationMode
    {
        AUTO,
        INTERNAL,
        SDCARD,
    }

    /// <summary>
    /// HTTP GET 的异步入口：info(错误, 返回内容)
    /// </summary>
    public delegate void BeginHttpGetHandler(string url, Action<object, string> info);
}
