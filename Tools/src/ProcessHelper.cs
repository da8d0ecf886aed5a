using System.Diagnostics;

namespace Tools
{
    /// <summary>
    /// 进程的启动和查找
    /// </summary>
    public static class ProcessHelper
    {
        /// <summary>
        /// 不显示窗口地启动程序，不等待其结束
        /// </summary>
        public static void SilentRun(string fileName, string arguments)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo(fileName, arguments);
            startInfo.UseShellExecute = false;
            startInfo.CreateNoWindow = true;
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            Process.Start(startInfo);
        }

        /// <summary>
        /// 是否有名为processName（不含.exe）的进程在运行
        /// </summary>
        public static bool IsProcessExist(string processName)
        {
            return Process.GetProcessesByName(processName).Length > 0;
        }
    }
}
