/*
 * Relays data requests from a hosted web page and hands each result back as a JavaScript argument
 * string. AjaxAgentCall needs a GET delegate registered with SetWebkitHttpGetMsg. It appends the
 * JSON parameters to the URL, and doHttpRequest then picks an XML parser by URL substring. With a
 * parser, the request goes through the registered delegate, and the XML reply is deserialized with
 * XmlSerializer and re-serialized as JSON. Otherwise an asynchronous HttpWebRequest GET runs with
 * optional headers and a timeout. Both paths end in one closure that escapes the body and calls
 * the caller's callback, and all callers share the singleton's one delegate field.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.IO;
using System.Net;
using Microsoft.Win32;
using System.Runtime.Remoting;
using System.Management;
using System.Runtime.ExceptionServices;

using TaskManagerUtils;
using Logger;
using WebDataType;
using ClientUtils;

using System.Xml.Serialization;

using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

//利用hybird技术综合webkitbrowser和http请求
//1，原来webkitbrowser执行js方法HttpAjaxAgent.AjaxAgentCall，然后再触发参数中的callbackfunction  --- web使用
namespace ClientUtils
{
    /// <summary>
    /// Relays web page data requests. Known data URLs go through the browser callback and their XML
    /// is converted to JSON; all other URLs are fetched with a plain HTTP GET.
    /// </summary>
    public sealed class HttpAjaxAgent
    {
        /// <summary>
        /// Guards the lazy creation in GetInstance, so concurrent first calls still produce only
        /// one instance.
        /// </summary>
        private static object sInstanceLock = new object();
        private static HttpAjaxAgent sInstance;
        /// <summary>
        /// The registered function must perform the GET for the given URL and later call the
        /// EndHttpGetMsg it receives; a non-null error marks a failed transport.
        /// </summary>
        public delegate void BeginHttpGetMsg(string url, EndHttpGetMsg info);
        public delegate void EndHttpGetMsg(object error, string httpResult);

        /// <summary>
        /// Null until SetWebkitHttpGetMsg runs. It is shared by every caller of the singleton, so a
        /// later Set replaces the delegate for all following requests.
        /// </summary>
        private BeginHttpGetMsg mBeginHttpGetMsg=null;
        private HttpAjaxAgent()
        {

        }

        public static HttpAjaxAgent GetInstance()
        {
            // The lock is taken on every call, not only the first, so each call pays for it even
            // after the instance exists.
            lock (sInstanceLock)
            {
                if (sInstance == null)
                {
                    sInstance = new HttpAjaxAgent();
                }
                return sInstance;
            }
        }

        /// <summary>
        /// Receives the argument string built in doHttpRequest, not a script to run as-is.
        /// </summary>
        public delegate void AjaxAgentCallback(string js);

        /// <summary>
        /// 使用这个方法必须先调用SetWebkitHttpGetMsg设置BeginHttpGetMsg
        /// </summary>
        /// <param name="beginHttpGetMsg"></param>
        public void SetWebkitHttpGetMsg(BeginHttpGetMsg beginHttpGetMsg) {
            // No null check here; passing null makes every later AjaxAgentCall throw.
            this.mBeginHttpGetMsg = beginHttpGetMsg;
        }
        
        /// <summary>
        /// 该方法在真正的http请求中使用
        /// </summary>
        /// <param name="url">原始的url地址</param>
        /// <param name="paramsJsonString">参数json字符串</param>
        /// <param name="ajaxAgentCallback">回调函数</param>
        public void AjaxAgentCall(string url,string paramsJsonString,string headersJsonString,string strTimeout, AjaxAgentCallback ajaxAgentCallback) {
            // Throws if SetWebkitHttpGetMsg was never called, even for URLs that would use plain
            // HTTP.
            if (this.mBeginHttpGetMsg == null || ajaxAgentCallback == null) {
                throw new Exception("传入参数不正确或者是未初始化成员变量");
            }
            // Parameters are appended before dispatch, so the substring tests in doHttpRequest see
            // the full URL including its query. Bad parameter JSON throws out of AjaxAgentCall,
            // because no catch wraps this call.
            string newUrl = makeUrlWithParamsString(url, paramsJsonString);
            doHttpRequest(newUrl, headersJsonString, strTimeout, ajaxAgentCallback);
        }

        /// <summary>
        /// Parser selection decides the transport: a matching URL goes through the registered
        /// delegate, and anything else goes through HttpWebRequest.
        /// </summary>
        private void doHttpRequest(string url, string headersJsonString, string strTimeout,AjaxAgentCallback ajaxAgentCallback) {
            // Stays null when no substring matches, which selects the plain HTTP branch below.
            Xml2Json parser = null;
            // Checked by substring in this order; the first match picks the parser. A URL with no
            // match goes down the plain HTTP path.
            if (url.Contains("cxlm/login"))
            {
                // The Parse methods return specific types but convert to Xml2Json through
                // reference return-type covariance.
                parser = CxlmLoginInfo.Parse;
            }
            else if (url.Contains("cxlm/prodServ") ||
                url.Contains("cxlm/logout") ||
                url.Contains("customizeAppRp/save") ||
                url.Contains("customizeAppRp/delete")
                )
            {
                parser = ResultBean.Parse;
            }
            else if (url.Contains("/findSampMsg"))
            {
                // This parser returns the bare list, so the JSON sent back is an array rather than
                // an object.
                parser = SampMsgList.Parse;
            }
            else if (url.Contains("/getAppRp")) {
                parser = AppInstallVo.Parse;
            }

            // Escapes the body with JScript escape so it can sit inside the quoted argument string
            // handed to the callback, e.g. ('true','{status:200,responseText:...}').
            AjaxAgentCallResult ajaxAgentCallResult = (bool isSuccess,string status,string responseText)=>{
                // escape turns quotes and apostrophes into %XX sequences, so the body cannot close
                // the single-quoted argument early.
                responseText = Microsoft.JScript.GlobalObject.escape(responseText);
                // The status is not quoted, so a transport failure such as status "Timeout" yields
                // 'false','{status:Timeout,responseText:...}' with a bare word there.
                string responseStr = "'" + isSuccess.ToString().ToLower() + "','{status:" + status + ",responseText:" + responseText + "}'";
                ajaxAgentCallback(responseStr);
            };

            if (parser != null)
            {
                ajaxAgentCallUsingWebkitBrowser(url, parser, ajaxAgentCallResult);
            }
            else {
                Dictionary<string, string> headersDic = null;
                // The page may pass the literal text "undefined" for a missing header object, and
                // that text is treated like an empty value.
                if (!string.IsNullOrEmpty(headersJsonString) &&
                    !headersJsonString.Equals("undefined", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Json.NET throws if the text is not an object with string-convertible values,
                    // and that exception leaves AjaxAgentCall uncaught.
                    headersDic = JsonConvert.DeserializeObject <Dictionary<string, string>>(headersJsonString);
                }
                // If the timeout does not parse, TryParse sets it to 0. The HTTP path then raises
                // it to the 3-second minimum.
                int timeout = -1;
                // The value is in seconds. For example, "12" becomes 12000 ms later, and "-1" or
                // "1" is raised to 3 seconds.
                int.TryParse(strTimeout, out timeout);
                ajaxAgentCallUsingHttpRequest(url, headersDic, timeout, ajaxAgentCallResult);
            }

        }

        /// <summary>
        /// Null, empty, "null" or "undefined" leave the URL unchanged. Only the values are
        /// URL-encoded, not the keys. Parameters are added after "&amp;" if the URL already has a
        /// query, otherwise after "?".
        /// </summary>
        private string makeUrlWithParamsString(string url, string paramsJsonString)
        {
            string paramsString = string.Empty;
            if (string.IsNullOrEmpty(paramsJsonString) ||
                paramsJsonString.Equals("null", StringComparison.InvariantCultureIgnoreCase) ||
                paramsJsonString.Equals("undefined", StringComparison.InvariantCultureIgnoreCase)) {
                return url;
            }

            // Example: url "a/b?x=1" with {"q":"a b"} yields "a/b?x=1&q=a+b", because UrlEncode
            // writes a space as "+". An empty object "{}" leaves the URL unchanged.
            Dictionary<string, string> paramsDic = JsonConvert.DeserializeObject<Dictionary<string, string>>(paramsJsonString);
            foreach (KeyValuePair<string, string> item in paramsDic){
                if (!string.IsNullOrEmpty(paramsString)) {
                    paramsString += "&";
                }
                paramsString += item.Key + "=" + System.Web.HttpUtility.UrlEncode(item.Value);
            }

            if (!string.IsNullOrEmpty(paramsString)) {
                if (url.Contains("?"))
                {
                    url += "&";
                }
                else
                {
                    url += "?";
                }
                url += paramsString;
            }
            
            return url;
        }

        #region 有参数解析器的请求（web使用且是获取数据的）

        /// <summary>
        /// A parser returns the deserialized object and sets error to null. On failure it returns
        /// null and sets error to the exception.
        /// </summary>
        private delegate object Xml2Json(string responseText,out object error);
        /// <summary>
        /// statusCode is text so that it can hold either a number or a WebException status name.
        /// </summary>
        private delegate void AjaxAgentCallResult(bool isSuccess, string statusCode,string responseText);
        /// <summary>
        /// The result arrives whenever, and on whatever thread, the registered delegate chooses to
        /// call back.
        /// </summary>
        private void ajaxAgentCallUsingWebkitBrowser(string url, Xml2Json parser, AjaxAgentCallResult ajaxAgentCallResult) {
            // The callback reports 501 both for a transport error and for a parse failure. On a
            // transport error the raw response is passed through unchanged.
            this.mBeginHttpGetMsg(url, (object error, string res) =>
            {
                bool isSuccess = false;
                string code = "501";
                // Example: error null with XML that parses gives (true, "200", JSON); XML that
                // fails gives (false, "501", exception text).
                if (error == null)
                {
                    object jsonError = null;
                    object json = parser(res, out jsonError);
                    if (jsonError != null)
                    {
                        //解析失败了
                        isSuccess = false;
                        res = jsonError.ToString();
                        code = "501";
                    }
                    else
                    {
                        isSuccess = true;
                        code = "200";
                        // Fields the XML lacked stay null and are written as null in the JSON.
                        res = JsonConvert.SerializeObject(json);
                    }
                }
                else
                {
                    // Only this branch is logged; parse failures are reported to the caller but
                    // not logged.
                    Logger.Logger.GetLogger(this).Error("url: " + url + " error: " + error.ToString()+" res: "+res);
                }

                ajaxAgentCallResult(isSuccess, code, res);
            }
            );
        }

        #endregion


        #region 无参数解析器的请求（web使用且是op的）

        /// <summary>
        /// Errors are reported through ajaxAgentCallResult rather than thrown, both while building
        /// the request and while reading the response.
        /// </summary>
        private void ajaxAgentCallUsingHttpRequest(string url, Dictionary<string, string> headersDic, int timeout, AjaxAgentCallResult ajaxAgentCallResult) {
            HttpWebRequest request = null;

            try
            {
                // A malformed URL makes Create throw UriFormatException, which the outer catch
                // reports as code "500".
                request = System.Net.WebRequest.Create(url) as HttpWebRequest;
                request.Method = "GET";
                setHttpHeader(headersDic, request);
                //timeout
                request.Timeout = (timeout < 3 ? 3 : timeout) * 1000;
                // Limits each read or write on the response stream to 20 seconds, separately from
                // the overall timeout above.
                request.ReadWriteTimeout = 20000;
                // The callback runs on a thread-pool thread, so the result callback is not on the
                // UI thread.
                IAsyncResult result = request.BeginGetResponse((IAsyncResult ar) =>
                {



                    bool isSuccess = false;
                    string res = string.Empty;
                    string code = string.Empty;

                    try
                    {



                        // EndGetResponse throws a WebException for 4xx and 5xx replies, so those
                        // reach the catch block with status "ProtocolError", not code 400.
                        using (HttpWebResponse response = (HttpWebResponse)request.EndGetResponse(ar))
                        {
                            if (response.StatusCode == HttpStatusCode.OK)
                            {
                                using (StreamReader stream = new StreamReader(response.GetResponseStream()))
                                {
                                    // The whole body is read into memory before the callback runs.
                                    res = stream.ReadToEnd();
                                }
                                code = "200";
                                isSuccess = true;
                            }
                            else
                            {
                                // Any non-200 status that does not throw is reported as code 400
                                // with the status description.
                                code = "400";
                                isSuccess = false;
                                res = response.StatusDescription;
                            }
                        }//using

                    }
                    catch (Exception ex)
                    {
                        if (request != null)
                        {
                            // Setting request to null changes the captured variable shared with
                            // the enclosing method, not only this lambda's view of it.
                            request.Abort();
                            request = null;
                        }
                        res = ex.ToString();
                        isSuccess = false;
                        WebException web = ex as WebException;
                        // Codes from WebException are enum names such as "Timeout", not numbers.
                        // Any other exception gives "500".
                        code = web == null ? "500" : web.Status.ToString();
                        Logger.Logger.GetLogger(this).Error("url: " + url + " error: " + ex.Message + " status: " + code);
                    }

                    ajaxAgentCallResult(isSuccess, code, res);
                }, null);
                // HttpWebRequest.Timeout does not apply to BeginGetResponse, so this wait enforces
                // it. On expiry it aborts the request, EndGetResponse then throws, and the
                // callback reports status "RequestCanceled". The trailing true makes the wait fire
                // only once.
                ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, (object state, bool timedOut) =>
                {
                    HttpWebRequest pending = state as HttpWebRequest;
                    // timedOut is false when the response completed in time, and then nothing
                    // needs to be done.
                    if (timedOut && pending != null)
                    {
                        pending.Abort();
                    }
                }, request, request.Timeout, true);
            
            
            }catch(Exception ex){
                
                // Errors thrown while setting up the request, including bad header values, are
                // reported through the same callback instead of being thrown.
                if (request != null)
                {
                    request.Abort();
                    request = null;
                }
                // This branch mirrors the response-time catch, so setup failures produce the same
                // code format for the caller.
                WebException web = ex as WebException;
                string code = web == null ? "500" : web.Status.ToString();
                Logger.Logger.GetLogger(this).Error("url: " + url + " error: " + ex.Message + " status: " + code);
                ajaxAgentCallResult(false, code, ex.ToString());
            }
        }

        /// <summary>
        /// Keys are lower-cased and match the property names with no dashes, e.g. "contenttype".
        /// Unknown keys are ignored. Convert calls can throw on bad values.
        /// </summary>
        private static void setHttpHeader(Dictionary<string, string> headersDic, HttpWebRequest request)
        {
            if (headersDic != null)
            {
                foreach (KeyValuePair<string, string> item in headersDic) {
                    // Example: "UserAgent" becomes "useragent" and matches, while "User-Agent"
                    // becomes "user-agent" and is silently skipped.
                    string key = item.Key.ToLower(System.Globalization.CultureInfo.InvariantCulture);
                    string value = item.Value;
                    switch (key) {
                        case "accept":
                            request.Accept = value;
                            break;
                        case "connection":
                            request.Connection = value;
                            break;
                        case "contentlength":
                            request.ContentLength = Convert.ToInt64(value);
                            break;
                        case "contenttype":
                            request.ContentType = value;
                            break;
                        case "expect":
                            request.Expect = value;
                            break;
                        case "ifmodifiedsince":
                            // Convert.ToDateTime parses with the current culture, so the accepted
                            // date format depends on the machine settings.
                            request.IfModifiedSince = Convert.ToDateTime(value);
                            break;
                        case "keepalive":
                            // Only "true" or "false" in any casing is accepted here; other text
                            // throws FormatException.
                            request.KeepAlive = Convert.ToBoolean(value);
                            break;
                        case "referer":
                            request.Referer = value;
                            break;
                        case "transferencoding":
                            // Setting TransferEncoding on HttpWebRequest requires SendChunked to
                            // be true first, or it throws.
                            request.SendChunked = true;
                            request.TransferEncoding = value;
                            break;
                        case "useragent":
                            request.UserAgent = value;
                            break;

                    }
                }
            }
        }
        #endregion

        #region 响应数据解析

        /// <summary>
        /// XmlSerializer maps each public field to a child element of the same name. Every scalar
        /// is kept as a string, so no numeric or date conversion can fail here.
        /// </summary>
        public class AppInstallVo
        {
            public string modelId;
            public string clientType;
            public string tab;
            public string needSearchParams;
            public string dataSize;
            public string pageSize;
            public string offset;
            public List<AppRp> appRpList;
            public string showMode;
            public string operUserId;
            public string channelId;

            /// <summary>
            /// Returns null with error set when deserialization fails. The caller in
            /// ajaxAgentCallUsingWebkitBrowser checks only error, not the result.
            /// </summary>
            public static AppInstallVo Parse(string rsp, out object error)
            {
                // Rewrites the qualified element names into the short class names, so
                // XmlSerializer can map them onto these nested types.
                rsp = rsp.Replace("com.lx.websamp.bean.AppInstallVo", "AppInstallVo");
                rsp = rsp.Replace("com.lx.websamp.pojo.AppRp", "AppRp");
                rsp = rsp.Replace("com.lx.websamp.bean.AppInstallItem", "AppInstallItem");
                AppInstallVo result = null;
                error = null;
                try
                {
                    // A new serializer is built on each call, and the reply is decoded as UTF-8
                    // bytes regardless of any encoding declared in the XML.
                    XmlSerializer serializer = new XmlSerializer(typeof(AppInstallVo));
                    result = (AppInstallVo)serializer.Deserialize(new MemoryStream(Encoding.UTF8.GetBytes(rsp)));
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                return result;
            }

            /// <summary>
            /// Its element name must be "AppRp" after the renaming in Parse, which is how the list
            /// items of appRpList are recognised.
            /// </summary>
            public class AppRp
            {
                public string id;
                public string name;
                public string capacity;
                public string dlTimes;
                public string type;
                public string flag;
                public string flagDt;
                public string updateDt;
                public string updater;
                public string appRpDetailList;
                public string appRpUserRelList;
                /// <summary>
                /// A nested element whose children are read as strings only.
                /// </summary>
                public AppRpChannelRelList appRpChannelRelList;
                /// <summary>
                /// The serializer expects an appInstallItems wrapper whose children are named
                /// AppInstallItem, the name that Parse rewrites the qualified element name to.
                /// </summary>
                public List<AppInstallItem> appInstallItems;
                public string clientType;

                public class AppRpChannelRelList
                {
                    public string initialized;
                    public string owner;
                    public string cachedSize;
                    public string role;
                    public string key;
                    public string dirty;
                    public string flag;
                }

                public class AppInstallItem
                {
                    public string appId;
                    public string name;
                    public string fileSize;
                    public string picPath;
                    public string downloadTimes;
                    public string stateDate;
                    public string recommendLevel;
                    public string appDesc;
                    public string isPersonal;
                }
            }
        }

        /// <summary>
        /// The root name matches the ROOT wrapper that Parse adds around the response.
        /// </summary>
        [XmlRoot("ROOT")]
        public class SampMsgList
        {
            /// <summary>
            /// With no XmlArray attribute, the items are expected inside a child element named
            /// "list" under ROOT, each carrying the qualified element name.
            /// </summary>
            [XmlArrayItem("com.lx.websamp.pojo.SampMsg")]
            public List<SampMsg> list { get; set; }

            /// <summary>
            /// Returns the inner list, which is null on failure with error set to the exception.
            /// </summary>
            public static List<SampMsg> Parse(string rsp, out object error)
            {
                // The response is a bare sequence of elements, so it is wrapped in a ROOT element
                // to give the serializer a single document root.
                rsp = "<ROOT>" + rsp + "</ROOT>";
                List<SampMsg> result = null;
                error = null;
                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(SampMsgList));
                    SampMsgList msgList = (SampMsgList)serializer.Deserialize(new MemoryStream(Encoding.UTF8.GetBytes(rsp)));
                    result = msgList.list;
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                return result;
            }
        }

        /// <summary>
        /// Each field is read from a child element of the same name, as plain text.
        /// </summary>
        public class SampMsg
        {
            public string id;
            public string title;
            public string content;
            public string createTime;
            public string msgCatas;
            public string msgFiles;
            public string msgLazyCatas;
        }

        /// <summary>
        /// Deserialized from the renamed login reply; isSuccess stays a string, so the JSON carries
        /// it as text rather than as a boolean.
        /// </summary>
        public class CxlmLoginInfo
        {
            public string isSuccess;
            public string message;
            /// <summary>
            /// Filled from a nested userObject element, and left null if the reply has none.
            /// </summary>
            public UserObject userObject;

            public static CxlmLoginInfo Parse(string rsp, out object error)
            {
                CxlmLoginInfo result = null;
                error = null;
                // The login reply uses the ResultBean element name, so it is renamed to match this
                // class before deserializing.
                rsp = rsp.Replace("com.lx.lib.bean.ResultBean", "CxlmLoginInfo");
                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(CxlmLoginInfo));
                    result = (CxlmLoginInfo)serializer.Deserialize(new MemoryStream(Encoding.UTF8.GetBytes(rsp)));
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                return result;
            }

            public class UserObject
            {
                public string vericode;
                public string servNum;
                public string nickName;
            }
        }

        /// <summary>
        /// Used for several URL kinds; only isSuccess and message are read, and other child
        /// elements are ignored by the serializer.
        /// </summary>
        public class ResultBean
        {
            public string isSuccess;
            public string message;

            public static ResultBean Parse(string rsp, out object error)
            {
                // Both element names are accepted and mapped onto this one class.
                rsp = rsp.Replace("com.lx.lib.bean.ResultBean", "ResultBean");
                rsp = rsp.Replace("com.lx.lbm.bean.ResultBean", "ResultBean");
                ResultBean result = null;
                error = null;
                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(ResultBean));
                    result = (ResultBean)serializer.Deserialize(new MemoryStream(Encoding.UTF8.GetBytes(rsp)));
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                return result;
            }
        }

        #endregion

    }
}
