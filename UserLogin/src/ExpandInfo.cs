/*
 * Builds an ExpandInfo from an XML element: each child whose name matches a public property sets
 * that property to the child's trimmed inner text.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Reflection;

namespace UserLogin
{
    public class ExpandInfo
    {
        public string state { get; set; }

        public string auState { get; set; }

        /// <summary>
        /// 解析节点
        /// </summary>
        public static ExpandInfo ParseExpandInfo(XmlNode xmlNode)
        {
            if (xmlNode == null  )
            {
                return null;
            }
            ExpandInfo info = new ExpandInfo();
            List<PropertyInfo> propertyinfo = new List<PropertyInfo>(info.GetType().GetProperties());
            PropertyInfo ipro;
            foreach (var node in xmlNode.ChildNodes)
            {
                // The name comparison is case-sensitive, and children with no matching property
                // are skipped. A repeated child name overwrites the earlier value.
                ipro = propertyinfo.Find(item => item.Name == ((XmlNode)node).Name);
                if (ipro != null)
                {
                    ipro.SetValue(info, ((XmlNode)node).InnerText.Trim(), null);
                }
            }
            return info;
         
        }
    }
}
