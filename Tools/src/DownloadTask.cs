using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;

namespace Tools
{
    /// <summary>
    /// 在独立线程上用 HTTP 下载一个文件，支持断点续传：先写入目标旁的 .tmp 文件，
    /// 校验 md5 后再改名为目标文件。每次运行结束（成功、失败或停止）最后都触发 DownloadTaskStopped
    /// </summary>
    public class DownloadTask
    {
        public delegate void ProgressChangedEventHandler(long already, long total);
        public delegate void DownloadFailedEventHandler(string error);
        public delegate void DownloadSpeedEventHandler(double speed);
        public delegate void ReallyDownloadedChangedEventHandler(long reallyDownloadedLength);

        /// <summary>
        /// 进度：临时文件中已有的字节数、文件总字节数（未知时为 0）
        /// </summary>
        public event ProgressChangedEventHandler ProgressChanged;

        /// <summary>
        /// 下载速度（KB/s），下载结束时报 0
        /// </summary>
        public event DownloadSpeedEventHandler DownloadSpeed;

        /// <summary>
        /// 本次运行实际从网络下载的字节数
        /// </summary>
        public event ReallyDownloadedChangedEventHandler ReallyDownloadedChanged;

        /// <summary>
        /// 断点被丢弃（服务器不支持续传，或文件 md5 不符），已下载的部分作废
        /// </summary>
        public event EventHandler CleanUpBreakpoint;

        public event EventHandler<DownloadSucceededEventArgs> DownloadSucceeded;
        public event DownloadFailedEventHandler DownloadFailed;

        /// <summary>
        /// 被 Stop() 停止，临时文件保留以便续传
        /// </summary>
        public event EventHandler DownloadPaused;

        /// <summary>
        /// 本次运行结束，总在最后触发
        /// </summary>
        public event EventHandler DownloadTaskStopped;

        private const int BUFFER_SIZE = 8192;
        private const int TIMEOUT = 30000;
        private const int REPORT_INTERVAL = 500;

        private string mMD5;
        private string mURL;
        private string mFilePath;
        private string mTmpFilePath;
        private Thread mThread;
        private HttpWebRequest mRequest;
        private object mRequestLock = new object();
        private volatile bool mIsStopping;
        private long mReallyDownloadedSize;
        private Stopwatch mReallyDownloadedWatch = new Stopwatch();

        /// <param name="md5">文件md5，为空时不校验</param>
        /// <param name="url">下载地址</param>
        /// <param name="filePath">保存路径</param>
        public DownloadTask(string md5, string url, string filePath)
        {
            mMD5 = md5;
            mURL = url;
            mFilePath = filePath;
            mTmpFilePath = filePath + ".tmp";
        }

        public DownloadTask(string fileName, string md5, string url, string directoryPath)
            : this(md5, url, Path.Combine(directoryPath, fileName))
        {
        }

        /// <summary>
        /// 网络代理，为空时使用系统默认
        /// </summary>
        public WebProxy Proxy { get; set; }

        /// <summary>
        /// 本次运行实际下载所用的毫秒数
        /// </summary>
        public long ReallyDownloadedTime => mReallyDownloadedWatch.ElapsedMilliseconds;

        public void Start()
        {
            Thread previous = mThread;
            if (previous != null && previous.IsAlive)
            {
                if (!mIsStopping)
                {
                    return;
                }
                previous.Join();
            }
            mIsStopping = false;
            mReallyDownloadedSize = 0;
            mReallyDownloadedWatch.Reset();
            mThread = new Thread(run) { IsBackground = true, Name = "DownloadTask " + Path.GetFileName(mFilePath) };
            mThread.Start();
        }

        /// <summary>
        /// 停止下载，保留临时文件；线程随后触发 DownloadPaused、DownloadTaskStopped
        /// </summary>
        public void Stop()
        {
            mIsStopping = true;
            lock (mRequestLock)
            {
                mRequest?.Abort();
            }
        }

        public void Join()
        {
            mThread?.Join();
        }

        private void run()
        {
            bool isSucceeded = false;
            string error = null;
            try
            {
                isSucceeded = download();
            }
            catch (Exception ex)
            {
                // Stop() 中断请求时抛出的异常算作停止；md5 不符总算失败
                if (!mIsStopping || ex is InvalidDataException)
                {
                    error = ex.Message;
                    Logger.Logger.GetLogger(this).Error("下载失败 " + mURL, ex);
                }
            }
            finally
            {
                mReallyDownloadedWatch.Stop();
            }
            DownloadSpeed?.Invoke(0.0);
            if (isSucceeded)
            {
                Logger.Logger.GetLogger(this).Info("下载成功 " + mFilePath);
                DownloadSucceeded?.Invoke(this, new DownloadSucceededEventArgs());
            }
            else if (error != null)
            {
                DownloadFailed?.Invoke(error);
            }
            else
            {
                Logger.Logger.GetLogger(this).Info("下载已停止 " + mURL);
                DownloadPaused?.Invoke(this, EventArgs.Empty);
            }
            DownloadTaskStopped?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// 下载到临时文件、校验并改名；返回 false 表示被停止，出错时抛出异常
        /// </summary>
        private bool download()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(mFilePath)));
            long offset = File.Exists(mTmpFilePath) ? new FileInfo(mTmpFilePath).Length : 0;
            HttpWebResponse response;
            try
            {
                response = openResponse(offset);
            }
            catch (WebException ex) when (offset > 0 && (ex.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.RequestedRangeNotSatisfiable)
            {
                // 断点超出文件长度：丢弃断点从头下载
                ex.Response.Close();
                File.Delete(mTmpFilePath);
                cleanUpBreakpoint();
                offset = 0;
                response = openResponse(0);
            }
            if (response == null)
            {
                return false;
            }
            using (response)
            {
                if (offset > 0 && response.StatusCode != HttpStatusCode.PartialContent)
                {
                    // 服务器忽略了 Range，返回的是整个文件
                    offset = 0;
                    cleanUpBreakpoint();
                }
                long total = response.ContentLength < 0 ? 0 : offset + response.ContentLength;
                long already = offset;
                using (Stream input = response.GetResponseStream())
                using (FileStream output = new FileStream(mTmpFilePath, offset > 0 ? FileMode.Append : FileMode.Create, FileAccess.Write))
                {
                    byte[] buffer = new byte[BUFFER_SIZE];
                    long lastReportTime = 0;
                    long lastReportSize = already;
                    ProgressChanged?.Invoke(already, total);
                    mReallyDownloadedWatch.Start();
                    int count = 1;
                    while (!mIsStopping && (count = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        output.Write(buffer, 0, count);
                        already += count;
                        mReallyDownloadedSize += count;
                        long now = mReallyDownloadedWatch.ElapsedMilliseconds;
                        if (now - lastReportTime >= REPORT_INTERVAL)
                        {
                            ProgressChanged?.Invoke(already, total);
                            ReallyDownloadedChanged?.Invoke(mReallyDownloadedSize);
                            DownloadSpeed?.Invoke(Math.Round((already - lastReportSize) / 1024.0 * 1000 / (now - lastReportTime), 2));
                            lastReportTime = now;
                            lastReportSize = already;
                        }
                    }
                    mReallyDownloadedWatch.Stop();
                    ProgressChanged?.Invoke(already, total);
                    ReallyDownloadedChanged?.Invoke(mReallyDownloadedSize);
                    if (count > 0)
                    {
                        // 读完之前被停止
                        return false;
                    }
                }
                if (total > 0 && already != total)
                {
                    throw new IOException("下载不完整：" + already + "/" + total);
                }
            }
            if (!string.IsNullOrEmpty(mMD5) && !mMD5.Equals(MD5Helper.GetMd5OfFile(mTmpFilePath), StringComparison.OrdinalIgnoreCase))
            {
                File.Delete(mTmpFilePath);
                cleanUpBreakpoint();
                throw new InvalidDataException("文件md5校验失败 " + mURL);
            }
            File.Delete(mFilePath);
            File.Move(mTmpFilePath, mFilePath);
            return true;
        }

        /// <summary>
        /// 发出请求（offset 大于 0 时带 Range）；已被停止时返回 null
        /// </summary>
        private HttpWebResponse openResponse(long offset)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(mURL);
            request.Proxy = Proxy ?? request.Proxy;
            request.Timeout = TIMEOUT;
            request.ReadWriteTimeout = TIMEOUT;
            if (offset > 0)
            {
                request.AddRange(offset);
            }
            lock (mRequestLock)
            {
                if (mIsStopping)
                {
                    return null;
                }
                mRequest = request;
            }
            return (HttpWebResponse)request.GetResponse();
        }

        /// <summary>
        /// 断点作废：本次运行的实际下载量和时间清零，并通知订阅者
        /// </summary>
        private void cleanUpBreakpoint()
        {
            mReallyDownloadedSize = 0;
            mReallyDownloadedWatch.Reset();
            CleanUpBreakpoint?.Invoke(this, EventArgs.Empty);
        }
    }
}
