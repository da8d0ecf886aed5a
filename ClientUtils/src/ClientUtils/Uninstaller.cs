using System;
using MobileUtil2;

namespace ClientUtils
{
    /// <summary>
    /// 卸载器：持有当前连接的手机（VelrinixClient 在手机插入时设置，拔出时置空），
    /// 并向界面报告卸载任务的进行、失败和成功
    /// </summary>
    public class Uninstaller
    {
        private static readonly object sInstanceLock = new object();

        private static Uninstaller sInstance;

        private Mobile mMobile;

        /// <summary>
        /// 正在卸载
        /// </summary>
        public event EventHandler<UninstallTaskArgs> Uninstalling;

        /// <summary>
        /// 卸载失败
        /// </summary>
        public event EventHandler<UninstallTaskArgs> UninstallFailed;

        /// <summary>
        /// 卸载成功
        /// </summary>
        public event EventHandler<UninstallTaskArgs> UninstallSuccess;

        private Uninstaller()
        {
        }

        public static Uninstaller GetInstance()
        {
            if (sInstance == null)
            {
                lock (sInstanceLock)
                {
                    if (sInstance == null)
                    {
                        sInstance = new Uninstaller();
                    }
                }
            }
            return sInstance;
        }

        /// <summary>
        /// 设置当前的手机，null 表示手机已拔出
        /// </summary>
        public void SetMobile(Mobile mobile)
        {
            mMobile = mobile;
        }
    }
}
