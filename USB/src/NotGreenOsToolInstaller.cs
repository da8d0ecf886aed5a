using System;
using System.IO;
using Tools;
using System.Diagnostics;
using USBUtil;
using WebDataType;

namespace USB
{
    /// <summary>
    /// Non Green OS Tool 설치 클래스
    /// </summary>
    public class NotGreenOsToolInstaller:Installer
    {
        //툴ID
        string mToolId;
        //프로세스 이름
        string mProcessName;

        public NotGreenOsToolInstaller(PcToolInfo pcToolInfo)
        {
            mDownloadedPath = pcToolInfo.TOOL_RELATIVE_PATH;
            mFileName = pcToolInfo.TOOL_EXE_NAME;
            mName = pcToolInfo.TOOL_NAME;
            mDownloadUrl = pcToolInfo.TOOL_DL_ADDR;
            mMD5 = pcToolInfo.TOOL_FILE_MD5_VALUE.ToLower();
            mToolId = pcToolInfo.TOOL_ID;
            mProcessName = pcToolInfo.TOOL_PROCESS_NAME;
        }

        protected override void installAction()
        {
#if otf
            return;
#endif
            bool result = false;
            if (this.mListener != null)
            {
                this.mListener.onInstallStart(this.mName);
            }
            int index = mDownloadedPath.LastIndexOf(".zip");
            if (index > 0)
            {
                String unzippedDirpath = mDownloadedPath.Substring(0, index);
                bool isUnzipFinished = false;
                if (Directory.Exists(unzippedDirpath))
                {
                    isUnzipFinished = true;
                }
                else if (CommonHelper.unzipAsDir(mDownloadedPath, unzippedDirpath))
                {
                    isUnzipFinished = true;
                }
                if (isUnzipFinished)
                {
                    mPath = Path.Combine(unzippedDirpath, this.mFileName);
                    result = excuteCommand();
                }
            }
            else
            {
                mPath = mDownloadedPath;
                result = excuteCommand();
            }
            if (this.mListener != null)
            {
                if (result)
                {
                    this.mListener.onInstallFinished(this.mName, true);
                }
                else
                {
                    this.mListener.onInstallFinished(this.mName, false);
                }
            }
        }

        /// <summary>
        /// OS Tool 설치명령 실행
        /// </summary>
        /// <returns></returns>
        protected override bool excuteCommand()
        {
            try
            {
                String dest = Path.Combine(CommonHelper.getCurrentDiskPath(), CommonHelper.getNowString() + CommonHelper.getPostfixWithDot(mPath));
                if (File.Exists(dest))
                {
                    File.Delete(dest);
                }
                File.Copy(this.mPath, dest);
                ProcessStartInfo startInfo = new ProcessStartInfo(dest);
               
                Process s = System.Diagnostics.Process.Start(startInfo);
                s.WaitForExit();
                try
                {
                    File.Delete(dest);
                }
                catch
                {
                    return false;
                }
                
                return true;
               
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 프로세스를 판단하여 툴 설치가 필요 없을 경우 적용 여부 테스트
        /// (코드내용으로는 설치경로가 없을 경우 설치를 실행하도록 되여있음)
        /// </summary>
        /// <returns></returns>
        public bool isNeedToInstall()
        {            
            return OsToolUtil.getProgramInstallPath(this.mProcessName) == "";
        }
    }
}
