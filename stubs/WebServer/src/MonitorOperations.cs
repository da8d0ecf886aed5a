// Stand-in for the product's monitor web handler (MobileSentry.ConnectedCount, the report of how
// long a phone stayed plugged in): GET /do/WebHandler.ashx?do=api&m=httpget&url=/Monitor/Connected?
// machineCode=..&mac=..&userId=..&mobileVendorName=..&mobileModelName=..&usbId=..&startTime=..&endTime=..
// The client puts the inner url and its values in unencoded, so everything after "url=" is that
// url, and a value may hold '&' (a USB id is VID_xxxx&PID_xxxx): each value runs up to the next
// field name, in the order the client sends them. Each report is appended as one line to
// <data>/connected.csv (header line machineCode,mac,userId,mobileVendorName,mobileModelName,usbId,
// startTime,endTime, written when the file is new) and answered "OK". A report missing a field
// gets 400, any other inner url 404.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace WebServer
{
    public partial class Server
    {
        private static readonly string[] CONNECTED_FIELDS = { "machineCode", "mac", "userId", "mobileVendorName", "mobileModelName", "usbId", "startTime", "endTime" };

        partial void RegisterMonitor()
        {
            mRoutes["/do/WebHandler.ashx"] = AnswerWebHandler;
        }

        private void AnswerWebHandler(HttpListenerContext context)
        {
            string raw = context.Request.RawUrl;
            int start = raw.IndexOf("url=", StringComparison.Ordinal);
            string url = start < 0 ? "" : Uri.UnescapeDataString(raw.Substring(start + 4));
            int query = url.IndexOf('?');
            if (context.Request.QueryString["do"] != "api" || context.Request.QueryString["m"] != "httpget"
                || query < 0 || url.Substring(0, query) != "/Monitor/Connected")
            {
                Reply(context, 404, "text/plain", "not found");
                return;
            }
            string fields = url.Substring(query + 1);
            List<string> cells = new List<string>();
            int position = 0;
            for (int i = 0; i < CONNECTED_FIELDS.Length; i++)
            {
                string key = (i == 0 ? "" : "&") + CONNECTED_FIELDS[i] + "=";
                int from = fields.IndexOf(key, position, StringComparison.Ordinal);
                int to = from < 0 || i + 1 == CONNECTED_FIELDS.Length ? fields.Length
                    : fields.IndexOf("&" + CONNECTED_FIELDS[i + 1] + "=", from + key.Length, StringComparison.Ordinal);
                if (from != position || to < 0)
                {
                    Reply(context, 400, "text/plain", "bad report");
                    return;
                }
                cells.Add(Csv(fields.Substring(from + key.Length, to - from - key.Length)));
                position = to;
            }
            string file = DataFile("connected.csv");
            if (!File.Exists(file))
            {
                File.WriteAllText(file, string.Join(",", CONNECTED_FIELDS) + "\n");
            }
            File.AppendAllText(file, string.Join(",", cells.ToArray()) + "\n");
            Reply(context, 200, "text/plain", "OK");
        }

        /// <summary>
        /// A CSV cell: quoted when it holds a comma, a quote or a line break.
        /// </summary>
        private static string Csv(string value)
        {
            if (value.IndexOfAny(new char[] { ',', '"', '\n', '\r' }) < 0)
            {
                return value;
            }
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }
    }
}
