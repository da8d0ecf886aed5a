/*
 * Turns an XML string whose root element is AppInstall into a list of ServerAppInfo, one entry per
 * child of its Apps element, with fields filled from that child's own child elements matched by
 * exact name. Empty input, a missing root or a missing Apps element all give an empty list. Any
 * exception while loading or reading gives null instead of a partial list.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace ClientUtils
{
    public class AppXmlConverter
    {
        private const string MATCH = "match";
        private const string ID = "id";
        private const string NAME = "name";
        private const string SIZE = "size";
        private const string TYPE = "type";
        private const string URL = "url";
        private const string APK_PATH = "apk_path";
        private const string MD5 = "md5";
        private const string TEMPLATE_ID = "templateId";
        private const string RATE = "rate";

        private const string ROOT = "AppInstall";
        private const string APPRPS = "AppRPs";
        private const string APPRP = "AppRP";
        private const string APPS = "Apps";

        /// <summary>
        /// Callers must handle three outcomes: a filled list, an empty list, and null after a
        /// failure.
        /// </summary>
        public static List<ServerAppInfo> Parse(string appXml)
        {
            if (String.IsNullOrEmpty(appXml))
            {
                return new List<ServerAppInfo>();
            }

            XmlDocument document = new XmlDocument();
            List<ServerAppInfo> apps = new List<ServerAppInfo>();

            try
            {
                // Trimming removes leading whitespace, which LoadXml rejects when it comes before
                // an XML declaration.
                appXml = appXml.Trim();
                document.LoadXml(appXml);
                // The XPath is relative to the document node, so it matches only when the document
                // element itself is named AppInstall.
                XmlNode root = document.SelectSingleNode(ROOT);

                if (root == null)
                {
                    return apps;
                }

                XmlNode rootApps = root.SelectSingleNode(APPS);

                if (rootApps != null)
                {
                    // Every child of Apps becomes one entry whatever its own name, and an entry
                    // with no recognised children is still added with default values.
                    foreach (XmlNode appRP in rootApps.ChildNodes)
                    {
                        ServerAppInfo app = new ServerAppInfo();

                        foreach (XmlNode element in appRP.ChildNodes)
                        {
                            // A child that is not an element, such as a comment, fails this cast,
                            // and the catch then makes the whole call return null.
                            XmlElement childNode = (XmlElement)element;

                            string elementName = childNode.Name;
                            string elementInnerText = childNode.InnerText.Trim();

                            // Names are compared case-sensitively. Unknown names are skipped, and
                            // a name that appears twice overwrites the earlier value.
                            if (elementName.Equals(MATCH))
                            {
                                // Only the exact text 1 gives true; 0, true or an empty value all
                                // give false.
                                app.IsMatch = (elementInnerText.Equals("1") ? true : false);
                            }
                            else if (elementName.Equals(NAME))
                            {
                                app.AppName = elementInnerText;
                            }
                            else if (elementName.Equals(ID))
                            {
                                // The mapping crosses names: id fills AppIdForOrder, templateId
                                // fills AppId, and type fills Version.
                                app.AppIdForOrder = elementInnerText;
                            }
                            else if (elementName.Equals(TEMPLATE_ID))
                            {
                                app.AppId = elementInnerText;
                            }
                            else if (elementName.Equals(SIZE))
                            {
                                app.Size = elementInnerText;
                            }
                            else if (elementName.Equals(TYPE))
                            {
                                app.Version = elementInnerText;
                            }
                            else if (elementName.Equals(URL))
                            {
                                app.URL = elementInnerText;
                            }
                            else if (elementName.Equals(APK_PATH))
                            {
                                app.RelativePath = elementInnerText;
                            }
                            else if (elementName.Equals (MD5))
                            {
                                app.MD5 = elementInnerText;
                            }
                            else if (elementName.Equals(RATE))
                            {
                                // An empty rate leaves Rate at 0; a non-numeric rate throws, and
                                // double.Parse uses the invariant culture, so a dot is always
                                // read as the decimal separator.
                                if (!String.IsNullOrEmpty(elementInnerText))
                                {
                                    app.Rate = double.Parse(elementInnerText, System.Globalization.CultureInfo.InvariantCulture); 
                                }
                            }
                        }

                        apps.Add(app);
                    }
                }
            }
            catch (System.Exception)
            {
                // Entries parsed before the failure are discarded along with the document.
                return null;
            }

            return apps;
        }
    }
}
