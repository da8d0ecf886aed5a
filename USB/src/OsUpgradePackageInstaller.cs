using System;
using WebDataType;

namespace USB
{
    /// <summary>
    /// OS Upgrade Package Installer 설치 클래스
    /// </summary>
    public class OsUpgradePackageInstaller:Installer
    {
        public OsUpgradePackageInstaller(UpgradePackageInfo package)
        {
            mDownloadedPath = package.PG_RELATIVE_PATH;
            mFileName = package.PG_EXE_NAME;
            mName = package.PG_NAME;
            mDownloadUrl = package.PG_DL_ADDR;
            // Stored in lowercase, whatever case the package info supplies.
            mMD5 = package.PG_FILE_MD5_VALUE.ToLower();
        }

        /// <summary>
        /// OS Upgrade Package Installer 은 설치작업이 필요 없으므로 함수를 오버라이트 하여
        /// 설치완료만 알리고 있음
        /// </summary>
        protected override void installAction()
        {
            // Success is always reported; with no listener set, nothing is reported at all.
            if (mListener != null)
            {
                mListener.onInstallFinished(mName, true);
            }
        }

        /// <summary>
        /// OS Upgrade Package Installer 은 실행명령이 필요 없으므로 사용하지 않음
        /// </summary>
        /// <returns></returns>
        protected override bool excuteCommand()
        {
            // Always succeeds, since nothing is run.
            return true;
        }
    }
}
