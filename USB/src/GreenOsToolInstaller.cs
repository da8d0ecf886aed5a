using System;
using WebDataType;

namespace USB
{
    /// <summary>
    /// Green OS Tool 설치 클래스
    /// </summary>
    public class GreenOsToolInstaller:Installer
    {
        public GreenOsToolInstaller(PcToolInfo pcToolInfo)
        {
            mDownloadedPath = pcToolInfo.TOOL_RELATIVE_PATH;
            mFileName = pcToolInfo.TOOL_EXE_NAME;
            mName = pcToolInfo.TOOL_NAME;
            mDownloadUrl = pcToolInfo.TOOL_DL_ADDR;
            // Stored in lowercase, whatever case the tool info supplies.
            mMD5 = pcToolInfo.TOOL_FILE_MD5_VALUE.ToLower();
        }

        /// <summary>
        /// Green Os Tool 은 설치작업이 필요 없으므로 함수를 오버라이트 하여
        /// 설치완료만 알리고 있음
        /// </summary>
        protected override void installAction()
        {
            // With no listener set, the finish report is simply dropped.
            if (mListener != null)
            {
                mListener.onInstallFinished(mName, true);
            }
        }

        /// <summary>
        /// Green Os Tool 은 실행명령이 필요 없으므로 사용하지 않음
        /// </summary>
        /// <returns></returns>
        protected override bool excuteCommand()
        {
            // Never fails, since there is nothing to run.
            return true;
        }
    }
}
