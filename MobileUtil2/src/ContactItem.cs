using System.Collections.Generic;

namespace MobileUtil2
{
    /// <summary>
    /// 手机通讯录中的一个联系人：姓名各部分、单位、职务、备注，以及电话号码和邮箱
    /// </summary>
    public class ContactItem
    {
        public ContactItem()
        {
            PhoneItems = new List<string>();
            EmailItems = new List<string>();
        }

        public string DisplayName { get; set; }

        public string GivenName { get; set; }

        public string MiddleName { get; set; }

        public string FamilyName { get; set; }

        public string Nickname { get; set; }

        /// <summary>
        /// 单位
        /// </summary>
        public string Enterprise { get; set; }

        /// <summary>
        /// 职务
        /// </summary>
        public string Title { get; set; }

        public string Note { get; set; }

        /// <summary>
        /// 电话号码
        /// </summary>
        public List<string> PhoneItems { get; set; }

        /// <summary>
        /// 邮箱
        /// </summary>
        public List<string> EmailItems { get; set; }
    }
}
