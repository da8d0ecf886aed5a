/*
 * Reads the installed client's version details from an XML configuration file in an AutoUpgrade
 * folder next to the application directory, caches them in a static field, and asks an update
 * server for newer packages. GetCurrentVersionInfo and its out-error overload fill the cache once,
 * and later calls return that same object. Each GetNewVersion overload builds a query URL from the
 * current version and app settings, fetches the reply on a new thread through GetWebContent, keeps
 * the highest package version code in the reply, and passes it to a callback with a force-update
 * flag. Apart from the early exit when the client type is missing, the callback runs on that
 * background thread, including on failure, when it gets an empty or partly filled VersionInfo.
 */
using System;
using System.IO;
using System.Xml;
using Logger;
using Tools;
using System.Threading;
using System.Net;
using System.Web;
using System.Configuration;

namespace ClientUtils
{
    /// <summary>
    /// 版本信息，需要搭配fbs.AutoUpgrade升级程序使用
    /// </summary>
    public class VersionInfo
    {
        /// <summary>
        /// Process-wide cache that is never cleared, so edits to the configuration file after the
        /// first successful read are not seen until the process restarts.
        /// </summary>
        private static VersionInfo sCachedVersionInfo = null;

        /// <summary>
        /// 升级用的版本号，每次升级都必须递增
        /// </summary>
        public string VersionCode { get; set; }

        /// <summary>
        /// 版本号的字符串表示
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// 客户端类型
        /// </summary>
        public string ClientType { get; set; }

        /// <summary>
        /// 客户端VersionId，由服务器分配
        /// </summary>
        public string ClientVersionId { get; set; }

        /// <summary>
        /// 客户端类型
        /// </summary>
        public ClientTypeMode ClientTypeMode { get; set; }

        /// <summary>
        /// 客户端名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 是否是公版
        /// </summary>
        public string IsPub { get; set; }

        /// <summary>
        /// Every string property starts empty rather than null, so an unfilled instance, such as
        /// the one handed to a failed update check, has an empty VersionCode; ClientTypeMode keeps
        /// its default value.
        /// </summary>
        public VersionInfo()
        {
            VersionCode = string.Empty;
            Version = string.Empty;
            ClientType = string.Empty;
            ClientVersionId = string.Empty;
            Name = string.Empty;
            IsPub = string.Empty;
        }

        /// <summary>
        /// 获取当前客户端的版本信息
        /// </summary>
        /// <returns></returns>
        public static VersionInfo GetCurrentVersionInfo()
        {
            // Once cached, the file is not read again and the same instance is returned, so
            // changes callers make to it are shared; GetNewVersion, for one, can overwrite IsPub.
            if (sCachedVersionInfo != null) { return sCachedVersionInfo; }

            #region 获取版本信息

            try
            {
                DirectoryInfo di = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                // The file sits in a sibling folder of the base directory. For a base of
                // C:\app\bin\, the parent is C:\app, which gives
                // C:\app\AutoUpgrade\configuration.xml.
                string updateFileName = Path.Combine(di.Parent.FullName, "AutoUpgrade", "configuration.xml");
                if (File.Exists(updateFileName))
                {
                    // The cache is assigned before parsing, so if parsing throws, the partly
                    // filled instance stays cached and the next call returns it without reading
                    // the file again.
                    sCachedVersionInfo = new VersionInfo();

                    XmlDocument xmlDoc = new XmlDocument();

                    xmlDoc.Load(updateFileName);

                    XmlNodeList nodes = xmlDoc.SelectNodes("/welralix/update-res");
                    // If the expected element is absent, the cached object keeps its empty strings
                    // and is still returned.
                    if (nodes.Count > 0)
                    {
                        // The version, versioncode, type and clientVersionId attributes are
                        // required. A missing one makes the indexer return null and the Value
                        // access throw, which the general catch logs and rethrows.
                        sCachedVersionInfo.Version = nodes[0].Attributes["version"].Value;
                        sCachedVersionInfo.VersionCode = nodes[0].Attributes["versioncode"].Value;
                        sCachedVersionInfo.ClientType = nodes[0].Attributes["type"].Value;
                        sCachedVersionInfo.ClientVersionId = nodes[0].Attributes["clientVersionId"].Value;
                        sCachedVersionInfo.ClientTypeMode = ClientTypeTool.ParseClientType(sCachedVersionInfo.ClientType);
                        if (nodes[0].Attributes["ispub"] != null)
                        {
                            sCachedVersionInfo.IsPub = nodes[0].Attributes["ispub"].Value;
                        }
                        else
                        {
                            // A missing ispub attribute defaults to "1"; an ispub app setting can
                            // still override it later in GetNewVersion.
                            sCachedVersionInfo.IsPub = "1";
                        }

                        XmlNodeList subNds = nodes[0].ChildNodes;
                        // If there are several name children, the last one wins.
                        for (int i = 0; i < subNds.Count; i++)
                        {
                            if (subNds[i].Name == "name")
                            {
                                sCachedVersionInfo.Name = subNds[i].InnerText;
                            }
                        }
                    }
                    Logger.Logger.GetLogger(typeof(VersionInfo)).Info("ClientName:" + sCachedVersionInfo.Name + "  Version:" + sCachedVersionInfo.Version);
                }
                else
                {
                    Logger.Logger.GetLogger(typeof(VersionInfo)).Error("配置文件不存在");
                    // A missing file is logged here and thrown, then logged a second time by the
                    // general catch below before it is rethrown.
                    throw new FileNotFoundException("配置文件不存在");
                }
            }
            catch (InvalidCastClientTypeException ex)
            {
                Logger.Logger.GetLogger(typeof(VersionInfo)).Error("客户端类型转换导常", ex);
                // The conversion exception is logged, then rethrown as a new exception of the same
                // type with the original as the inner exception.
                throw new InvalidCastClientTypeException("客户端类型转换导常", ex);
            }
            catch (Exception ex)
            {
                Logger.Logger.GetLogger(typeof(VersionInfo)).Error(ex.Message);
                throw ex;
            }
            #endregion

            return sCachedVersionInfo;
        }

        /// <summary>
        /// Errors from reading the configuration propagate to the caller; they are not turned into
        /// an empty string.
        /// </summary>
        public static string GetVersion()
        {
            VersionInfo info = GetCurrentVersionInfo();
            if (info != null)
            {
                return info.Version;
            }
            return string.Empty;
        }

        /// <summary>
        /// In this variant a missing file returns null and sets an error message instead of
        /// throwing, but other failures, such as a malformed file, still throw from the inner call.
        /// </summary>
        public static VersionInfo GetCurrentVersionInfo(out object error)
        {
            error = null;

            if (sCachedVersionInfo != null) { return sCachedVersionInfo; }

            #region 获取版本信息

            DirectoryInfo di = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            string updateFileName = Path.Combine(di.Parent.FullName, "AutoUpgrade", "configuration.xml");
            if (File.Exists(updateFileName))
            {
                // The parse is delegated to the throwing overload, which checks the path again and
                // assigns the cache itself.
                sCachedVersionInfo = GetCurrentVersionInfo();
            }
            else
            {
                error = "配置文件不存在";
            }
            #endregion

            return sCachedVersionInfo;
        }

        /// <summary>
        /// 获取新版本信息
        /// </summary>
        /// <param name="currentVersionInfo"></param>
        /// <param name="getNewVersion"></param>
        public static void GetNewVersion(VersionInfo currentVersionInfo, GetNewVersionHandler getNewVersion)
        {
            // With no current info or no client type, no request is made: the callback is called
            // at once on the caller's thread, with the same object and no force flag.
            if (currentVersionInfo == null || string.IsNullOrEmpty(currentVersionInfo.ClientType))
            {
                getNewVersion(currentVersionInfo, false);
                return;
            }
            // 默认值
            string upgradeServer = "updates.example:8082/welralix/api/update/pubapi/checkupdate";
            // A configured upgradeServer replaces the built-in server path; a configured ispub
            // also overwrites IsPub on the object passed in, which may be the cached instance.
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["upgradeServer"]))
            {
                upgradeServer = ConfigurationManager.AppSettings["upgradeServer"];
            }
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["ispub"]))
            {
                currentVersionInfo.IsPub = ConfigurationManager.AppSettings["ispub"];
            }

            // Values are inserted as they are, without URL encoding; for example, type A,
            // versioncode 15 and isPub 1 give ?type=A&versioncode=15&isPub=1 after the server
            // path.
            string url = string.Format("http://{0}?type={1}&versioncode={2}&isPub={3}", upgradeServer, currentVersionInfo.ClientType, currentVersionInfo.VersionCode, currentVersionInfo.IsPub);
            // This lambda runs on the thread that GetWebContent starts, so getNewVersion is called
            // off the caller's thread.
            VersionInfo.GetWebContent(url, (xml, error) =>
            {
                bool isForceUpdate = false;
                VersionInfo newVersion = new VersionInfo();

                // An empty reply stands for both a failed request and an empty body; either way
                // the callback gets an empty VersionInfo and no forced update.
                if (string.IsNullOrEmpty(xml))
                {
                    getNewVersion(newVersion, false);
                    return;
                }
                xml = xml.Trim();
                using (StringReader sr = new StringReader(xml))
                {
                    try
                    {
                        XmlDocument xmlDoc = new XmlDocument();
                        // With no resolver, the parser does not fetch external resources, such as
                        // DTDs, that the reply may reference.
                        xmlDoc.XmlResolver = null;
                        xmlDoc.Load(sr);

                        // The package with the highest version code wins. The first usable package
                        // is taken as it is, and a later one that beats the current pick by more
                        // than 20 forces an update; for example, codes 16 then 40 leave 40 with
                        // the force flag set, since 40 - 16 = 24. The gap is measured from the
                        // best code seen so far in this reply, not from the installed version.
                        XmlNodeList xmlNds = xmlDoc.SelectNodes("/welralix/updates/package");
                        foreach (XmlNode xmlNd in xmlNds)
                        {
                            string ver = xmlNd.Attributes["versioncode"].Value;
                            // forceupdate is read as a required attribute; a package without it
                            // throws, which ends the loop and sends whatever was collected so far.
                            string forceupdate = xmlNd.Attributes["forceupdate"].Value;
                            if (!string.IsNullOrEmpty(ver))
                            {
                                if (!string.IsNullOrEmpty(newVersion.VersionCode))
                                {
                                    long vv;
                                    // A code that is not numeric parses to 0 here and so never
                                    // replaces the pick; the stored code, by contrast, goes
                                    // through long.Parse, which throws into the catch if it is not
                                    // numeric.
                                    long.TryParse(ver, out vv);
                                    long nn = long.Parse(newVersion.VersionCode);
                                    if (vv > nn)
                                    {
                                        newVersion.VersionCode = xmlNd.Attributes["versioncode"].Value;
                                        newVersion.Version = xmlNd.Attributes["version"].Value;

                                        if (vv - nn > 20)
                                        {
                                            isForceUpdate = true;
                                        }
                                    }
                                }
                                else
                                {
                                    newVersion.VersionCode = xmlNd.Attributes["versioncode"].Value;
                                    newVersion.Version = xmlNd.Attributes["version"].Value;
                                }

                                // Checked for every package that has a version code, including one
                                // that did not replace the current pick.
                                if (forceupdate == "1")
                                {
                                    isForceUpdate = true;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any parse or attribute error still reaches the callback, with the fields
                        // and flag gathered before the failure.
                        getNewVersion(newVersion, isForceUpdate);
                        return;
                    }
                }
                getNewVersion(newVersion, isForceUpdate);
                return;
            });
        }

        public static void GetNewVersion(VersionInfo currentVersionInfo, string monitorId, string userId, int iLikeIt, GetNewVersionHandler getNewVersion)
        {
            // Same flow as the overload above, with device id, user id and the iLikeIt value added
            // to the query; the reply is parsed by the same steps.
            if (currentVersionInfo == null || string.IsNullOrEmpty(currentVersionInfo.ClientType))
            {
                getNewVersion(currentVersionInfo, false);
                return;
            }
            // 默认值
            string upgradeServer = "updates.example:8082/welralix/api/update/pubapi/checkupdate";
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["upgradeServer"]))
            {
                upgradeServer = ConfigurationManager.AppSettings["upgradeServer"];
            }
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["ispub"]))
            {
                currentVersionInfo.IsPub = ConfigurationManager.AppSettings["ispub"];
            }

            // For example, monitorId D1, userId U2 and iLikeIt 1 append
            // &deviceid=D1&userid=U2&ilikeit=1 to the query.
            string url = string.Format("http://{0}?type={1}&versioncode={2}&isPub={3}&deviceid={4}&userid={5}&ilikeit={6}", upgradeServer, currentVersionInfo.ClientType, currentVersionInfo.VersionCode, currentVersionInfo.IsPub, monitorId, userId, iLikeIt);
            VersionInfo.GetWebContent(url, (xml, error) =>
            {
                bool isForceUpdate = false;
                VersionInfo newVersion = new VersionInfo();

                if (string.IsNullOrEmpty(xml))
                {
                    getNewVersion(newVersion, false);
                    return;
                }
                xml = xml.Trim();
                using (StringReader sr = new StringReader(xml))
                {
                    try
                    {
                        XmlDocument xmlDoc = new XmlDocument();
                        xmlDoc.XmlResolver = null;
                        xmlDoc.Load(sr);

                        XmlNodeList xmlNds = xmlDoc.SelectNodes("/welralix/updates/package");
                        foreach (XmlNode xmlNd in xmlNds)
                        {
                            string ver = xmlNd.Attributes["versioncode"].Value;
                            string forceupdate = xmlNd.Attributes["forceupdate"].Value;
                            if (!string.IsNullOrEmpty(ver))
                            {
                                if (!string.IsNullOrEmpty(newVersion.VersionCode))
                                {
                                    long vv;
                                    long.TryParse(ver, out vv);
                                    long nn = long.Parse(newVersion.VersionCode);
                                    if (vv > nn)
                                    {
                                        newVersion.VersionCode = xmlNd.Attributes["versioncode"].Value;
                                        newVersion.Version = xmlNd.Attributes["version"].Value;

                                        if (vv - nn > 20)
                                        {
                                            isForceUpdate = true;
                                        }
                                    }
                                }
                                else
                                {
                                    newVersion.VersionCode = xmlNd.Attributes["versioncode"].Value;
                                    newVersion.Version = xmlNd.Attributes["version"].Value;
                                }

                                if (forceupdate == "1")
                                {
                                    isForceUpdate = true;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        getNewVersion(newVersion, isForceUpdate);
                        return;
                    }
                }
                getNewVersion(newVersion, isForceUpdate);
                return;
            });
        }

        //从制定URL获取数据
        private static void GetWebContent(string Url, GetWebContentHandler getWebContentHandler)
        {
            // Each call starts a new thread. Threads are foreground by default, so this one can
            // keep the process alive until the request finishes or its 30-second timeout passes.
            Thread th = new Thread(() =>
            {
                try
                {
                    HttpWebRequest myRequest = (HttpWebRequest)WebRequest.Create(Url);
                    myRequest.Timeout = 30000;
                    myRequest.Headers.Set("Pragma", "no-cache");
                    HttpWebResponse myResponse = (HttpWebResponse)myRequest.GetResponse();
                    Stream newStream = myResponse.GetResponseStream();
                    // The body is decoded as UTF-8 whatever charset the response declares.
                    StreamReader sr = new StreamReader(newStream, System.Text.Encoding.UTF8);
                    string content = sr.ReadToEnd();
                    getWebContentHandler(content, null);
                }
                catch
                {
                    // Any failure, including a timeout or an HTTP error status, reaches the
                    // handler as an empty string plus a message. An exception thrown by the
                    // handler itself is also caught here, which calls the handler a second time.
                    getWebContentHandler(string.Empty, "获取数据出错");
                }
            });
            th.Start();
        }

        /// <summary>
        /// Completion callback: it receives the content, or an empty string together with a
        /// non-null error.
        /// </summary>
        private delegate void GetWebContentHandler(string webContent, object error);
    }
}
