using System;

namespace USB
{
    /// <summary>
    /// 驱动、工具包下载和安装的进度回调
    /// </summary>
    public interface OnDriverInstallListener
    {
        void onDownloadStart(string name);

        void onDownloadProgress(string name, long value, long maxValue);

        void onDownloadFinish(string name, bool isSucceed);

        void onInstallStart(string name);

        void onInstallFinished(string name, bool isSucceed);
    }
}
