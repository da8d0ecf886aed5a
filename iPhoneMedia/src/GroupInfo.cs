/*
 * Plain data holder for a group: an id, a name, a ChangeType value and a list of contact strings.
 */
namespace iPhoneMedia
{
    using System.Collections.Generic;

    public class GroupInfo
    {
        private ChangeType changeType;
        private List<string> contactList;
        private string groupId;
        private string groupName;

        public ChangeType ChangeType
        {
            get
            {
                return this.changeType;
            }
            set
            {
                this.changeType = value;
            }
        }

        /// <summary>
        /// Created lazily on the first get, so the getter never returns null; after null is
        /// assigned, the next get creates a fresh empty list.
        /// </summary>
        public List<string> ContactList
        {
            get
            {
                if (this.contactList == null)
                {
                    this.contactList = new List<string>();
                }
                return this.contactList;
            }
            set
            {
                this.contactList = value;
            }
        }

        public string GroupId
        {
            get
            {
                return this.groupId;
            }
            set
            {
                this.groupId = value;
            }
        }

        public string GroupName
        {
            get
            {
                return this.groupName;
            }
            set
            {
                this.groupName = value;
            }
        }
    }
}
