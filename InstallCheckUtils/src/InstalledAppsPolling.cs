/*
 * Polls one Android phone for its installed apps on a timer and hands the raw result to
 * subscribers, which InstallChecker uses to spot finished installs. The timer is created disabled
 * in the private constructor. Start arms it to fire every 30 seconds, and Stop disables it and
 * forgets the phone. Each tick does nothing while stopped or while InstallChecker has no pending
 * names. Otherwise it asks the phone up to three times and raises ReceivedInstallerAppsInfo with
 * the first non-empty answer.
 */
using System;
using MobileUtil2;
using System.Threading;
using Logger;

namespace InstallCheckUtils {
    /// <summary>
    /// 安装器应用信息的消息参数
    /// </summary>
    public class InstallerAppsInfoEventArgs : EventArgs {
        /// <summary>
        /// 安装器应用的信息
        /// </summary>
        public string InstallerAppsStr {
            get;
            private set;
        }

        public InstallerAppsInfoEventArgs(string installerAppsStr) {
            this.InstallerAppsStr = installerAppsStr;
        }
    }

    /// <summary>
    /// 已安装的文件
    /// 轮询类
    /// </summary>
    class InstalledAppsPolling {
        /// <summary>
        /// 轮询的时间间隔
        /// </summary>
        private static int INERVAL_TIME = 30000;
        /// <summary>
        /// 是否工作
        /// </summary>
        private bool mIsWorking;
        /// <summary>
        /// 手机
        /// </summary>
        private AndroidMobile mAndroidMobile;

        /// <summary>
        /// 计时器
        /// </summary>
        private System.Threading.Timer mTimer;

        /// <summary>
        /// 收已安装应用信息事件
        /// </summary>
        public event EventHandler<InstallerAppsInfoEventArgs> ReceivedInstallerAppsInfo;

        private static object sInstanceLock = new object();
        private static InstalledAppsPolling sInstance;
        /// <summary>
        /// 私有构造方法
        /// </summary>
        private InstalledAppsPolling() {
            // This constructor gives the timer no due time, so it never fires until Start calls
            // Change.
            this.mTimer = new System.Threading.Timer(this.timerCallback);
        }

        /// <summary>
        /// 获取实例
        /// </summary>
        /// <returns>已安装的文件的轮询器</returns>
        public static InstalledAppsPolling GetInstance() {
            if (InstalledAppsPolling.sInstance == null) {
                lock (sInstanceLock) {
                    if (InstalledAppsPolling.sInstance == null) {
                        InstalledAppsPolling.sInstance = new InstalledAppsPolling();
                    }
                }
            }

            return InstalledAppsPolling.sInstance;
        }

        /// <summary>
        /// 开启
        /// </summary>
        /// <param name="mobile">手机</param>
        public void Start(AndroidMobile mobile) {
            // No lock here; InstallChecker calls Start and Stop under its own lock. A Start while
            // already working keeps the first phone.
            if (this.mIsWorking) {
                return;
            }

            this.mIsWorking = true;
            this.mAndroidMobile = mobile;
            if (this.mTimer != null) {
                // The first tick comes after INERVAL_TIME (30000 ms), then one every 30000 ms.
                this.mTimer.Change(INERVAL_TIME, INERVAL_TIME);
            }
        }

        /// <summary>
        /// 停止
        /// </summary>
        public void Stop() {
            if (!this.mIsWorking) {
                return;
            }

            this.mIsWorking = false;
            if (this.mTimer != null) {
                // Passing -1 as both due time and period disables the timer; a tick already
                // running can still finish, and its local copy of the phone keeps it from reading
                // the field cleared below.
                this.mTimer.Change(-1, -1);
            }
            this.mAndroidMobile = null;
        }

        /// <summary>
        /// 计时器的回调方法
        /// </summary>
        /// <param name="state"></param>
        private void timerCallback(object state) {
            if (!this.mIsWorking) {
                return;
            }

            // Skips the phone query when nothing is pending, for example right after Start clears
            // the list.
            if (InstallChecker.GetInstance().GetPackageName().Count == 0) {
                return;
            }

            AndroidMobile copyMobile = this.mAndroidMobile;
            if (copyMobile != null) {
                int tempTimes = 0;
                string tempInstallerAppsStr;
                // Exceptions and empty answers each use one of three attempts; after three
                // failures the tick ends with no event, and the next tick starts again from zero.
                while (tempTimes < 3) {
                    tempInstallerAppsStr = string.Empty;
                    try {
                        tempInstallerAppsStr = copyMobile.GetInstalledAppPackageNoCache();
                    } catch (Exception ex) {
                        Logger.Logger.GetLogger(this).Error("拿应用信息时异常", ex);
                        tempTimes++;
                        continue;
                    }

                    if (!string.IsNullOrEmpty(tempInstallerAppsStr)) {
                        this.OnReceivedInstallerAppsInfo(new InstallerAppsInfoEventArgs(tempInstallerAppsStr));
                        return;
                    } else {
                        tempTimes++;
                        Logger.Logger.GetLogger(this).Error("没拿到手机应用信息");
                    }
                }
            }
        }

        /// <summary>
        /// 引发收已安装应用信息事件
        /// </summary>
        /// <param name="e"></param>
        protected void OnReceivedInstallerAppsInfo(InstallerAppsInfoEventArgs e) {
            if (this.ReceivedInstallerAppsInfo != null) {
                this.ReceivedInstallerAppsInfo(this, e);
            }
        }
    }
}
