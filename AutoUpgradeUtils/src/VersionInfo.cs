using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Xml;

namespace AutoUpgradeUtils
{
    /// <summary>
    /// 升级器用的版本信息：当前版本读自 ..\AutoUpgrade\configuration.xml，最新版本及其升级包由升级服务器给出
    /// </summary>
    public class VersionInfo
    {
        /// <summary>
        /// 升级服务器的检查地址（不含 http://），设置项 upgradeServer；默认指向本机的服务器
        /// </summary>
        public static string UpgradeServer = ConfigurationManager.AppSettings["upgradeServer"] ?? "127.0.0.1:8090/welralix/api/update/pubapi/checkupdate";

        /// <summary>
        /// 升级用的版本号，每次升级都必须递增
        /// </summary>
        public long VersionCode { get; set; }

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
        /// 客户端名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 是否是公版
        /// </summary>
        public string IsPub { get; set; }

        /// <summary>
        /// 服务器给出的这次升级的编号，下载完成后上报
        /// </summary>
        public string UpgradeId { get; set; }

        /// <summary>
        /// 升级包所在的地址，其 path 参数的第一段决定下载根地址
        /// </summary>
        public string UrlRoot { get; set; }

        /// <summary>
        /// 这个版本的升级包
        /// </summary>
        public List<PackageVersionInfo> PackageConfigInfo { get; set; }

        public VersionInfo()
        {
            Version = string.Empty;
            ClientType = string.Empty;
            ClientVersionId = string.Empty;
            Name = string.Empty;
            IsPub = "1";
            UpgradeId = string.Empty;
            UrlRoot = string.Empty;
            PackageConfigInfo = new List<PackageVersionInfo>();
        }

        /// <summary>
        /// 读取版本配置文件；文件为空串时读程序目录上一级的 AutoUpgrade\configuration.xml。读不到时返回 null
        /// </summary>
        public static VersionInfo GetCurrentVersionInfo(string configFile)
        {
            try
            {
                if (string.IsNullOrEmpty(configFile))
                {
                    DirectoryInfo di = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                    configFile = Path.Combine(di.Parent.FullName, "AutoUpgrade", "configuration.xml");
                }
                if (!File.Exists(configFile))
                {
                    Logger.Logger.GetLogger(typeof(VersionInfo)).Error("配置文件不存在 " + configFile);
                    return null;
                }
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(configFile);
                XmlElement node = (XmlElement)xmlDoc.SelectSingleNode("/welralix/update-res");
                VersionInfo info = new VersionInfo();
                info.Version = node.GetAttribute("version");
                info.VersionCode = long.Parse(node.GetAttribute("versioncode"));
                info.ClientType = node.GetAttribute("type");
                info.ClientVersionId = node.GetAttribute("clientVersionId");
                if (node.HasAttribute("ispub"))
                {
                    info.IsPub = node.GetAttribute("ispub");
                }
                XmlNode name = node.SelectSingleNode("name");
                if (name != null)
                {
                    info.Name = name.InnerText;
                }
                Logger.Logger.GetLogger(typeof(VersionInfo)).Info("ClientName:" + info.Name + "  Version:" + info.Version);
                return info;
            }
            catch (Exception ex)
            {
                Logger.Logger.GetLogger(typeof(VersionInfo)).Error("读取配置文件出错 " + configFile, ex);
                return null;
            }
        }

        /// <summary>
        /// 向升级服务器查询比当前版本新的版本，返回其中最新的一个及其升级包；
        /// 没有更新的版本时返回与当前版本号相同的版本信息；出错时返回 null 并给出 errMsg
        /// </summary>
        /// <param name="param">随请求发送的其他参数（ilikeit、userid、channelId、regionId、clientVersionId）</param>
        public static VersionInfo GetLatestVersionInfo(VersionInfo currentVersionInfo, string monitorId, Dictionary<string, object> param, ref string errMsg)
        {
            if (currentVersionInfo == null || string.IsNullOrEmpty(currentVersionInfo.ClientType))
            {
                errMsg = "没有当前版本信息";
                return null;
            }
            string isPub = currentVersionInfo.IsPub;
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["ispub"]))
            {
                isPub = ConfigurationManager.AppSettings["ispub"];
            }
            StringBuilder url = new StringBuilder();
            url.AppendFormat("http://{0}?type={1}&versioncode={2}&isPub={3}&deviceid={4}", UpgradeServer, HttpUtility.UrlEncode(currentVersionInfo.ClientType),
                currentVersionInfo.VersionCode, HttpUtility.UrlEncode(isPub), HttpUtility.UrlEncode(monitorId ?? string.Empty));
            if (param != null)
            {
                foreach (KeyValuePair<string, object> item in param)
                {
                    url.Append("&").Append(item.Key).Append("=").Append(HttpUtility.UrlEncode(Convert.ToString(item.Value)));
                }
            }

            string xml;
            try
            {
                xml = GetWebContent(url.ToString());
            }
            catch (Exception ex)
            {
                errMsg = "获取版本信息出错：" + ex.Message;
                Logger.Logger.GetLogger(typeof(VersionInfo)).Error(errMsg + " " + url);
                return null;
            }

            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(xml.Trim());
                XmlElement newest = null;
                foreach (XmlElement package in xmlDoc.SelectNodes("/welralix/updates/package"))
                {
                    if (newest == null || long.Parse(package.GetAttribute("versioncode")) > long.Parse(newest.GetAttribute("versioncode")))
                    {
                        newest = package;
                    }
                }

                VersionInfo latest = new VersionInfo();
                latest.ClientType = currentVersionInfo.ClientType;
                latest.ClientVersionId = currentVersionInfo.ClientVersionId;
                latest.Name = currentVersionInfo.Name;
                latest.IsPub = currentVersionInfo.IsPub;
                if (newest == null)
                {
                    // 服务器只列出更新的版本，一个也没有即当前版本就是最新版本
                    latest.Version = currentVersionInfo.Version;
                    latest.VersionCode = currentVersionInfo.VersionCode;
                    return latest;
                }
                latest.Version = newest.GetAttribute("version");
                latest.VersionCode = long.Parse(newest.GetAttribute("versioncode"));
                latest.UpgradeId = newest.GetAttribute("upgradeid");
                latest.UrlRoot = newest.GetAttribute("urlroot");
                foreach (XmlElement file in newest.SelectNodes("file"))
                {
                    PackageVersionInfo package = new PackageVersionInfo();
                    package.Type = file.GetAttribute("type");
                    package.VersionCode = long.Parse(file.GetAttribute("versioncode"));
                    package.Size = long.Parse(file.GetAttribute("size"));
                    package.Md5 = file.GetAttribute("md5");
                    package.Path = file.GetAttribute("path");
                    latest.PackageConfigInfo.Add(package);
                }
                return latest;
            }
            catch (Exception ex)
            {
                errMsg = "版本信息格式错误：" + ex.Message;
                Logger.Logger.GetLogger(typeof(VersionInfo)).Error(errMsg);
                return null;
            }
        }

        /// <summary>
        /// 把版本信息按版本配置文件的格式写入文件（目录不存在时创建）
        /// </summary>
        public static void SaveVersionInfo(VersionInfo versionInfo, string file)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
                XmlDocument xmlDoc = new XmlDocument();
                XmlElement root = xmlDoc.CreateElement("welralix");
                xmlDoc.AppendChild(root);
                XmlElement node = xmlDoc.CreateElement("update-res");
                node.SetAttribute("version", versionInfo.Version);
                node.SetAttribute("versioncode", versionInfo.VersionCode.ToString());
                node.SetAttribute("type", versionInfo.ClientType);
                node.SetAttribute("clientVersionId", versionInfo.ClientVersionId);
                node.SetAttribute("ispub", versionInfo.IsPub);
                root.AppendChild(node);
                XmlElement name = xmlDoc.CreateElement("name");
                name.InnerText = versionInfo.Name;
                node.AppendChild(name);
                xmlDoc.Save(file);
            }
            catch (Exception ex)
            {
                Logger.Logger.GetLogger(typeof(VersionInfo)).Error("保存版本信息出错 " + file, ex);
            }
        }

        /// <summary>
        /// 向升级服务器上报升级包已下载完成（地址为检查地址的同级 upgradefinish）
        /// </summary>
        public static void Upgradefinish(string monitorId, string upgradeId, string userId)
        {
            string server = UpgradeServer.Substring(0, UpgradeServer.LastIndexOf('/') + 1);
            string url = string.Format("http://{0}upgradefinish?deviceid={1}&upgradeid={2}&userid={3}", server,
                HttpUtility.UrlEncode(monitorId ?? string.Empty), HttpUtility.UrlEncode(upgradeId ?? string.Empty), HttpUtility.UrlEncode(userId ?? string.Empty));
            try
            {
                string result = GetWebContent(url);
                Logger.Logger.GetLogger(typeof(VersionInfo)).Info("上报升级完成 " + upgradeId + "：" + result);
            }
            catch (Exception ex)
            {
                Logger.Logger.GetLogger(typeof(VersionInfo)).Error("上报升级完成出错 " + url, ex);
            }
        }

        //从指定URL获取数据
        private static string GetWebContent(string url)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Timeout = 30000;
            request.Headers.Set("Pragma", "no-cache");
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return sr.ReadToEnd();
            }
        }
    }
}
