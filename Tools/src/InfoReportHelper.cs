using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Tools
{
    /// <summary>
    /// 信息上报：来源、信息名和说明，连同时间和当前用户记进上报记录（ReportTool）
    /// </summary>
    public static class InfoReportHelper
    {
        public static void ReportInfo(string source, string key)
        {
            ReportInfo(source, key, null);
        }

        public static void ReportInfo(string source, string key, string info)
        {
            Dictionary<string, string> report = new Dictionary<string, string>();
            report.Add("Source", source);
            report.Add("Key", key);
            report.Add("Info", info);
            report.Add("Time", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            report.Add("UserId", MonitorInfo.GetInstance().UserId);
            Logger.Logger.GetLogger(typeof(InfoReportHelper)).Info("上报信息 " + source + " " + key + " " + info);
            ReportTool.getInstance().WriteLine(JsonConvert.SerializeObject(report));
        }
    }
}
