using System;
using System.IO;
using Newtonsoft.Json;

namespace Tools
{
    /// <summary>
    /// 事件上报的记录：每条一行JSON，追加到数据目录下的 Report\report.txt，等上传
    /// </summary>
    public class ReportTool
    {
        private static readonly ReportTool mInstance = new ReportTool();

        private readonly object mLock = new object();

        private ReportTool()
        {
        }

        public static ReportTool getInstance()
        {
            return mInstance;
        }

        /// <summary>
        /// 上报记录文件
        /// </summary>
        public string ReportFilePath
        {
            get { return Path.Combine(Path.Combine(ClientProfile.GetMobileAssistantViaDataFolder(), "Report"), "report.txt"); }
        }

        /// <summary>
        /// 记下一条上报
        /// </summary>
        public void WriteReportObject(ReportObject reportObject)
        {
            WriteLine(JsonConvert.SerializeObject(reportObject));
        }

        internal void WriteLine(string line)
        {
            try
            {
                lock (mLock)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(ReportFilePath));
                    File.AppendAllText(ReportFilePath, line + Environment.NewLine);
                }
            }
            catch (Exception ex)
            {
                Logger.Logger.GetLogger(this).Error("写上报记录失败", ex);
            }
        }
    }
}
