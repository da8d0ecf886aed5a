using System;
using System.IO;

namespace VELRINIX
{
    /// <summary>
    /// 程序的数据文件
    /// </summary>
    public static class InnerCommon
    {
        /// <summary>
        /// 下载任务的历史数据库
        /// </summary>
        public static readonly string TaskInfoConfigFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TaskInfo.db");

        /// <summary>
        /// 页面配置文件（同名的.cfg保存Language和Country）
        /// </summary>
        public static readonly string WebConfigFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WebConfig.xml");
    }
}
