// Stand-in for the product's upgrade server, asked by the client (ClientUtils.VersionInfo) and by the
// upgrader NewAutoUpgrade (AutoUpgradeUtils.VersionInfo):
// GET /welralix/api/update/pubapi/checkupdate?type=..&versioncode=..&isPub=..[&deviceid=..&userid=..&...]
// lists, from <data>/upgrades.csv (one line per package of a version: TYPE,VERSION,VERSIONCODE,
// FORCEUPDATE,UPGRADE_ID,PACKAGE_TYPE,PACKAGE_FILE), every version of that client type (any case)
// newer than versioncode, oldest first:
// <welralix><updates><package version versioncode forceupdate upgradeid urlroot><file type
// versioncode size md5 path/>...</package>...</updates></welralix>. A package's file is PACKAGE_FILE
// under <data>/files (served at /files/), its size and md5 read from the file; path is relative to
// /files, and urlroot is <base>/files?path=/files/<folder of the version's first file>, whose first
// path segment ("files") marks the download root. No newer version: an empty <updates/>.
// GET /welralix/api/update/pubapi/upgradefinish?deviceid=..&upgradeid=..&userid=.. (the upgrader's
// report that it has downloaded a version) appends deviceid,upgradeid,userid,time to
// <data>/upgrade_finished.csv and answers "OK"; an upgradeid not in upgrades.csv gets 400.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml;

namespace WebServer
{
    public partial class Server
    {
        private const string UPGRADE_API = "/welralix/api/update/pubapi/";

        partial void RegisterUpgrade()
        {
            mRoutes[UPGRADE_API] = AnswerUpgrade;
        }

        private void AnswerUpgrade(HttpListenerContext context)
        {
            string operation = context.Request.Url.AbsolutePath.Substring(UPGRADE_API.Length);
            if (operation == "checkupdate")
            {
                CheckUpdate(context);
            }
            else if (operation == "upgradefinish")
            {
                UpgradeFinish(context);
            }
            else
            {
                Reply(context, 404, "text/plain", "not found");
            }
        }

        private void CheckUpdate(HttpListenerContext context)
        {
            string type = context.Request.QueryString["type"];
            long versionCode;
            if (string.IsNullOrEmpty(type) || !long.TryParse(context.Request.QueryString["versioncode"], out versionCode))
            {
                Reply(context, 400, "text/plain", "type and versioncode needed");
                return;
            }
            XmlDocument doc = new XmlDocument();
            XmlElement updates = doc.CreateElement("updates");
            doc.AppendChild(doc.CreateElement("welralix")).AppendChild(updates);
            var versions = ReadCsv("upgrades.csv")
                .Where(r => Same(r["TYPE"], type) && long.Parse(r["VERSIONCODE"]) > versionCode)
                .GroupBy(r => long.Parse(r["VERSIONCODE"]))
                .OrderBy(g => g.Key);
            foreach (var version in versions)
            {
                Dictionary<string, string> first = version.First();
                string folder = Path.GetDirectoryName(first["PACKAGE_FILE"]).Replace('\\', '/');
                XmlElement package = doc.CreateElement("package");
                package.SetAttribute("version", first["VERSION"]);
                package.SetAttribute("versioncode", version.Key.ToString());
                package.SetAttribute("forceupdate", first["FORCEUPDATE"]);
                package.SetAttribute("upgradeid", first["UPGRADE_ID"]);
                package.SetAttribute("urlroot", BaseUrl + "files?path=" + Uri.EscapeDataString("/files/" + folder));
                foreach (Dictionary<string, string> row in version)
                {
                    string file = DataFile(Path.Combine("files", row["PACKAGE_FILE"]));
                    bool exists = File.Exists(file);
                    XmlElement entry = doc.CreateElement("file");
                    entry.SetAttribute("type", row["PACKAGE_TYPE"]);
                    entry.SetAttribute("versioncode", version.Key.ToString());
                    entry.SetAttribute("size", exists ? new FileInfo(file).Length.ToString() : "0");
                    entry.SetAttribute("md5", exists ? Md5Of(file) : string.Empty);
                    entry.SetAttribute("path", row["PACKAGE_FILE"]);
                    package.AppendChild(entry);
                }
                updates.AppendChild(package);
            }
            Reply(context, 200, "text/xml", doc.OuterXml);
        }

        private void UpgradeFinish(HttpListenerContext context)
        {
            string upgradeId = context.Request.QueryString["upgradeid"];
            if (!ReadCsv("upgrades.csv").Any(r => Same(r["UPGRADE_ID"], upgradeId)))
            {
                Reply(context, 400, "text/plain", "unknown upgradeid");
                return;
            }
            string file = DataFile("upgrade_finished.csv");
            if (!File.Exists(file))
            {
                File.WriteAllText(file, "deviceid,upgradeid,userid,time\n");
            }
            File.AppendAllText(file, string.Join(",", new string[] { Csv(context.Request.QueryString["deviceid"] ?? string.Empty), Csv(upgradeId),
                Csv(context.Request.QueryString["userid"] ?? string.Empty), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") }) + "\n");
            Reply(context, 200, "text/plain", "OK");
        }
    }
}
