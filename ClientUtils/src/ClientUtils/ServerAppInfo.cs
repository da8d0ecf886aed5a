using System;

namespace ClientUtils
{
    /// <summary>
    /// 服务器返回的App
    /// </summary>
    public class ServerAppInfo
    {
        /// <summary>
        /// Filled from the "templateId" element of the bundle XML, while AppIdForOrder comes from
        /// "id"; the two can differ for the same app.
        /// </summary>
        public string AppId { get; set; }

        /// <summary>
        /// 当前的App Id
        /// </summary>
        public string AppIdForOrder { get; set; }

        /// <summary>
        /// App包名
        /// </summary>
        public string PackageName { get; set; }

        /// <summary>
        /// App名称
        /// </summary>
        public string AppName { get; set; }

        /// <summary>
        /// App版本
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// App大小
        /// </summary>
        public string Size { get; set; }

        /// <summary>
        /// App备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// App评分
        /// </summary>
        public double Rate { get; set; }

        /// <summary>
        /// App的MD5值
        /// </summary>
        public string MD5 { get; set; }

        /// <summary>
        /// 服务器上的URL
        /// </summary>
        public string URL { get; set; }

        /// <summary>
        ///  服务器上的相对路径
        /// </summary>
        public string RelativePath { get; set; }

        /// <summary>
        /// 是否是在线匹配的
        /// </summary>
        public bool IsMatch { get; set; }

        /// <summary>
        /// 保存的相对路径
        /// </summary>
        public string SavePath { get; set; }
    }
}
