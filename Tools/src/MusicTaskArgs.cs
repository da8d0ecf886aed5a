using System;

namespace Tools
{
    /// <summary>
    /// 音乐安装/卸载任务的事件参数
    /// </summary>
    public class MusicTaskArgs : EventArgs
    {
    }
}
