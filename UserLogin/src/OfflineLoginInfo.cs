namespace UserLogin
{
    /// <summary>
    /// 离线登录记录，存于 UserLoginInfos.es；属性只用字符串，供 SerializeUtils 读写。
    /// UserLoginName 为进销存用户账号（公司账号），StaffLoginName 为员工账号，二者组成离线登录的键。
    /// </summary>
    public class OfflineLoginInfo
    {
        public string PassWord { get; set; }

        public string UserLoginName { get; set; }

        public string StaffLoginName { get; set; }

        public string OperUserId { get; set; }

        public string ChannelId { get; set; }

        public string RegionId { get; set; }

        public string StaffCode { get; set; }

        public string StaffId { get; set; }

        public OfflineLoginInfo()
        {
        }

        public OfflineLoginInfo(LoginInfo loginInfo, string password)
        {
            PassWord = password;
            if (loginInfo.UserInfo != null)
            {
                UserLoginName = loginInfo.UserInfo.username;
                OperUserId = loginInfo.UserInfo.operuserid;
                ChannelId = loginInfo.UserInfo.channelid;
                RegionId = loginInfo.UserInfo.regionid;
                StaffCode = loginInfo.UserInfo.staffcode;
            }
            if (loginInfo.StaffInfo != null)
            {
                StaffLoginName = loginInfo.StaffInfo.userName;
                StaffId = loginInfo.StaffInfo.staffId;
            }
        }
    }
}
