/*
 * Keeps a single process-wide login state: one LoginManager instance holds the current LoginInfo,
 * which every login path replaces or edits. Online login, staff-token login and logout send
 * requests through the BeginHttpGetHandler delegate, which must be assigned first, and report back
 * through EndLogin or EndLogout callbacks. Offline login runs on the thread pool through
 * OfflineLoginUtils instead. A successful online login parses the XML reply into a new LoginInfo
 * and saves an offline record through that same helper. SetLoginInfo fills user and staff details
 * from JSON mapped onto the nested ResultBean classes, and the Extend and Clear methods edit parts
 * of the shared object in place.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using log4net;

using Tools;

using Logger;
using System.Threading;
using WebAPI;
using System.Web;
using Newtonsoft.Json;
using EnciphermentUtils;


namespace UserLogin
{
    /// <summary>
    /// A singleton whose callbacks all write to or read from the same m_loginInfo, so when calls
    /// overlap, the last result to arrive is the one kept.
    /// </summary>
    public class LoginManager
    {
        /// <summary>
        /// Starts as an empty LoginInfo, so GetLoginInfo returns an object before any login.
        /// ParseLoginResult, BeginLoginOffline and BeginStaffLogin replace this object, while
        /// SetLoginInfo and the ExtendInfo methods change it in place.
        /// </summary>
        private LoginInfo m_loginInfo = new LoginInfo();
        private static LoginManager _instance = null;
        /// <summary>
        /// The GET used by every network call here takes a URL and a callback of (error, body),
        /// where a null error means the body holds the reply. It stays null until assigned, so
        /// calling a network Begin method before that throws NullReferenceException at the call.
        /// </summary>
        private Tools.BeginHttpGetHandler m_BeginHttpGetHandler = null;
        public Tools.BeginHttpGetHandler BeginHttpGetHandler
        {
            get
            {
                return m_BeginHttpGetHandler;
            }
            set
            {
                this.m_BeginHttpGetHandler = value;
            }
        }

        /// <summary>
        /// Creates the instance on the first call and returns the same object afterwards; the
        /// private constructor leaves this as the only way to get one.
        /// </summary>
        public static LoginManager GetInstance()
        {
            if (LoginManager._instance == null)
            {
                LoginManager._instance = new LoginManager();
            }
            return LoginManager._instance;
        }

        private LoginManager() { }

        /// <summary>
        /// Failures pass an error, either a message string or the handler's error object, with a
        /// null LoginInfo. Successes pass a null error and the current m_loginInfo.
        /// </summary>
        public delegate void EndLogin(object error, LoginInfo loginInfo);

        /// <summary>
        /// 员工登录接口
        /// </summary>
        /// <param name="account"></param>
        /// <param name="endLogin"></param>
        public void BeginLogin(string companyAccount, string account, string password, string clientType, string version, EndLogin endLogin)
        {
            string url = string.Empty;
            // The account names are URL-encoded here, and the password is encoded inline, so the
            // raw password is still available for the offline record below.
            companyAccount = HttpUtility.UrlEncode(companyAccount);
            account = HttpUtility.UrlEncode(account);
            url = WebServiceConfig.MakeLoginURL(companyAccount, account, HttpUtility.UrlEncode(password),  clientType,  version);
            m_BeginHttpGetHandler(url,(error,xml)=> {
                if (error == null)
                {
                    try {
                        // ParseLoginResult replaces m_loginInfo only when the reply holds an
                        // /Env/Content node. Otherwise the previous m_loginInfo stays, and the
                        // reply is reported as empty.
                        LoginInfo previousLoginInfo = m_loginInfo;
                        // A whitespace-only reply trims to "" and makes LoadXml throw
                        // XmlException, which gives the format-error message. A null reply fails
                        // at o.Length and ends in the general catch.
                        ParseLoginResult(xml);
                        if (m_loginInfo != null && !ReferenceEquals(m_loginInfo, previousLoginInfo))
                        {
                            if (m_loginInfo.IsLoginSuccess)
                            {
                                // Receives the unencoded password, the same form BeginLoginOffline
                                // passes to OfflineLoginUtils.OfflineLogin.
                                OfflineLoginInfo offlineLoginInfo = new OfflineLoginInfo(m_loginInfo, password);
                                OfflineLoginUtils.saveUserLoginInfo(offlineLoginInfo);
                                endLogin(null, m_loginInfo);
                            }
                            else
                            {
                                // The failure text is the reply's Message node, taken as InnerXml.
                                endLogin(m_loginInfo.Message, null);
                            }
                        }
                        else
                        {
                            endLogin("Result is empty", null);
                        }
                    }
                    catch(XmlException ex)
                    {
                        Logger.Logger.GetLogger(this).Error("Server result 解析错误", ex);
                        endLogin("服务器返回数据格式错误。", null);
                    }
                    catch(Exception ex)
                    {
                        Logger.Logger.GetLogger(this).Error("登录结果处理发生未知错误", ex);
                        endLogin("未知错误。", null);
                    }
                    
                }
                else
                {
                    // Transport errors from the handler go to the caller unchanged.
                    endLogin(error, null);
                }
            });
        }


        /// <summary>
        /// 员工登录离线登录
        /// </summary>
        /// <param name="companyAccount"></param>
        /// <param name="account"></param>
        /// <param name="password"></param>
        /// <param name="clientType"></param>
        /// <param name="version"></param>
        /// <param name="endLogin"></param>
        public void BeginLoginOffline(string companyAccount, string account, string password, string clientType, string version, EndLogin endLogin)
        {
            // The work runs on a thread-pool thread, so this method returns at once and endLogin
            // is called off the caller's thread.
            ThreadPool.QueueUserWorkItem(delegate(object param0)
            {
                object error;
                // The arguments go in as (companyAccount, clientType, password, account, version),
                // an order unlike this method's own parameters, so keep it when editing.
                OfflineLoginInfo offlineLoginInfo = OfflineLoginUtils.OfflineLogin(companyAccount, clientType, password, account, version, out error);
                if (error == null)
                {
                    // The shared LoginInfo is replaced only on success; on error the previous
                    // state is kept.
                    m_loginInfo = new LoginInfo(offlineLoginInfo);
                    endLogin(null, m_loginInfo);
                }
                else
                {
                    endLogin(error, null);
                }
            });
        }

        /// <summary>
        /// 员工账号 token 地址（设置 StaffTokenUrl）
        /// </summary>
        public static string StaffTokenUrl = System.Configuration.ConfigurationManager.AppSettings["StaffTokenUrl"] ?? "https://crm.example/token";

        /// <summary>
        /// 开发环境的员工账号 token 地址（设置 DevStaffTokenUrl）
        /// </summary>
        public static string DevStaffTokenUrl = System.Configuration.ConfigurationManager.AppSettings["DevStaffTokenUrl"] ?? "https://dev-crm.example/token";

        /// <summary>
        /// 员工账号登录接口
        /// </summary>
        /// <param name="account"></param>
        /// <param name="endLogin"></param>
        public void BeginStaffLogin(string account, EndLogin endLogin, bool isDev = false)
        {
            string url = null;
            if (!isDev)
            {
                // The query is appended after a literal '?'. The account goes through
                // UrlPathEncode rather than BeginLogin's UrlEncode, so for example "a b" becomes
                // "a%20b".
                url = StaffTokenUrl + "?account=" + HttpUtility.UrlPathEncode(account) + "&product=cp";
            }
            else
            {
                url = DevStaffTokenUrl + "?account=" + HttpUtility.UrlPathEncode(account) + "&product=cp";
            }
            m_BeginHttpGetHandler(url, (Httperror, HttpGetResult) => 
            {
                if (Httperror == null)
                {
                    try
                    {
                        // The body must be a flat JSON object whose values convert to strings. A
                        // nested object value throws and falls to the catch, and a JSON null body
                        // yields a null map and the else branch.
                        Dictionary<string, string> resultMap = JsonConvert.DeserializeObject<Dictionary<string, string>>(HttpGetResult);
                        if (resultMap!=null&& resultMap.ContainsKey("code"))
                        {
                            string result = resultMap["code"];
                            // Only the code "1" counts as success, as in {"code":"1"}. Any other
                            // code, such as "0", is reported along with the optional message.
                            if(result == "1")
                            {
                                // Built with fixed constructor arguments. The staff credential
                                // travels in ExtendInfo as a marker flag, the account, and the
                                // whole raw response body under SecureToken.
                                m_loginInfo = new LoginInfo(null, null, "-111", null);
                                m_loginInfo.ExtendInfo["PhoneSecureLoginToken"] = "true";
                                m_loginInfo.ExtendInfo["SecureAccout"] = account;
                                m_loginInfo.ExtendInfo["SecureToken"] = HttpGetResult;
                                endLogin(null, m_loginInfo);
                            }else
                            {
                                // TryGetValue leaves message null when the key is absent, and
                                // concatenation renders null as empty, so code "0" without a
                                // message ends the text in "0,".
                                resultMap.TryGetValue("message",out string message);
                                endLogin("请求获取账号token失败："+result+","+message, null);
                            }
                        }
                        else
                        {
                            // The full response body is logged so that unexpected formats can be
                            // inspected.
                            Logger.Logger.GetLogger(this).Error("获取账号token失败，返回数据异常,"+ HttpGetResult);
                            endLogin("获取账号token失败，返回数据异常", null);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Logger.GetLogger(this).Error("获取账号token失败，返回数据异常," + HttpGetResult, ex);
                        endLogin("未知错误。", null);
                    }
                }
                else
                {
                    endLogin("请求获取账号token 失败，请联系管理员解决。" + Httperror.ToString(), null);
                }
            });

        }


        public delegate void EndLogout(object error);

        /// <summary>
        /// Only the error is forwarded; the reply body is ignored and m_loginInfo is left as it
        /// was.
        /// </summary>
        public void BeginLogout(EndLogout endLogin)
        {
            string url = WebServiceConfig.MakeLogoutURL();
            m_BeginHttpGetHandler(url, (error, xml) => { endLogin(error); });
        }
        /// <summary>
        /// 获取登录信息
        /// LoginInfo.UserInfo 进销存用户信息
        /// LoginInfo.StaffInfo 员工信息，目前是CpStaff表里面的数据
        /// 
        /// </summary>
        /// <returns></returns>
        public LoginInfo GetLoginInfo()
        {
            return m_loginInfo;
        }

        /// <summary>
        /// Adds or overwrites each given key and keeps keys that are not in the argument. For
        /// example, {a:1,b:2} merged with {b:3} gives {a:1,b:3}. Does nothing when either the
        /// argument or m_loginInfo is null.
        /// </summary>
        public void MergeExtendInfo(Dictionary<string, string> extendInfo)
        {
            if (m_loginInfo != null && extendInfo != null)
            {
                foreach (string key in extendInfo.Keys)
                {
                    m_loginInfo.ExtendInfo[key] = extendInfo[key];
                }
            }
        }

        /// <summary>
        /// Reads only the first /Env/Content node; later Content nodes and child names it does not
        /// recognise are ignored. An empty string returns with no change, and exceptions from
        /// LoadXml reach the caller.
        /// </summary>
        private void ParseLoginResult(string o)
        {
            if (o.Length == 0)
            {
                return;
            }
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(o.Trim());
            XmlNodeList xmlNodeList = xmlDocument.SelectNodes("/Env/Content");
            if (xmlNodeList != null && xmlNodeList.Count > 0)
            {
                // This is a new object, so ExtendInfo entries added to the previous one are not
                // carried over.
                m_loginInfo = new LoginInfo();
                XmlNodeList childNodes = xmlNodeList[0].ChildNodes;
                foreach (XmlNode item in childNodes)
                {
                    if (item.Name == "IsLoginSuccess")
                    {
                        bool IsLoginSuccess = false;
                        // TryParse accepts only true or false, in any case and with surrounding
                        // whitespace; other text such as "1" leaves the flag false.
                        bool.TryParse(item.InnerXml, out IsLoginSuccess);
                        m_loginInfo.IsLoginSuccess = IsLoginSuccess;
                    }
                    else if (item.Name == "Message")
                    {
                        // InnerXml keeps markup, so escaped text such as &amp; stays escaped in
                        // the message.
                        m_loginInfo.Message = item.InnerXml;
                    }
                    else if (item.Name == "Data")
                    {
                        // Each known Data child goes to its own parser; if a name repeats, its
                        // last occurrence wins.
                        XmlNodeList childNodes2 = item.ChildNodes;
                        foreach (XmlNode item2 in childNodes2)
                        {
                            if (item2.Name == "UserInfo")
                            {
                                m_loginInfo.UserInfo = UserInfo.ParseUserInfo(item2);
                            }
                            else if (item2.Name == "ExpandInfo")
                            {
                                m_loginInfo.ExpandInfo = ExpandInfo.ParseExpandInfo(item2);
                            }
                            else if (item2.Name == "StaffInfo")
                            {
                                m_loginInfo.StaffInfo = StaffInfo.ParseStaffInfo(item2);
                            }
                            else if (item2.Name == "StaffGroup")
                            {
                                m_loginInfo.StaffGroup = StaffGroup.ParseStaffGroup(item2);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the whole map: it clears first even when extendInfo is null, so passing null
        /// empties the map. MergeExtendInfo, by contrast, keeps existing keys.
        /// </summary>
        public void AddExtendInfo(Dictionary<string, string> extendInfo)
        {
            if (m_loginInfo != null)
            {
                m_loginInfo.ExtendInfo.Clear();
                if (extendInfo != null)
                {
                    foreach (KeyValuePair<string, string> item in extendInfo)
                    {
                        m_loginInfo.ExtendInfo.Add(item.Key, item.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true for a null or empty string, after clearing, and when a payload with
        /// userInfo was applied. Returns false, after clearing, when userInfo is missing or parsing
        /// throws.
        /// </summary>
        public bool SetLoginInfo(string userInfoJson)
        {
            if (string.IsNullOrEmpty(userInfoJson))
            {
                ClearLoginInfoWithoutExtendInfo();
                return true;
            }
            bool result = false;
            try
            {
                ResultBean responseRestBean = JsonConvert.DeserializeObject<ResultBean>(userInfoJson);
                if (responseRestBean != null && responseRestBean.userInfo != null)
                {
                    // Fresh objects are made even when user or cpStaff is absent, and their fields
                    // then stay at their defaults. StaffGroup and ExpandInfo are not touched on
                    // this path and keep their earlier values.
                    m_loginInfo.UserInfo = new UserInfo();
                    m_loginInfo.StaffInfo = new StaffInfo();
                    ResultBean.UserInfo.User userVo = responseRestBean.userInfo.user;
                    if (userVo != null)
                    {
                        m_loginInfo.UserInfo.channelid = userVo.channelId;
                        m_loginInfo.UserInfo.levChannelid = userVo.levChannelId;
                        m_loginInfo.UserInfo.operuserid = userVo.fOperUserId;
                        m_loginInfo.UserInfo.PhoneNumber = userVo.mobile;
                        m_loginInfo.UserInfo.Email = userVo.email;
                        m_loginInfo.UserInfo.permission4S = userVo.permission4S;
                        m_loginInfo.UserInfo.regionid = userVo.regionId;
                        m_loginInfo.UserInfo.staffcode = userVo.staffCode;
                        m_loginInfo.UserInfo.username = userVo.userName;
                        m_loginInfo.UserInfo.userType = userVo.userType;
                        if (userVo.channel != null)
                        {
                            // Only channelName is taken from the nested channel object.
                            m_loginInfo.UserInfo.channelname = userVo.channel.channelName;
                        }
                    }
                    ResultBean.UserInfo.CpStaff staffVo = responseRestBean.userInfo.cpStaff;
                    if (staffVo != null)
                    {
                        m_loginInfo.StaffInfo.staffId = staffVo.id;
                        m_loginInfo.StaffInfo.staffName = staffVo.staffName;
                        m_loginInfo.StaffInfo.userName = staffVo.userName;
                    }
                    result = true;
                }
                else
                {
                    ClearLoginInfoWithoutExtendInfo();
                    Logger.Logger.GetLogger(this).Info("receive userInfo json is empty");
                }
            }
            catch (Exception ex)
            {
                ClearLoginInfoWithoutExtendInfo();
                Logger.Logger.GetLogger(this).Error("Pharse userInfo json is error.", ex);
            }
            return result;
        }

        /// <summary>
        /// 清除 LoginInfo 的StaffInfo 、StaffGroup 、UserInfo字段，保留ExtendInfo
        /// </summary>
        public void ClearLoginInfoWithoutExtendInfo()
        {
            if (m_loginInfo != null)
            {
                m_loginInfo.UserInfo = null;
                m_loginInfo.StaffInfo = null;
                m_loginInfo.StaffGroup = null;
                m_loginInfo.ExpandInfo = null;
            }
        }

        /// <summary>
        /// Empties ExtendInfo but keeps the user, staff and group data, the reverse of
        /// ClearLoginInfoWithoutExtendInfo.
        /// </summary>
        public void ClearExtendInfo()
        {
            if (m_loginInfo != null)
            {
                m_loginInfo.ExtendInfo.Clear();
            }
        }

        /// <summary>
        /// The shape used by SetLoginInfo for Newtonsoft deserialization. Public fields are matched
        /// to JSON property names, and properties absent from the JSON leave their fields null.
        /// </summary>
        public class ResultBean
        {
            public UserInfo userInfo;
            /// <summary>
            /// Inside ResultBean this name means the nested class, not the UserInfo type that
            /// SetLoginInfo fills, which is why code outside refers to it as ResultBean.UserInfo.
            /// </summary>
            public class UserInfo
            {
                public User user;
                public ExUserInfo exUserInfo;
                public CpStaff cpStaff;
                public class User
                {
                    public string fOperUserId;
                    /** 用户姓名 **/
                    public string userName;
                    /** 员工编码 **/
                    public string staffCode;
                    /** 地区编码 **/
                    public string regionId;
                    /** 渠道编码 **/
                    public string channelId;
                    /** 上级渠道编码 **/
                    public string levChannelId;
                    /** 联系电话 **/
                    public string mobile;
                    /** 用户邮箱 **/
                    public string email;
                    /** 用户状态 **/
                    public string state;
                    /** 状态生效时间 **/
                    public string stateDate;
                    /** 建立时间 **/
                    public string createDate;
                    /** 备注 **/
                    public string remark;
                    /** 用户类型 **/
                    public string userType;
                    /** 4S总部权限 1 **/
                    public string permission4S;
                    /**地区编码名称 **/
                    public string region;
                    /**渠道归属 **/
                    public string channelConversion;
                    /**渠道权限分配模式-单一模式 1-高级模式 2 **/
                    public string shareMode;
                    public channelInfo channel;
                    /**根据系统参数获取震荡器的秘钥 **/
                    public string show;
                    public class channelInfo
                    {
                        public string channelId;
                        /** 渠道名称 **/
                        public String channelName;
                        /** 上级渠道编码 **/
                        public String pchannelId;
                        /** 渠道树形路径编码 **/
                        public String treePath;
                        /** 渠道树形路径编码返回 **/
                        public String treePathOld;
                        /** 渠道状态 **/
                        public string state;
                        /** 描述 **/
                        public String description;
                        /** 显示序号 **/
                        public string cindex;
                        /**是否单点登录 0-单点登录 1-允许多台登陆 **/
                        public string isSingleLogin;
                        /**渠道计算方式：销售数量AccNum,销售金额SaleMoney **/
                        public string channelRewardMod;
                        /**渠道代理计算方式：销售数量AccNum,销售金额SaleMoney **/
                        public string channelAgentRewardMod;
                        /**判断是否叶子节点，根据该标识菜单图标显示和收缩图标**/
                        public string leaf;
                    }
                }
                public class ExUserInfo
                {
                    /**外部系统操作人员内码**/
                    public string operUserId;
                    /**操作人员类型 -认证工作人员**/
                    public string idenType;
                    /**是否有效 1 无效**/
                    public string state;
                    /**认证人姓名**/
                    public string auUserName;
                    /**是否认证 0 未认证**/
                    public string auState;
                    /**渠道类型**/
                    public string ChannelConversion;
                }
                /// <summary>
                /// SetLoginInfo copies id, staffName and userName from here into StaffInfo.
                /// </summary>
                public class CpStaff
                {
                    public string id;
                    public string cpUserId;
                    public string userName;
                    public string password;
                    public string remark;
                    public string state;
                    public string staffName;
                    public string groupCode;
                    public string createTime;
                    public string groupAdmin;
                    public string limit;
                    public string isOnline;
                }

            }
        }
    }
}
