/*
 * Turns a JSON array of resource entries, such as firmware or music files, into NewTask download
 * tasks plus optional icon tasks. Init sets this class's own static XFolder and SavePath, which
 * are separate from AppJsonConverter's. Parse still requires XFolder, but resource URLs are passed
 * to the tasks unchanged and files are saved by their filename directly under SavePath, checked by
 * combineInside. Unlike the app converter, there is no matched/unmatched split, and an icon task
 * is kept for every resource that has one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Tools;

namespace VELRINIX.BLL
{
    /// <summary>
    /// 资源转换工具
    /// </summary>
    public class ResourceJsonConverter
    {
        /// <summary>
        /// 包的临时文件存储位置
        /// </summary>
        public static string SavePath { get; set; }

        /// <summary>
        /// 服务器在下载包的地址
        /// </summary>
        public static string XFolder { get; set; }

        /// <summary>
        /// 初始化设置
        /// </summary>
        /// <param name="xfolder"></param>
        /// <param name="savePath"></param>
        public static void Init(string xfolder, string savePath)
        {
            XFolder = xfolder;
            SavePath = savePath;
        }

        #region 外能调用的函数
        /// <summary>
        /// 解析出资源的Json信息，保存下载文件信息
        /// </summary>
        /// <param name="resourceInfoJson">资源Json信息</param>
        /// <param name="resourceTaskList">下载文件列表</param>
        /// <param name="iconTaskList"></param>
        /// <param name="error"></param>
        public static void Parse(string resourceInfoJson, out List<NewTask> resourceTaskList,
            out List<NewTask> iconTaskList, out string error)
        {
            // All outs start defined; on any failure both lists remain null.
            resourceTaskList = null;
            iconTaskList = null;
            error = null;
            if (string.IsNullOrEmpty(XFolder))
            {
                error = "未初始化服务器xfolder地址";
                return;
            }
            List<NewTask> result = new List<NewTask>();
            List<NewTask> iconTasks = new List<NewTask>();

            try
            {
                // The top-level JSON must be an array; an object throws and is caught below. A
                // literal null yields null and produces the error in the else branch.
                List<ResourceInfo> resourceInfos = JsonConvert.DeserializeObject<List<ResourceInfo>>(resourceInfoJson);
                if (resourceInfos != null)
                {
                    foreach (ResourceInfo resourceInfo in resourceInfos)
                    {
                        if (resourceInfo != null)
                        {
                            NewTask resourceTask = null;
                            NewTask iconTask = null;
                            resourceInfo2Task(resourceInfo, out resourceTask, out iconTask);
                            // Each resource task is kept as returned. The icon task is created
                            // only after its resource task, so a non-null iconTask always has a
                            // partner here.
                            if (resourceTask != null)
                            {
                                result.Add(resourceTask);
                            }
                            if (iconTask != null)
                            {
                                iconTasks.Add(iconTask);
                            }
                        }
                    }
                }
                else
                {
                    error = "解析不出JSON信息";
                    return;
                }
            }
            catch (Exception ex)
            {
                // Unlike the app converter, the raw input is not appended to the error text.
                error = ex.ToString();
                return;
            }

            // The lists are published only after every entry has been processed.
            resourceTaskList = result;
            iconTaskList = iconTasks;
        }
        #endregion

        #region 内部函数

        /// <summary>
        /// 转化资源类型的下载内容
        /// </summary>
        /// <param name="resourceInfo"></param>
        /// <param name="resourceTask"></param>
        private static void resourceInfo2Task(ResourceInfo resourceInfo,
            out NewTask resourceTask,
            out NewTask iconTask)
        {
            resourceTask = null;
            iconTask = null;

            try
            {
                // A null filename makes Path.Combine throw, and a name such as "..\x.bin" makes
                // combineInside throw; either one is logged and leaves resourceTask null.
                string savePath = combineInside(SavePath, resourceInfo.filename);
                resourceTask = new NewTask(resourceInfo.taskId, resourceInfo.md5, resourceInfo.url, savePath, false, NewTask.DownloadTaskType.Market);
                // Resource tasks are always treated as matched and carry an empty AppIdForOrder.
                resourceTask.IsMatch = true;
                resourceTask.TemplateId = resourceInfo.dataId;
                resourceTask.AppIdForOrder = "";
                // The comparison ignores case. Any other type is only logged: the task is still
                // kept, but TaskType and PriorityType are not assigned here.
                if (resourceInfo.resourceType.Equals("firmware", StringComparison.OrdinalIgnoreCase))
                {
                    resourceTask.TaskType = NewTask.DownloadTaskType.Firmware;
                    resourceTask.PriorityType = NewTask.DownloadPriorityType.High;
                }
                else if (resourceInfo.resourceType.Equals("music", StringComparison.OrdinalIgnoreCase))
                {
                    resourceTask.TaskType = NewTask.DownloadTaskType.Music;
                    resourceTask.PriorityType = NewTask.DownloadPriorityType.Low;
                }
                else
                {
                    Logger.Logger.GetLogger(typeof(ResourceJsonConverter)).Error("文件类型在这范围外,类型：" + resourceInfo.resourceType);
                }
                resourceTask.Version = resourceInfo.version;
                resourceTask.Name = resourceInfo.name;
                resourceTask.PhoneType = resourceInfo.phoneType;
                resourceTask.ResourceType = resourceInfo.resourceType;
                resourceTask.Size = resourceInfo.size;

                if (!string.IsNullOrEmpty(resourceInfo.icon))
                {
                    // Uses the same icon scheme as the app converter: taskId "r3" gives icon task
                    // "r3-icon", saved as SavePath\icon\r3-icon.ico with Higher priority.
                    string iconTaskId = resourceInfo.taskId + "-icon";
                    string iconMd5 = iconTaskId + ".ico";
                    string iconPath = Path.Combine(SavePath, "icon");
                    string iconPathAndMd5 = combineInside(iconPath, iconMd5);
                    iconTask = new NewTask(iconTaskId, "", resourceInfo.icon, iconPathAndMd5, true, NewTask.DownloadTaskType.Market);
                    iconTask.TaskType = NewTask.DownloadTaskType.Icon;
                    iconTask.PriorityType = NewTask.DownloadPriorityType.Higher;

                    // The resource task records where its icon will land so later code can pair
                    // the two; the relative path always uses a backslash.
                    resourceTask.IconTempFilePos = iconTask.TempFilePos;
                    resourceTask.IconRelativePath = "icon\\" + iconMd5;
                    resourceTask.IconFilePath = iconPathAndMd5;
                    resourceTask.IconUrl = resourceInfo.icon;
                    resourceTask.IconTaskId = iconTaskId;
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, and Parse decides from whatever
                // resourceTask holds.
                Logger.Logger.GetLogger(typeof(ResourceJsonConverter)).Error("转换资源信息出错", ex);
            }
        }

        /// <summary>
        /// 拼接本地路径，结果须位于基础目录之内
        /// </summary>
        private static string combineInside(string basePath, string relativePath)
        {
            // The joined path must resolve inside basePath, compared without case and with a
            // trailing separator so that sibling folders sharing a prefix fail. It returns the
            // combined path, not the resolved one.
            string combined = Path.Combine(basePath, relativePath);
            string baseFull = Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(combined);
            if (!full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidDataException("保存路径超出存储目录：" + relativePath);
            }
            return combined;
        }

        /// <summary>
        /// 拼接URL
        /// </summary>
        /// <param name="url1"></param>
        /// <param name="url2"></param>
        /// <returns></returns>
        private static string combineUrl(string url1, string url2)
        {
            // Joins with exactly one slash between the parts, removing at most one trailing slash
            // from url1; a null argument throws.
            string result = string.Empty;
            string url1Handled = url1;  // 缓存处理后的URL1
            string url2Handled = url2;  // 缓存处理后的URL2
            if (url1.EndsWith("/"))
            {
                url1Handled = url1.Substring(0, url1.Length - 1);
            }

            if (!url2.StartsWith("/"))
            {
                url2Handled = "/" + url2;
            }
            result = url1Handled + url2Handled;

            return result;
        }

        #endregion

        #region 内部类
        /// <summary>
        /// 资源信息
        /// </summary>
        private class ResourceInfo
        {
            #region 参数
            /// <summary>
            /// 数据ID
            /// </summary>
            public string dataId;
            /// <summary>
            /// 下载器任务Id，方便回调找到相应任务
            /// </summary>
            public string taskId;
            /// <summary>
            /// 固件适配手机型号
            /// </summary>
            public string phoneType;
            /// <summary>
            /// 资源类型，music/firmware
            /// </summary>
            public string resourceType;
            /// <summary>
            /// 图标URL
            /// </summary>
            public string icon;
            /// <summary>
            /// 名称
            /// </summary>
            public string name;
            /// <summary>
            /// 大小
            /// </summary>
            public string size;
            /// <summary>
            /// 下载URL
            /// </summary>
            public string url;
            /// <summary>
            /// 文件名
            /// </summary>
            public string filename;
            /// <summary>
            /// 版本
            /// </summary>
            public string version;
            /// <summary>
            /// 文件的md5
            /// </summary>
            public string md5;
            #endregion
        }
        #endregion
    }
}
