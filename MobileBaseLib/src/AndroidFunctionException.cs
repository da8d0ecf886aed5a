using System;

namespace MobileBaseLib
{
    /// <summary>
    /// AndroidFunction 的异常
    /// </summary>
    public class AndroidFunctionException : Exception
    {
        public AndroidFunctionException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// 手机助手（守护程序）没有装上：没有配置它的包名、没有它的安装包，或安装失败
        /// </summary>
        public class CannotInstallDaemon : AndroidFunctionException
        {
            public CannotInstallDaemon(string message)
                : base(message)
            {
            }
        }
    }
}
