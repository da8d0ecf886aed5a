using System;

namespace Tools
{
    /// <summary>
    /// DownloadTask 下载成功事件的参数
    /// </summary>
    public class DownloadSucceededEventArgs : EventArgs
    {
    }
}
