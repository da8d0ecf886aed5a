/*
 * Immutable holder for one user's identity values, plus a helper that builds a combined key from a
 * user id and a staff id.
 */
namespace AssistantDataProvider
{
    public class LocalUserInfo
    {
        public LocalUserInfo(string userId, string staffId, string userName, string staffName, string userType)
        {
            this.userId = userId;
            this.staffId = staffId;
            this.userName = userName;
            this.staffName = staffName;
            this.userType = userType;
        }

        private string userId;
        private string staffId;
        private string userName;
        private string staffName;
        private string userType;

        public string UserId { get { return userId; } }
        public string StaffId { get { return staffId; } }

        public string UserName { get { return userName; } }

        public string StaffName { get { return staffName; } }
        public string UserType { get { return userType; } }

        /// <summary>
        /// Joins the two ids with an underscore: genKey("u1", "s7") gives "u1_s7". string.Format
        /// renders a null argument as empty, so genKey(null, "s7") gives "_s7".
        /// </summary>
        public static string genKey(string userId, string staffId)
        {
            return string.Format("{0}_{1}", userId, staffId);
        }
    }
}
