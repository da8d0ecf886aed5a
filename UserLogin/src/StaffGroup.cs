/*
 * Builds a StaffGroup from an XML element by matching each child element's name to a public
 * property of the same name and storing its trimmed text. A null node yields null, and children
 * with no matching property are skipped.
 */
using System;
using System.Xml;
using System.Reflection;
using System.Collections.Generic;

namespace UserLogin
{
    public class StaffGroup
    {
        public String groupCode { get; set; }

        public String groupName { get; set; }

        public static StaffGroup ParseStaffGroup(XmlNode xmlNode)
        {

            if (xmlNode == null)
            {
                return null;
            }

            StaffGroup staffGroup = new StaffGroup();
            List<PropertyInfo> ProList = new List<PropertyInfo>(staffGroup.GetType().GetProperties());
            PropertyInfo prop = null;
            foreach (XmlNode node in xmlNode.ChildNodes)
            {
                // The name match is case-sensitive, so a child named GroupCode would not set
                // groupCode.
                prop = ProList.Find((item) => item.Name == node.Name); 
                if (prop != null)
                {
                    prop.SetValue(staffGroup, node.InnerText.Trim(), null);
                }
            }

            return staffGroup;
        }

    }
}
