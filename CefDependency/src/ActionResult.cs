using System;
using System.Collections.Generic;
using System.IO;

namespace CefDependency
{
    /// <summary>
    /// 自定义地址的应答：类型和内容
    /// </summary>
    public class ActionResult
    {
        public ActionResult(string mimeType, Stream stream)
        {
            MimeType = mimeType;
            Stream = stream;
        }

        public string MimeType { get; private set; }

        public Stream Stream { get; private set; }

        /// <summary>
        /// 取得地址的动作名（authority，保持原来的大小写）和查询参数；没有动作名时返回false
        /// </summary>
        public static bool getActionName(Uri uri, out string actionName, out IDictionary<string, string> parameters)
        {
            string address = uri.OriginalString;
            int start = address.IndexOf("://", StringComparison.Ordinal) + 3;
            int end = address.IndexOfAny(new char[] { '/', '?' }, start);
            actionName = end < 0 ? address.Substring(start) : address.Substring(start, end - start);
            parameters = new Dictionary<string, string>();
            string query = uri.Query.TrimStart('?');
            foreach (string pair in query.Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int index = pair.IndexOf('=');
                string key = Uri.UnescapeDataString(index < 0 ? pair : pair.Substring(0, index));
                string value = index < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(index + 1));
                parameters[key] = value;
            }
            return !string.IsNullOrEmpty(actionName);
        }
    }
}
