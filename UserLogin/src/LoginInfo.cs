using System.Collections.Generic;

namespace UserLogin
{
    /// <summary>
    /// 登录信息：登录结果、进销存用户、员工、员工组和扩展信息
    /// </summary>
    public class LoginInfo
    {
        public bool IsLoginSuccess { get; set; }

        public string Message { get; set; }

        public UserInfo UserInfo { get; set; }

        public ExpandInfo ExpandInfo { get; set; }

        public StaffInfo StaffInfo { get; set; }

        public StaffGroup StaffGroup { get; set; }

        /// <summary>
        /// 扩展信息，不为 null
        /// </summary>
        public Dictionary<string, string> ExtendInfo { get; private set; }

        public LoginInfo()
        {
            ExtendInfo = new Dictionary<string, string>();
        }

        public LoginInfo(UserInfo userInfo, StaffInfo staffInfo, string message, Dictionary<string, string> extendInfo)
        {
            UserInfo = userInfo;
            StaffInfo = staffInfo;
            Message = message;
            ExtendInfo = extendInfo ?? new Dictionary<string, string>();
        }

        /// <summary>
        /// 由离线缓存的登录记录还原登录信息
        /// </summary>
        public LoginInfo(OfflineLoginInfo offlineLoginInfo) : this()
        {
            IsLoginSuccess = true;
            UserInfo = new UserInfo();
            UserInfo.username = offlineLoginInfo.UserLoginName;
            UserInfo.operuserid = offlineLoginInfo.OperUserId;
            UserInfo.channelid = offlineLoginInfo.ChannelId;
            UserInfo.regionid = offlineLoginInfo.RegionId;
            UserInfo.staffcode = offlineLoginInfo.StaffCode;
            StaffInfo = new StaffInfo();
            StaffInfo.userName = offlineLoginInfo.StaffLoginName;
            StaffInfo.staffId = offlineLoginInfo.StaffId;
        }
    }
}
