/*
 * Installs the driver package for the fixed model name and detects an installed driver through the
 * registry. install fetches the driver record from WebDataProvider, fills the inherited download
 * fields, and defers to the base EXEDriverInstaller flow; without a usable record it reports
 * failure at once. excuteCommand moves the downloaded file to a new name and launches it without
 * waiting. testDriverInstalled scans the device entries under a fixed PnpResources key.
 */
using System;
using AssistantDataProvider;
using System.IO;
using System.Diagnostics;
using Microsoft.Win32;
using Tools;


namespace USB
{
    /// <summary>
    /// Symbian 공통 드라이버 설치 처리
    /// </summary>
    public class SymbianDriverInstaller : EXEDriverInstaller
    {
        public const string SYMBIAN_MODELNAME = "SymBianMobile";

        public SymbianDriverInstaller()
        {
            mName = "Symbian Driver";
        }

        public SymbianDriverInstaller(PhoneInfo phoneInfo)
            : base(phoneInfo)
        {
        }

        /// <summary>
        /// 서버로부터 받아온 폰정보로 설치에 필요한 정보 설정
        /// </summary>
        /// <param name="m"></param>
        private void InitalInfoWithPhoneInfo(PhoneInfo m)
        {
            mDownloadedPath = m.driverInfo.DRIVER_RELATIVE_PATH;
            mFileName = m.driverInfo.DRIVER_EXE_NAME;
            mDownloadUrl = m.driverInfo.DRIVER_DL_ADDR;
            mMD5 = m.driverInfo.DRIVER_MD5_VALUE.ToLower();
        }

        /// <summary>
        /// 드라이버 설치 실행 - 서버로부터 파라미터 받아와서 변수 설정 후 실행
        /// </summary>
        protected override void install()
        {
            // Null and the two sentinel records, compared by reference, all lead to a failure
            // report without any download.
            PhoneInfo m = WebDataProvider.GetInstance().getPhoneInfo("", SYMBIAN_MODELNAME);
            if (m != null && m != PhoneInfo.NOT_SUPPORTED_PHONEINFO && m != PhoneInfo.EXCEPTION_PHONEINFO)
            {
                InitalInfoWithPhoneInfo(m);
                base.install();
            }
            else
            {
                this.onInstallFinished(mName, false);
            }
        }

        /// <summary>
        /// 설치명령 실행
        /// </summary>
        /// <returns></returns>
        protected override bool excuteCommand()
        {
            try {
                // The new name is the getNowString value plus the extension taken from mPath,
                // placed under the path getCurrentDiskPath returns.
                string PlatDepPath = Path.Combine(CommonHelper.getCurrentDiskPath(), (CommonHelper.getNowString() + CommonHelper.getPostfixWithDot(this.mPath)));
                if (File.Exists(PlatDepPath)) File.Delete(PlatDepPath);
                // The file is moved, not copied, so it is gone from mPath afterwards; an existing
                // target is deleted first because File.Move fails when the target exists.
                File.Move(this.mPath, PlatDepPath);
                ProcessStartInfo startInfo = new ProcessStartInfo(PlatDepPath);
               
                Process s = System.Diagnostics.Process.Start(startInfo);
                // Returns as soon as the process has started; the installer's own result is not
                // awaited.
                return true;
               
                
            }
            catch {
                return false;
            }
        }

        /// <summary>
        /// 드라이버가 설치되어있는지 실제 적용 여부 테스트
        /// </summary>
        /// <returns></returns>
        protected override bool testDriverInstalled()
        {
            return isActiveSyncReady();
        }

        /// <summary>
        /// ActiveSync Driver가 설치되어있는지 확인
        /// </summary>
        /// <returns>설치된 경우 true, 그렇지 않은 경우 false</returns>
        public bool isActiveSyncReady()
        {
            // A missing key gives null and the method falls through to false; the using blocks
            // dispose each opened key.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Setup\PnpResources\{6BDD1FC6-810F-11D0-BEC7-08002BE2092F}"))
            {
                if (key != null)
                {
                    string[] names = key.GetSubKeyNames();
                    foreach (string s in names)
                    {
                        using (RegistryKey key2 = key.OpenSubKey(s))
                        {
                            if (key2 != null)
                            {
                                string deviceDesc = key2.GetValue("DeviceDesc", "").ToString();
                                deviceDesc = deviceDesc.Trim();
                                // Only an exact match after trimming counts; the two accepted
                                // strings differ only by a space or an underscore in the string
                                // name, and the first matching subkey ends the scan.
                                if (deviceDesc == "@%SystemRoot%\\inf\\wcesvc.inf,%WCESVC STRING%;Windows CE Services" ||
                                    deviceDesc == "@%SystemRoot%\\inf\\wcesvc.inf,%WCESVC_STRING%;Windows CE Services")
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }
    }
}
