using System;
using System.Collections.Generic;
using System.Windows.Forms;
namespace ClientUtils
{
    /// <summary>
    /// info receives the result object and a string once the GET completes.
    /// </summary>
    public delegate void BeginHttpGetHandler(string url, Action<object, string> info);

    /// <summary>
    /// Values are fixed integers, so reordering the members would change any stored or transmitted
    /// number.
    /// </summary>
    public enum InstallType
    {
        /// <summary>
        /// 自动
        /// </summary>
        Auto = 0,

        /// <summary>
        /// 内存
        /// </summary>
        Memory = 1,

        /// <summary>
        /// 标准
        /// </summary>
        SDCard = 2
    }

    /// <summary>
    /// 执行进程命令的通道
    /// </summary>
    public interface IProcChannel
    {
        /// <summary>
        /// 发送到连接的socket
        /// </summary>
        /// <param name="message"></param>
        void SendMessage(Dictionary<string,object> message);
    }
}
