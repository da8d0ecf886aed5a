using System;
using System.IO;
using log4net;
using log4net.Config;

namespace Logger
{
    /// <summary>
    /// 日志入口：按类型或名称取 log4net 的日志对象，首次使用时读取程序目录下的 log4net.config
    /// </summary>
    public static class Logger
    {
        static Logger()
        {
            string config = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log4net.config");
            if (File.Exists(config))
            {
                GlobalContext.Properties["LogName"] = Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName);
                XmlConfigurator.Configure(LogManager.GetRepository(typeof(Logger).Assembly), new FileInfo(config));
            }
        }

        /// <summary>
        /// 取名称对应的日志对象
        /// </summary>
        public static ILog GetLogger(string name)
        {
            return LogManager.GetLogger(typeof(Logger).Assembly, name ?? string.Empty);
        }

        /// <summary>
        /// 取类型对应的日志对象
        /// </summary>
        public static ILog GetLogger(Type type)
        {
            return LogManager.GetLogger(type);
        }

        /// <summary>
        /// 取对象所属类型的日志对象
        /// </summary>
        public static ILog GetLogger(object owner)
        {
            return owner == null ? GetLogger(typeof(Logger)) : GetLogger(owner.GetType());
        }
    }
}
