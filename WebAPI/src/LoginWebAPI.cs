/*
 * Loads the login configuration once per process and hands it out. GetLoginConfigInfo stores the
 * result under a lock. On the first call it parses a local copy of the XML if one exists and
 * starts a background download that overwrites that copy. Otherwise it downloads the XML, caches
 * it and parses it. A refreshed cache is never applied to the stored object, so it only matters
 * when the cache is read again.
 */
using StringResources;
using System;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Xml;
using Tools;

namespace WebAPI
{
    public class LoginWebAPI
    {
        /// <summary>
        /// write splits this path on '/' and creates the first segment as a directory, so the path
        /// needs at least one '/'.
        /// </summary>
        public static string FilePath = LookupStrings.hJk8i804R(276);

        private static string webAPIUri = LookupStrings.hJk8i804R(314);// webSite取登录入口URL URL 获取
        private static LoginConfigInfo _loginConfigInfo = null;
        private static object _objLock = new Object();

        /// <summary>
        /// Runs GetLoginConfigInfo on a new thread so the caller does not wait on file or network
        /// access. The callback runs on that thread, not the caller's, and can receive null.
        /// </summary>
        public static void get_web_info(OnWebInfoGot on_get_web_info)
        {
            new Thread(delegate()
            {
                on_get_web_info(LoginWebAPI.GetLoginConfigInfo());
            }).Start();
        }

        public delegate void OnWebInfoGot(LoginConfigInfo web_info);

        public static LoginConfigInfo GetLoginConfigInfo()
        {
            lock (_objLock)
            {
                // Only a null value triggers loading. A failed load is therefore retried on the
                // next call, while a successful one is reused for the life of the process.
                if (_loginConfigInfo == null)
                {
                    _loginConfigInfo = GetLoginConfigInfoFromWebSite();
                }
                return _loginConfigInfo;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static LoginConfigInfo GetLoginConfigInfoFromWebSite()// 先从本地缓存读取，如果本地缓存异常则从WebSite读取
        {
            // 先从本地xml文件读取
            string xmlContent = readCacheXml();
            if (!string.IsNullOrEmpty(xmlContent))// 本地缓存有xml，从webSite校验xml是否最新
            {
                try
                {
                    // If parsing the cached XML throws, for example because a required node is
                    // missing, the catch below swallows the exception and the method downloads
                    // instead.
                    LoginConfigInfo localInfo = loadLoginConfigInfo(xmlContent);
                    // This runs only under GetLoginConfigInfo's lock, so the lazy creation of the
                    // delegate is not raced.
                    if (_threadStart == null)
                    {
                        _threadStart = new ThreadStart(RefreshCache);
                    }
                    // The refresh only rewrites the cache file. The already parsed local copy is
                    // returned at once and is not replaced.
                    new Thread(_threadStart).Start();
                    return localInfo;
                }
                catch (Exception)
                {
                }
            }

            // This is reached when there is no cache, the cache reads back empty, or parsing it
            // threw. getWebXML returns null on any download error, and then this method returns
            // null.
            xmlContent = getWebXML(webAPIUri);
            if (!string.IsNullOrEmpty(xmlContent))
            {
                // The cache is written before parsing, so it holds the downloaded text even if
                // parsing then throws out of this method.
                write(xmlContent);
                return loadLoginConfigInfo(xmlContent);
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void write(string data)
        {
            // Nothing is written unless LookupStrings.hI5qpXI83(0) returns true.
            if (LookupStrings.hI5qpXI83(0))
            {
                // Null or empty data leaves the existing file untouched. A failed background
                // download, which gives null, therefore keeps the previous copy.
                if (string.IsNullOrEmpty(data))
                {
                    return;
                }
                string[] sArray = LoginWebAPI.FilePath.Split(new char[] { '/' });
                string directoryName = sArray[0];
                string filename = sArray[1];

                if (!Directory.Exists(directoryName))
                {
                    Directory.CreateDirectory(directoryName);
                }

                if (File.Exists(LoginWebAPI.FilePath))
                {
                    File.Delete(LoginWebAPI.FilePath);
                    // Because the old file is deleted before the new one is created, a failure
                    // between the two steps leaves no cache, and the next start downloads again.
                    Thread.Sleep(200);
                }

                using (StreamWriter sw = File.CreateText(LoginWebAPI.FilePath))
                {
                    // The file stores the output of SymmetricMethod.Encrypto, not the raw XML.
                    // readCacheXml reads it back through Decrypto.
                    sw.Write(new SymmetricMethod().Encrypto(data));
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string readCacheXml()
        {
            // Returns null when the file is missing or when opening, reading or decrypting it
            // throws, because the empty catch swallows every exception.
            string str = null;
            if (File.Exists(LoginWebAPI.FilePath))
            {
                StreamReader reader = null;
                try
                {
                    using (reader = new StreamReader(File.OpenRead(LoginWebAPI.FilePath)))
                    {
                        str = new SymmetricMethod().Decrypto(reader.ReadToEnd());
                    }
                }
                catch { }
            }
            return str;
        }

        private static ThreadStart _threadStart;
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RefreshCache()
        {
            // Runs without the lock and never touches _loginConfigInfo. It only replaces the cache
            // file, and only when the download returned text.
            string xmlString = getWebXML(webAPIUri);
            write(xmlString);
        }

        #region 读取登录配置信息

        /// <summary>
        /// 根据Uri从URL取得xml文档的字符串(xml文档内容应该只有几K)
        /// </summary>
        /// <param name="uri">xml文档位置的Url eg:http://localhost/供应链取登录入口URL/Input/LoginUrlConfig.xml</param>
        public static string getWebXML(string uri)
        {
            // Any failure, such as a network error or a bad URI, becomes a null return.
            try
            {
                WebClient myWebClient = new WebClient();
                byte[] data = myWebClient.DownloadData(uri);
                // The bytes are decoded as ASCII, so each non-ASCII byte becomes '?'. Surrounding
                // whitespace is trimmed before the text is parsed or cached.
                string xmlString = Encoding.ASCII.GetString(data);
                xmlString = xmlString.Trim();
                return xmlString;
            }
            catch (Exception)
            {
                return null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static LoginConfigInfo loadLoginConfigInfo(string xmlContent)
        {
            if (string.IsNullOrEmpty(xmlContent))
            {
                return null;
            }
            LoginConfigInfo loginConfigInfo = new LoginConfigInfo();
            XmlDocument xmlDocument = new XmlDocument();
            // With no resolver set, LoadXml does not fetch external resources such as a referenced
            // DTD.
            xmlDocument.XmlResolver = null;
            try
            {
                xmlDocument.LoadXml(xmlContent);
            }
            catch (Exception)
            {
                return null;
            }

            // The root and settings nodes are not null-checked. If either selection finds nothing,
            // the next call throws NullReferenceException.
            XmlNode xmlNode = xmlDocument.SelectSingleNode(LookupStrings.hJk8i804R(0));
            XmlNode appSettingsNode = xmlNode.SelectSingleNode(LookupStrings.hJk8i804R(18));
            XmlNode apiConfigMapNode = appSettingsNode.SelectSingleNode(LookupStrings.hJk8i804R(44));
            // The API section is optional. Without it, both URL contexts and both maps keep their
            // empty defaults.
            if (apiConfigMapNode != null)
            {
                XmlNode urlContextNode = apiConfigMapNode.SelectSingleNode(LookupStrings.hJk8i804R(54));
                XmlNode addUrlContextNode = urlContextNode.SelectSingleNode(LookupStrings.hJk8i804R(70));
                if (addUrlContextNode != null) loginConfigInfo.UrlContext = addUrlContextNode.InnerText;

                // Xfolder发布的url
                XmlNode addXfolderUrlContextNode = urlContextNode.SelectSingleNode(LookupStrings.hJk8i804R(96));
                if (addXfolderUrlContextNode != null) loginConfigInfo.XfolderUrlContext = addXfolderUrlContextNode.InnerText;

                XmlNode apiMapsNodeList = apiConfigMapNode.SelectSingleNode(LookupStrings.hJk8i804R(138));
                XmlNodeList apiMapChindNodeList = apiMapsNodeList.ChildNodes;
                // Children without the tested attribute are skipped; text and comment nodes have
                // null Attributes. Dictionary.Add throws ArgumentException when two items share a
                // key.
                foreach (XmlNode itemNode in apiMapChindNodeList)
                {
                    if (itemNode.Attributes != null && itemNode.Attributes.Count > 0
                        && itemNode.Attributes[LookupStrings.hJk8i804R(150)] != null)
                    {
                        string itemNodeKey = itemNode.Attributes[LookupStrings.hJk8i804R(162)].Value;
                        if (itemNodeKey != null && itemNode.InnerText != null)
                        {
                            loginConfigInfo.ApiMap.Add(itemNodeKey, itemNode.InnerText);
                        }
                    }
                }

                XmlNode urlsNodeList = apiConfigMapNode.SelectSingleNode(LookupStrings.hJk8i804R(174));
                XmlNodeList urlsChindNodeList = urlsNodeList.ChildNodes;
                foreach (XmlNode itemNode in urlsChindNodeList)
                {
                    if (itemNode.Attributes != null && itemNode.Attributes.Count > 0
                        && itemNode.Attributes[LookupStrings.hJk8i804R(186)] != null)
                    {
                        string itemNodeKey = itemNode.Attributes[LookupStrings.hJk8i804R(198)].Value;
                        if (itemNodeKey != null && itemNode.InnerText != null)
                        {
                            loginConfigInfo.UrlMap.Add(itemNodeKey, itemNode.InnerText);
                        }
                    }
                }
            }

            XmlNode apiMapClientNode = appSettingsNode.SelectSingleNode(LookupStrings.hJk8i804R(210));
            // The client section is optional. WebServiceUrl stays empty when it or either of its
            // nested nodes is absent.
            if (apiMapClientNode != null)
            {
                XmlNode webServiceUrlNode = apiMapClientNode.SelectSingleNode(LookupStrings.hJk8i804R(234));
                if (webServiceUrlNode != null)
                {
                    XmlNode urlNode = webServiceUrlNode.SelectSingleNode(LookupStrings.hJk8i804R(250));
                    if (urlNode != null)
                    {
                        loginConfigInfo.WebServiceUrl = webServiceUrlNode.InnerText;
                    }
                }
            }

            return loginConfigInfo;
        }

        #endregion
    }
}
