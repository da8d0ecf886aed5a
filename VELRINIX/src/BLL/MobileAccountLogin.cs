using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using MobileUtil2;
using Newtonsoft.Json;

namespace VELRINIX.BLL
{
    /// <summary>
    /// 手机帐号登录服务器（设置 MobileLoginUrl，默认本机的服务器），以及登录的本地记录和上报
    /// </summary>
    public class MobileAccountLogin
    {
        private readonly object mLock = new object();

        private string LoginUrl
        {
            get { return ConfigurationManager.AppSettings["MobileLoginUrl"] ?? "http://127.0.0.1:8090/mobilelogin"; }
        }

        /// <summary>
        /// 本地登录记录：每行 时间,设备号
        /// </summary>
        private string RecordFile
        {
            get { return Path.Combine(Tools.ClientProfile.GetMobileAssistantViaDataFolder(), "mobile_logins.txt"); }
        }

        /// <summary>
        /// 新注册的帐号登录
        /// </summary>
        public LoginResult NewLoginMobile(PhoneHelper phoneHelper, PhoneAccountInfo accountInfo)
        {
            return Login(accountInfo, true);
        }

        public LoginResult LoginMobile(PhoneHelper phoneHelper, PhoneAccountInfo accountInfo)
        {
            return Login(accountInfo, false);
        }

        private LoginResult Login(PhoneAccountInfo accountInfo, bool isNew)
        {
            if (accountInfo == null || string.IsNullOrEmpty(accountInfo.Name))
            {
                return LoginResult.VELRINIX_Login_Account_Error_MD5;
            }
            string reply;
            try
            {
                using (WebClient client = new WebClient())
                {
                    reply = client.DownloadString(LoginUrl + "?device=" + Uri.EscapeDataString(accountInfo.DeviceNumber ?? "")
                        + "&account=" + Uri.EscapeDataString(accountInfo.Name) + (isNew ? "&new=1" : ""));
                }
            }
            catch (WebException ex)
            {
                Logger.Logger.GetLogger(this).Error("手机帐号登录失败", ex);
                return LoginResult.VELRINIX_LOGIN_RESULT_NETWORKEXCEPTION;
            }
            Dictionary<string, string> json;
            try
            {
                json = JsonConvert.DeserializeObject<Dictionary<string, string>>(reply);
            }
            catch (JsonException)
            {
                return LoginResult.VELRINIX_LOGIN_RESULT_INTERFACE_ERROR;
            }
            string code;
            json.TryGetValue("code", out code);
            Logger.Logger.GetLogger(this).Info("手机帐号登录 " + accountInfo.DeviceNumber + ": " + code);
            switch (code)
            {
                case "0":
                    WriteRecord(accountInfo.DeviceNumber);
                    return LoginResult.VELRINIX_RESULT_OK;
                case "1":
                    return LoginResult.VELRINIX_Login_User_Not_Allowed;
                case "3":
                    return LoginResult.VELRINIX_LOGIN_RESULT_NETWORKEXCEPTION;
                default:
                    return LoginResult.VELRINIX_LOGIN_RESULT_INTERFACE_ERROR;
            }
        }

        /// <summary>
        /// 这台手机上一次登录在15天前时上报
        /// </summary>
        public void EventHandlerFor15DaysNoLogin(string deviceNumber)
        {
            List<KeyValuePair<DateTime, string>> records = ReadRecords().Where(r => r.Value == deviceNumber).ToList();
            if (records.Count >= 2 && records[records.Count - 1].Key - records[records.Count - 2].Key > TimeSpan.FromDays(15))
            {
                Tools.InfoReportHelper.ReportInfo("MobileAssistant-C", "Login_After15Days", deviceNumber);
            }
        }

        /// <summary>
        /// 上报今天登录过的手机数
        /// </summary>
        public void EventReport_PhoneCountForDay()
        {
            int count = ReadRecords().Where(r => r.Key.Date == DateTime.Today).Select(r => r.Value).Distinct().Count();
            Tools.InfoReportHelper.ReportInfo("MobileAssistant-C", "PhoneCountForDay", count.ToString());
        }

        public void EventHandlerFor_OpenMobile(string method, bool isFirst, bool isSuccess, VelrinixMobileInfo info)
        {
            Tools.InfoReportHelper.ReportInfo("MobileAssistant-C", method, "first=" + isFirst + " success=" + isSuccess + " device=" + info.DeviceNumber);
        }

        /// <summary>
        /// 记一条手机操作的收集记录
        /// </summary>
        public void WriteThisCollectAction(string type, VelrinixMobileInfo info)
        {
            Tools.ReportObject reportObject = new Tools.ReportObject(typeof(MobileAccountLogin).Namespace, type, info);
            reportObject.ResultTime = DateTime.Now;
            Tools.ReportTool.getInstance().WriteReportObject(reportObject);
        }

        /// <summary>
        /// 连接情况说明：手机型号、系统版本、电脑是否联网
        /// </summary>
        public string GetLinkType(string model, string os, bool netWorkSet)
        {
            return "型号:" + model + " 系统:" + os + " 电脑网络:" + (netWorkSet ? "已连接" : "未连接");
        }

        private void WriteRecord(string deviceNumber)
        {
            lock (mLock)
            {
                File.AppendAllText(RecordFile, DateTime.Now.ToString("s") + "," + deviceNumber + Environment.NewLine);
            }
        }

        private List<KeyValuePair<DateTime, string>> ReadRecords()
        {
            List<KeyValuePair<DateTime, string>> records = new List<KeyValuePair<DateTime, string>>();
            lock (mLock)
            {
                if (!File.Exists(RecordFile))
                {
                    return records;
                }
                foreach (string line in File.ReadAllLines(RecordFile))
                {
                    int comma = line.IndexOf(',');
                    DateTime time;
                    if (comma > 0 && DateTime.TryParse(line.Substring(0, comma), out time))
                    {
                        records.Add(new KeyValuePair<DateTime, string>(time, line.Substring(comma + 1)));
                    }
                }
            }
            return records;
        }
    }
}
