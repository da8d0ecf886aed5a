namespace MobileUtil2
{
    /// <summary>
    /// 手机帐号登录服务器失败时，服务器给出的限制原因（见 VelrinixMobileInfo.newLogin）
    /// </summary>
    public enum NewLoginFault
    {
        /// <summary>
        /// 没有限制
        /// </summary>
        None,
        /// <summary>
        /// 帐号可能已被锁定
        /// </summary>
        Maybe_it_has_been_locked,
        /// <summary>
        /// 这台手机10天内登录次数过多
        /// </summary>
        UserPhone_noMoreThan10Days,
        /// <summary>
        /// 这台手机登录用过的IP个数过多（100个）
        /// </summary>
        InfoPhone_noMoreThan100Times,
        /// <summary>
        /// 这个用户5天内已登录过5台手机
        /// </summary>
        UserDevice_noMoreThan5Days
    }
}
