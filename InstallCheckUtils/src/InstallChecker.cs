/*
 * Tracks package names waiting to be installed on one Android phone and reports each one as
 * installed or failed. The shared polling singleton is subscribed once in the private constructor.
 * Start clears the pending list, starts polling and watches for USB disconnect, while Stop halts
 * polling and detaches. AddPackageName only records names between Start and Stop. Each poll result
 * is searched for every pending name: a match removes the name and raises InstallSucceeded, and a
 * disconnect raises InstallFailed with all names still pending, while the reader-writer lock
 * guards the list shared with the polling thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MobileUtil2;
using Logger;
using Tools;

namespace InstallCheckUtils {
    /// <summary>
    /// 安装成功的消息参数
    /// </summary>
    public class SucceededEventArgs : EventArgs {
        /// <summary>
        /// 应用包名
        /// </summary>
        public string PackageName {
            get;
            private set;
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        public SucceededEventArgs(string packageName) {
            this.PackageName = packageName;
        }
    }

    /// <summary>
    /// 安装失败的消息参数
    /// </summary>
    public class FailedEventArgs : EventArgs {
        /// <summary>
        /// 应用包名列表
        /// </summary>
        public List<string> PackageNameList {
            get;
            private set;
        }

        /// <summary>
        /// 失败原因
        /// </summary>
        public string Error {
            get;
            private set;
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        public FailedEventArgs(List<string> packageNameList, string error = null) {
            this.PackageNameList = packageNameList;
            this.Error = error;
        }
    }

    /// <summary>
    /// 安装文件校验器
    /// </summary>
    public class InstallChecker {
        /// <summary>
        /// 同步锁
        /// </summary>
        private object mIsWorkingLock = new object();
        /// <summary>
        /// 是否正在工作
        /// </summary>
        private volatile bool mIsWorking;

        /// <summary>
        /// 已安装应用的轮询器
        /// </summary>
        private InstalledAppsPolling mInstalledAppsPolling;

        /// <summary>
        /// 手机
        /// </summary>
        private AndroidMobile mAndroidMobile;

        /// <summary>
        /// 包名列表
        /// </summary>
        private List<string> mPackageNameList = new List<string>();
        /// <summary>
        /// 包名列表锁
        /// </summary>
        private ReaderWriterObjectLocker mPackageNameListLocker = new ReaderWriterObjectLocker();

        /// <summary>
        /// 安装成功事件
        /// </summary>
        public event EventHandler<SucceededEventArgs> InstallSucceeded;
        /// <summary>
        /// 安装失败事件
        /// </summary>
        public event EventHandler<FailedEventArgs> InstallFailed;

        /// <summary>
        /// Lazily created single instance; GetInstance uses double-checked locking on sInstanceLock
        /// so concurrent first calls build only one checker.
        /// </summary>
        private static object sInstanceLock = new object();
        private static InstallChecker sInstance;
        /// <summary>
        /// 私有构造方法
        /// </summary>
        private InstallChecker() {
            this.mInstalledAppsPolling = InstalledAppsPolling.GetInstance();
            // Subscribed once for the singleton's lifetime and never removed, so Start and Stop
            // control only the polling, not this handler.
            this.mInstalledAppsPolling.ReceivedInstallerAppsInfo += mInstalledAppsPolling_ReceivedInstallerAppsInfo;
        }

        /// <summary>
        /// 添加包名
        /// </summary>
        /// <param name="packageName">包名</param>
        public void AddPackageName(string packageName) {
            // Names are accepted only while working, so calls before Start or after Stop are
            // dropped; null or empty names and duplicates are ignored, so adding "com.a" twice
            // keeps one entry.
            if (this.mIsWorking && !string.IsNullOrEmpty(packageName)) {
                using (this.mPackageNameListLocker.WriteLock()) {
                    if (!this.mPackageNameList.Contains(packageName)) {
                        this.mPackageNameList.Add(packageName);
                    }
                }
            }
        }

        /// <summary>
        /// 获取包名
        /// </summary>
        /// <returns></returns>
        public List<string> GetPackageName() {
            List<string> list;
            using (this.mPackageNameListLocker.ReadLock()) {
                // This hands back a copy taken under the read lock, so callers can enumerate it
                // while writers change the pending list.
                list = new List<string>(this.mPackageNameList);
            }

            return list;
        }

        /// <summary>
        /// 获取实例
        /// </summary>
        /// <returns>安装文件校验器</returns>
        public static InstallChecker GetInstance() {
            if (InstallChecker.sInstance == null) {
                lock (sInstanceLock) {
                    if (InstallChecker.sInstance == null) {
                        InstallChecker.sInstance = new InstallChecker();
                    }
                }
            }

            return InstallChecker.sInstance;
        }

        /// <summary>
        /// 开始校验
        /// </summary>
        /// <param name="mobile">手机</param>
        public void Start(AndroidMobile mobile) {
            lock (this.mIsWorkingLock) {
                if (this.mIsWorking) {
                    return;
                }

                // The flag is set and the list cleared under mIsWorkingLock, so names left from an
                // earlier session are discarded, and a second Start before Stop returns early and
                // keeps the first phone.
                this.mIsWorking = true;
                using (this.mPackageNameListLocker.WriteLock()) {
                    this.mPackageNameList.Clear();
                }

                this.mAndroidMobile = mobile;
                // A null phone is accepted: polling still runs, but its callback skips the query
                // when it has no phone.
                this.mInstalledAppsPolling.Start(mobile);
                if (mobile != null) {
                    mobile.PhoneUSBDisconnected += mobile_PhoneUSBDisconnected;
                }
            }
        }

        /// <summary>
        /// 停止校验
        /// </summary>
        public void Stop() {
            lock (this.mIsWorkingLock) {
                if (!this.mIsWorking) {
                    return;
                }

                // The disconnect handler is detached here; Start attaches it again.
                this.mIsWorking = false;
                // mAndroidMobile is not cleared here, so the removal below reaches the phone
                // attached in Start; the pending list also stays as it is until the next Start.
                this.mInstalledAppsPolling.Stop();
                if (this.mAndroidMobile != null) {
                    this.mAndroidMobile.PhoneUSBDisconnected -= mobile_PhoneUSBDisconnected;
                }
            }
        }

        /// <summary>
        /// 手机断开连接
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mobile_PhoneUSBDisconnected(object sender, EventArgs e) {
            // The field is read once into a local so the null check and the detach act on the same
            // phone. Detaching itself means a repeated disconnect event from that phone is
            // reported once; mIsWorking stays true, so Stop is still needed to halt polling.
            AndroidMobile copyMobile = this.mAndroidMobile;
            if (copyMobile != null) {
                copyMobile.PhoneUSBDisconnected -= this.mobile_PhoneUSBDisconnected;
            }

            // Pending names are copied under the read lock so InstallFailed subscribers run
            // without holding it; the names are not removed from the pending list here.
            List<string> tempList = new List<string>();
            using (this.mPackageNameListLocker.ReadLock()) {
                foreach (string packageName in this.mPackageNameList) {
                    tempList.Add(packageName);
                }
            }

            // No event is raised when nothing was pending, for example on a disconnect right after
            // Start.
            if (tempList.Count != 0) {
                this.OnInstallFailed(new FailedEventArgs(tempList, "设备已断开"));
            }
        }

        /// <summary>
        /// 引发安装成功事件
        /// </summary>
        /// <param name="e">安装成功的消息参数</param>
        protected void OnInstallSucceeded(SucceededEventArgs e) {
            if (this.InstallSucceeded != null) {
                this.InstallSucceeded(this, e);
            }
        }

        /// <summary>
        /// 引发安装失败事件
        /// </summary>
        /// <param name="e">安装失败的消息参数</param>
        protected void OnInstallFailed(FailedEventArgs e) {
            if (this.InstallFailed != null) {
                this.InstallFailed(this, e);
            }
        }

        /// <summary>
        /// 收已安装应用信息事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mInstalledAppsPolling_ReceivedInstallerAppsInfo(object sender, InstallerAppsInfoEventArgs e) {
            string installerAppsStr = e.InstallerAppsStr;
            if (!string.IsNullOrEmpty(installerAppsStr)) {
                // The write lock is held across the whole scan, so InstallSucceeded subscribers
                // run while it is held.
                using (this.mPackageNameListLocker.WriteLock()) {
                    int tempCount = this.mPackageNameList.Count;
                    string tempPackageName;
                    // Walking backwards keeps RemoveAt from shifting entries not yet visited: with
                    // [a, b, c] and b installed, removing index 1 leaves a at index 0 for the next
                    // step.
                    for (int i = tempCount - 1; i >= 0; i--) {
                        tempPackageName = this.mPackageNameList[i];
                        // The match includes the key and both quotes, so pending "com.a" matches
                        // "PakcageName":"com.a" but not "PakcageName":"com.ab".
                        if (installerAppsStr.Contains(string.Format("\"PakcageName\":\"{0}\"", tempPackageName))) {
                            this.mPackageNameList.RemoveAt(i);
                            this.OnInstallSucceeded(new SucceededEventArgs(tempPackageName));
                        }
                    }
                }
            }
        }
    }
}
