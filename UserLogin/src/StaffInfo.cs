/*
 * Turns an XML element into a StaffInfo by copying each child element's trimmed inner text into
 * the public property whose name equals the child's name exactly. Children that match no property
 * are ignored, and properties with no matching child stay null.
 */
using System;
using System.Xml;
using System.Reflection;
using System.Collections.Generic;

namespace UserLogin
{
    public class StaffInfo
    {
        public String staffId { get; set; }

        public String userName { get; set; }

        public String staffName { get; set; }

        public String groupAdmin { get; set; }

        public String email { get; set; }

        public String mobile { get; set; }

        public String permission { get; set; }

        public static StaffInfo ParseStaffInfo(XmlNode xmlNode)
        {

            if (xmlNode == null)
            {
                return null;
            }

            StaffInfo staffInfo = new StaffInfo();
            List<PropertyInfo> ProList = new List<PropertyInfo>(staffInfo.GetType().GetProperties());
            PropertyInfo prop = null;
            foreach (XmlNode node in xmlNode.ChildNodes)
            {
                prop = ProList.Find((item) => item.Name == node.Name);
                if (prop != null)
                {
                    // Every property is a string, so the text is stored as given; if a child name
                    // repeats, the later child's text overwrites the earlier one.
                    prop.SetValue(staffInfo, node.InnerText.Trim(), null);
                }
            }

            return staffInfo;
        }
    }
}
