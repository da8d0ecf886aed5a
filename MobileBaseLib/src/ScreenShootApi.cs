using System;
using System.IO;

namespace MobileBaseLib
{
    /// <summary>
    /// 从手机取来的图片（截屏、应用图标）存放的位置
    /// </summary>
    public static class ScreenShootApi
    {
        /// <summary>
        /// 图片目录，以路径分隔符结尾，文件名直接接在后面
        /// </summary>
        public static string PicturePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Picture") + Path.DirectorySeparatorChar;
    }
}
