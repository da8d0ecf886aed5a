/*
 * Builds URLs for the client from the configuration returned by LoginWebAPI.GetLoginConfigInfo.
 * Every builder calls it first, so the first call in a process can block on reading the cache or
 * downloading. Most builders join UrlContext with an entry from ApiMap or UrlMap and with format
 * strings from LookupStrings. A missing map entry contributes an empty string. When no
 * configuration loads, ForceupUpgradeURL returns an empty string and the other builders return
 * null. GetUrlForWeb never reads the configuration.
 */
using StringResources;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace WebAPI
{
    /// <summary>
    /// 通讯对象根类
    /// </summary>
    public static class WebServiceConfig
    {
        /// <summary>
        /// Set when the class is first used. Unlike the other URLs, it does not depend on the
        /// downloaded configuration.
        /// </summary>
        private static string _UrlForWeb = LookupStrings.hJk8i804R(1008);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetUrlForWeb()
        {
            return _UrlForWeb;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetSelectSolutionUrl(string clientType)
        {
            string url = string.Empty;
            LoginConfigInfo loginConfigInfo = LoginWebAPI.GetLoginConfigInfo();
            if (loginConfigInfo != null)
            {
                // Example: UrlContext "ctx" and clientType "pc" give "ctx", then the looked-up
                // string, then "pc".
                url = loginConfigInfo.UrlContext + LookupStrings.hJk8i804R(426) + clientType;
            }
            else
            {
                url = null;
            }
            return url;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetXfolderUrlContext()
        {
            LoginConfigInfo loginConfigInfo = LoginWebAPI.GetLoginConfigInfo();
            if (loginConfigInfo != null)
            {
                return loginConfigInfo.XfolderUrlContext;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 获取登录URL
        /// </summary>
        /// <param name="account">帐号</param>
        /// <param name="password">明文密码</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string MakeLoginURL(string companyAccount, string account, string password, string clientType, string version)
        {
            string loginUrl = null;

            LoginConfigInfo loginConfigInfo = LoginWebAPI.GetLoginConfigInfo();
            if (loginConfigInfo != null)
            {
                string loginApilUrl = string.Empty;

                Dictionary<string, string> apiMap = loginConfigInfo.ApiMap;
                // A missing login entry is not an error: loginApilUrl stays empty and the URL is
                // built around UrlContext alone.
                if (apiMap.ContainsKey(LookupStrings.hJk8i804R(488)))
                {
                    loginApilUrl = apiMap[LookupStrings.hJk8i804R(502)];
                }

                // MakeAapaUrl reads the same stored configuration again, and that configuration
                // was non-null at the check above, so it returns a string here.
                loginUrl = MakeAapaUrl(loginApilUrl, clientType, version);
                // A null or empty companyAccount selects the format that takes only account and
                // password. Otherwise the format also carries companyAccount. The password is
                // inserted exactly as passed; this method does no escaping.
                if (string.IsNullOrEmpty(companyAccount))
                {
                    loginUrl += string.Format(LookupStrings.hJk8i804R(516), account, password);
                }
                else
                {
                    loginUrl += string.Format(LookupStrings.hJk8i804R(574), companyAccount, account, password);
                }
            }

            return loginUrl;
        }

        #region //新页面的时候需要
        /// <summary>
        /// 获取登出URL
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string MakeLogoutURL()
        {
            string logoutUrl = null;

            LoginConfigInfo loginConfigInfo = LoginWebAPI.GetLoginConfigInfo();
            if (loginConfigInfo != null)
            {
                string urlContext = loginConfigInfo.UrlContext;
                string loginoutApiUrl = string.Empty;

                Dictionary<string, string> apiMap = loginConfigInfo.ApiMap;
                if (apiMap.ContainsKey(LookupStrings.hJk8i804R(690)))
                {
                    loginoutApiUrl = apiMap[LookupStrings.hJk8i804R(706)];
                }

                // Example: UrlContext "ctx" and a logout entry "/out" give "ctx/out". With no
                // entry the result is just "ctx".
                logoutUrl = urlContext + loginoutApiUrl;
            }

            return logoutUrl;
        }
        /// <summary>
        /// 获取可用应用URL
        /// </summary>
        /// <param name="modelId">系统模式：1(标准版8.7版4.0)；2(标准版8.7版5.0)；3(专业版8.6v1.0)；4(精简版8.3)</param>
        /// <param name="userId">账套用户ID</param>
        /// <param name="appIds">3:供应链单据 5：...</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string MakeAppListURL(string modelId, string userId, string appIds, string clientType, string version)
        {
            string appListUrl = null;

            LoginConfigInfo loginConfigInfo = LoginWebAPI.GetLoginConfigInfo();
            if (loginConfigInfo != null)
            {
                string loginoutApiUrl = string.Empty;

                Dictionary<string, string> apiMap = loginConfigInfo.ApiMap;
                if (apiMap.ContainsKey(LookupStrings.hJk8i804R(722)))
                {
                    loginoutApiUrl = apiMap[LookupStrings.hJk8i804R(758)];
                }
                appListUrl = MakeAapaUrl(loginoutApiUrl, clientType, version);
                // The format receives modelId, appIds and userId in that order, which is not the
                // parameter order.
                appListUrl += string.Format(LookupStrings.hJk8i804R(794), modelId, appIds, userId);
            }
            return appListUrl;
        }
        #endregion

        /// <summary>
        /// 获取通讯URL
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string MakeWebServiceUrl()
        {
            LoginConfigInfo loginConfigInfo = LoginWebAPI.GetLoginConfigInfo();
            if (loginConfigInfo != null)
            {
                // This can be an empty string when the XML had no client section, and callers see
                // that as different from null.
                return loginConfigInfo.WebServiceUrl;
            }
            else
            {
                return null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string MakeAapaUrl(string loginApiUrl, string clientType, string version)
        {
            LoginConfigInfo loginConfigInfo = LoginWebAPI.GetLoginConfigInfo();
            if (loginConfigInfo == null)
            {
                return null;
            }
            string urlContext = loginConfigInfo.UrlContext;
            // The format string receives UrlContext, the API path, clientType and version as
            // arguments 0 to 3.
            string apiUrl = string.Format(LookupStrings.hJk8i804R(878), urlContext, loginApiUrl, clientType, version);
            return apiUrl;
        }

        /// <summary>
        /// 获取强制升级URL
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ForceupUpgradeURL()
        {
            // Starting from an empty string means this method returns "" rather than null when
            // there is no configuration.
            string url = string.Empty;
            LoginConfigInfo loginConfigInfo = LoginWebAPI.GetLoginConfigInfo();
            if (loginConfigInfo != null)
            {
                string urlContext = loginConfigInfo.UrlContext;
                string forceUpgradeUrl = string.Empty;

                Dictionary<string, string> urlMap = loginConfigInfo.UrlMap;
                if (urlMap.ContainsKey(LookupStrings.hJk8i804R(960)))
                {
                    forceUpgradeUrl = urlMap[LookupStrings.hJk8i804R(984)];
                }

                // Example: UrlContext "ctx" plus an upgrade entry "/up" gives "ctx/up". With no
                // entry the result is just "ctx".
                url = urlContext + forceUpgradeUrl;
            }

            return url;
        }
    }
}
