using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace SilentTaskUtils
{
    /// <summary>
    /// 静默任务的 json 转化工具。json 同应用下载的格式：{"dlAppInfo":[{"taskId","id","appid","md5","url","path",
    /// "appIdmark","phoneType","cmd","isCreateIcon","isOnlyDownload","isInstall","isSubmitOrder"}, ...]}，
    /// 值均为字符串，开关以 "1" 为是；phoneType 为 "android"（不分大小写）时是安卓应用，否则是 iPhone 应用。
    /// 下载地址为 XFolder 接 url，保存路径为 SavePath 下 path 的目录中的 "md5+扩展名"
    /// </summary>
    public class NewSilentAppJsonConverter
    {
        /// <summary>
        /// 下载文件的存储目录
        /// </summary>
        public static string SavePath { get; set; }

        /// <summary>
        /// 服务器下载地址的前缀
        /// </summary>
        public static string XFolder { get; set; }

        public static void Init(string xfolder, string savePath)
        {
            XFolder = xfolder;
            SavePath = savePath;
        }

        /// <summary>
        /// 解析静默任务；出错时 error 为原因并返回 null。转换失败的单个任务记日志后略过
        /// </summary>
        public static List<SilentTask> Parse(string json, ref string error)
        {
            if (string.IsNullOrEmpty(XFolder))
            {
                error = "未初始化服务器xfolder地址";
                return null;
            }
            List<SilentTask> result = new List<SilentTask>();
            try
            {
                SilentTaskJsonInfo info = JsonConvert.DeserializeObject<SilentTaskJsonInfo>(json);
                if (info == null || info.dlAppInfo == null)
                {
                    error = "解析不出JSON信息,json=" + json;
                    return null;
                }
                foreach (SilentAppInfo app in info.dlAppInfo)
                {
                    SilentTask task = app == null ? null : toSilentTask(app);
                    if (task != null)
                    {
                        result.Add(task);
                    }
                }
            }
            catch (Exception ex)
            {
                error = ex.ToString() + ", json=" + json;
                return null;
            }
            return result;
        }

        private static SilentTask toSilentTask(SilentAppInfo app)
        {
            try
            {
                // "a/b/x.apk.lx"（加密的包）保存为 "a/b/<md5>.apk.lx"
                string extName = Path.GetExtension(app.path);
                if (extName.Equals(".lx", StringComparison.OrdinalIgnoreCase))
                {
                    extName = Path.GetExtension(app.path.Substring(0, app.path.Length - extName.Length)) + extName;
                }
                string subDirectory = Path.GetDirectoryName(app.path).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                string savePath = Path.Combine(SavePath ?? "", subDirectory, (string.IsNullOrEmpty(app.md5) ? "undefined" : app.md5) + extName);
                string baseFull = Path.GetFullPath(string.IsNullOrEmpty(SavePath) ? "." : SavePath)
                    .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                if (!Path.GetFullPath(savePath).StartsWith(baseFull, StringComparison.OrdinalIgnoreCase))
                {
                    throw new InvalidDataException("保存路径超出存储目录：" + app.path);
                }

                SilentTask task = new SilentTask();
                task.ID = app.taskId;
                task.TemplateId = app.id;
                task.AppIdForOrder = app.appid;
                task.MD5 = app.md5;
                task.URL = XFolder.TrimEnd('/') + "/" + (app.url ?? "").TrimStart('/');
                task.FilePath = savePath;
                task.PackageName = app.appIdmark;
                task.Cmd = app.cmd;
                task.Type = "android".Equals(app.phoneType, StringComparison.OrdinalIgnoreCase) ? SilentTask.AppType.Android : SilentTask.AppType.Iphone;
                task.IsCreateIcon = app.isCreateIcon == "1";
                task.IsOnlyDownload = app.isOnlyDownload == "1";
                task.IsInstall = app.isInstall == "1";
                task.IsSubmitOrder = app.isSubmitOrder == "1";
                return task;
            }
            catch (Exception ex)
            {
                Logger.Logger.GetLogger(typeof(NewSilentAppJsonConverter)).Error("转换静默任务信息出错", ex);
                return null;
            }
        }

        private class SilentTaskJsonInfo
        {
            public List<SilentAppInfo> dlAppInfo;
        }

        private class SilentAppInfo
        {
            public string taskId;
            public string id;
            public string appid;
            public string md5;
            public string url;
            public string path;
            public string appIdmark;
            public string phoneType;
            public string cmd;
            public string isCreateIcon;
            public string isOnlyDownload;
            public string isInstall;
            public string isSubmitOrder;
        }
    }
}
