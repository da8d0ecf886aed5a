// Stand-in for the product's phone-account sign-in service (the main program's
// VELRINIX_Mobile_Open / Add_Account login): GET /mobilelogin?device=<device>&account=<account>
// answers the flat JSON {"code": ...}: "0" signed in, "1" refused (the device is in
// <data>/blocked_devices.txt), "3" limit (the account has signed in on 5 other devices within
// 5 days). Each accepted sign-in is appended to <data>/mobile_logins.csv (time,device,account).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;

namespace WebServer
{
    public partial class Server
    {
        private const int MaxDevicesIn5Days = 5;

        partial void RegisterMobileLogin()
        {
            mRoutes["/mobilelogin"] = AnswerMobileLogin;
        }

        private void AnswerMobileLogin(HttpListenerContext context)
        {
            string device = context.Request.QueryString["device"] ?? "";
            string account = context.Request.QueryString["account"] ?? "";
            string code = "0";
            string blockedFile = DataFile("blocked_devices.txt");
            string loginsFile = DataFile("mobile_logins.csv");
            lock (this)
            {
                if (File.Exists(blockedFile) && Array.IndexOf(File.ReadAllLines(blockedFile), device) >= 0)
                {
                    code = "1";
                }
                else
                {
                    HashSet<string> devices = new HashSet<string>();
                    if (File.Exists(loginsFile))
                    {
                        foreach (string line in File.ReadAllLines(loginsFile))
                        {
                            string[] fields = line.Split(',');
                            DateTime time;
                            if (fields.Length == 3 && fields[2] == account && fields[1] != device
                                && DateTime.TryParse(fields[0], CultureInfo.InvariantCulture, DateTimeStyles.None, out time)
                                && time > DateTime.Now.AddDays(-5))
                            {
                                devices.Add(fields[1]);
                            }
                        }
                    }
                    if (devices.Count >= MaxDevicesIn5Days)
                    {
                        code = "3";
                    }
                    else
                    {
                        File.AppendAllText(loginsFile, DateTime.Now.ToString("s", CultureInfo.InvariantCulture) + "," + device.Replace(",", "") + "," + account.Replace(",", "") + "\n");
                    }
                }
            }
            Reply(context, 200, "application/json", "{\"code\":\"" + code + "\"}");
        }
    }
}
