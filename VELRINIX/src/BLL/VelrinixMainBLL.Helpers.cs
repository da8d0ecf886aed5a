using System;
using System.IO;
using System.Linq;

namespace VELRINIX.BLL
{
    public abstract partial class VelrinixMainBLL
    {
        /// <summary>
        /// iPhone能播放的视频文件的扩展名
        /// </summary>
        private static readonly string[] VideoExtensions = new string[] { ".mp4", ".m4v", ".mov" };

        /// <summary>
        /// 手机屏幕的最新截图，失败时为null
        /// </summary>
        private string GetLastImage()
        {
            return FetchImage();
        }

        /// <summary>
        /// 是否是iPhone能导入的视频文件（按扩展名）
        /// </summary>
        private static bool IsVideoFile(string path)
        {
            return VideoExtensions.Contains(Path.GetExtension(path), StringComparer.OrdinalIgnoreCase);
        }
    }
}
