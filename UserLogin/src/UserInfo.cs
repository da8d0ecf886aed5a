/*
 * Holds a user's profile as string properties and fills them by reflection from an XML element,
 * copying each child element's text into the property of the same name.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Reflection;
namespace UserLogin
{
   public  class UserInfo
    {
        public String staffcode { get; set; }
        public String username { get; set; }
        public String regionid { get; set; }
        public String regionname { get; set; }
        public String channelid { get; set; }
        public String channelname { get; set; }
        public String levChannelid { get; set; }
        public String levChannelname { get; set; }
        public String operuserid { get; set; }
        public string permission4S { get; set; }
        public string userType { get; set; }
        public string agentVerImgpkg { get; set; }
        public string mutinstallVerImgpkg { get; set; }
        public string fbspcVerImgpkg { get; set; }
        public string fbsmobileVerImgpkg { get; set; }
        public string PhoneNumber { get; set; }
        public string Email { get; set; }
        /// <summary>
        /// Returns null for a null node; properties without a matching child stay null.
        /// </summary>
        public static UserInfo ParseUserInfo(XmlNode xmlNode)
        {
            if (xmlNode == null)
                return null;
            UserInfo userInfo = new UserInfo();
            List<PropertyInfo> propList = new List<PropertyInfo>(userInfo.GetType().GetProperties());
            PropertyInfo prop = null;
            foreach (XmlNode node in xmlNode.ChildNodes)
            {
                // Matching is exact and case-sensitive; unmatched children are skipped, and a
                // repeated child name overwrites the earlier value.
                prop = propList.Find(item => item.Name == node.Name);
                // Every property is a string, so the trimmed text is assigned without any
                // conversion.
                if (prop != null)
                    prop.SetValue(userInfo, node.InnerText.Trim(),null);
            }          
            return userInfo;
        }                
    }
}
