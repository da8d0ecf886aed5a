using System;

namespace UiResource
{
    /// <summary>
    /// 主题改变事件的参数
    /// </summary>
    public class ThemeArgs : EventArgs
    {
        /// <summary>
        /// 主题名称，即窗口标题；为空时不改标题
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// 主题图标路径，相对 Plugins 目录（或完整路径）
        /// </summary>
        public string ThemeIconPath { get; set; }
    }
}
