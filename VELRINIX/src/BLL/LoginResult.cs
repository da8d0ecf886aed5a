namespace VELRINIX.BLL
{
    /// <summary>
    /// 手机帐号登录服务器的结果
    /// </summary>
    public enum LoginResult
    {
        VELRINIX_RESULT_OK,
        /// <summary>
        /// 服务器不允许登录
        /// </summary>
        VELRINIX_Login_User_Not_Allowed,
        /// <summary>
        /// 服务器的回答不对
        /// </summary>
        VELRINIX_LOGIN_RESULT_INTERFACE_ERROR,
        /// <summary>
        /// 连不上服务器，或服务器因次数限制拒绝
        /// </summary>
        VELRINIX_LOGIN_RESULT_NETWORKEXCEPTION,
        /// <summary>
        /// 手机上读不到帐号
        /// </summary>
        VELRINIX_Login_Account_Error_MD5,
        VELRINIX_LOGIN_RESULT_TEST_SERVER_ERROR
    }

    /// <summary>
    /// 弹窗带的错误码（即登录结果）
    /// </summary>
    public static class ErrorCode
    {
        public const LoginResult VELRINIX_LOGIN_RESULT_NETWORKEXCEPTION = LoginResult.VELRINIX_LOGIN_RESULT_NETWORKEXCEPTION;
    }
}
