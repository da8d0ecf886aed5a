/*
 * Installs the phone driver package and checks whether its support library can be found. install
 * asks WebDataProvider for the driver record of the fixed model name. It copies the download path,
 * file name, URL and lowercased hash into the inherited fields, then hands over to the base
 * EXEDriverInstaller flow. The excuteCommand override runs installers from the unpacked folder one
 * at a time, choosing files by the mPlugs flag. testDriverInstalled reads the InstallDir registry
 * value and either returns true or extends this process's Path and returns false.
 */
using System;
using System.Collections.Generic;
using AssistantDataProvider;
using Tools;
using System.Threading;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;

namespace USB
{
    /// <summary>
    /// Iphone 공통 드라이버 설치 처리
    /// </summary>
    public class IphoneDriverInstaller : EXEDriverInstaller
    {
        public const string IPHONE_MODELNAME = "iPhone";
        private const string ITUNES_MOBILE_DEVICE_DLL_NAME = "iTunesMobileDevice.dll";
        /// <summary>
        /// Set by isActiveSyncReady from the InstallDir registry value, together with
        /// mItunesDirInfo; both are overwritten on every call.
        /// </summary>
        private FileInfo mAppleMobileDeviceSupportDllFileInfo;
        private DirectoryInfo mItunesDirInfo;
        /// <summary>
        /// 설치범위 플래그
        /// </summary>
        private INSTALL_PLUGS mPlugs = INSTALL_PLUGS.BOTH;

        /// <summary>
        /// Keeps only the requested scope; the download details are filled in later by install.
        /// </summary>
        public IphoneDriverInstaller(INSTALL_PLUGS install_plugs)
        {
            mName = "iPhone Driver";
            mPlugs = install_plugs;
        }

        /// <summary>
        /// The scope is forced to BOTH, so every file in the unpacked folder is run.
        /// </summary>
        public IphoneDriverInstaller(PhoneInfo phoneInfo)
            : base(phoneInfo)
        {
            mPlugs = INSTALL_PLUGS.BOTH;
        }

        /// <summary>
        /// 서버로부터 받아온 폰정보로 설치에 필요한 정보 설정
        /// </summary>
        /// <param name="m"></param>
        private void InitalInfoWithPhoneInfo(PhoneInfo m)
        {
            mDownloadedPath =m.driverInfo.DRIVER_RELATIVE_PATH;
            mFileName = m.driverInfo.DRIVER_EXE_NAME;
            mDownloadUrl =m.driverInfo.DRIVER_DL_ADDR;
            mMD5 =m.driverInfo.DRIVER_MD5_VALUE.ToLower();
        }

        /// <summary>
        /// 드라이버 설치 실행 - 서버로부터 파라미터 받아와서 변수 설정 후 실행
        /// </summary>
        protected override void install()
        {
            // The empty first argument and the fixed model name request the generic driver record;
            // null and the two sentinel instances, compared by reference, all count as
            // unavailable.
            PhoneInfo m = WebDataProvider.GetInstance().getPhoneInfo("", IPHONE_MODELNAME);
            if (m != null && m != PhoneInfo.NOT_SUPPORTED_PHONEINFO && m != PhoneInfo.EXCEPTION_PHONEINFO)
            {
                InitalInfoWithPhoneInfo(m);
                base.install();
            }
            else
            {
                // Reports failure without downloading or running anything.
                this.onInstallFinished(mName, false);
            }
        }

        /// <summary>
        /// 설치명령 실행
        /// </summary>
        /// <returns></returns>
        protected override bool excuteCommand()
        {
            try
            {
                // GetFiles lists only the top-level files of the unpack folder, and the loops
                // below run them in the order it returns.
                DirectoryInfo d = new DirectoryInfo(mUnzipPath + "\\");
                FileInfo[] fs = d.GetFiles();
                FileInfo[] fs1 = new FileInfo[2];
                if (fs.Length >= 2 &&
                    fs[0].Name.ToLower().CompareTo(this.mFileName.ToLower()) == 0)//이름이 같은 경우만...
                {
                    fs1[0] = fs[0];//adsi_12_2_32.msi
                    fs1[1] = fs[1];//adsi_12_2_32_64.msi
                }
                for (int i = 0; i < fs.Length; i++)
                {
                    // BOTH runs every file in the folder, whatever its name.
                    if (mPlugs == INSTALL_PLUGS.BOTH)
                    {
                        Logger.Logger.GetLogger(this).Info("Install : " + fs[i].Name);
                        string TempPath = Path.Combine(Path.GetTempPath(), fs[i].Name);
                        mPath = fs[i].DirectoryName + "\\" + fs[i].Name;

                        // File.Copy without the overwrite flag throws if the target exists, so a
                        // temp copy left from an earlier run is deleted first.
                        if (File.Exists(TempPath)) File.Delete(TempPath);
                        File.Copy(mPath, TempPath);
                        ProcessStartInfo startInfo = new ProcessStartInfo(TempPath);
                        Logger.Logger.GetLogger(this).Info("Install : " + TempPath);
                        // Each file is launched from its temp copy with /qb, and the loop polls
                        // every 500 ms until that process exits, so the installers run strictly
                        // one after another.
                        startInfo.Arguments = "/qb";
                        Process ps = System.Diagnostics.Process.Start(startInfo);
                        while (!ps.HasExited)
                        {
                            Thread.Sleep(500);
                        }
                    }
                }
                foreach (FileInfo f in fs)
                {
                    // APPLICATIONSUPPORT runs every file except the one named mFileName, compared
                    // case-insensitively; MSI runs only that file; with BOTH this loop does
                    // nothing.
                    if (mPlugs == INSTALL_PLUGS.APPLICATIONSUPPORT)
                    {
                        if (f.Name.ToLower().CompareTo(this.mFileName.ToLower()) != 0)
                        {
                            Logger.Logger.GetLogger(this).Info("Install Depend On File : " + f.Name);
                            string TempPath = Path.Combine(Path.GetTempPath(), f.Name);
                            mPath = f.DirectoryName + "\\" + f.Name;

                            if (File.Exists(TempPath)) File.Delete(TempPath);
                            File.Copy(mPath, TempPath);
                            ProcessStartInfo startInfo = new ProcessStartInfo(TempPath);
                            Logger.Logger.GetLogger(this).Info("Install : " + TempPath);
                            startInfo.Arguments = "/qb";
                            Process ps = System.Diagnostics.Process.Start(startInfo);
                            while (!ps.HasExited)
                            {
                                Thread.Sleep(500);
                            }
                        }
                    }
                    else if (mPlugs == INSTALL_PLUGS.MSI)
                    {
                        if (f.Name.ToLower().CompareTo(this.mFileName.ToLower()) == 0)
                        {
                            Logger.Logger.GetLogger(this).Info("Install msi File : " + f.Name);
                            string TempPath = Path.Combine(Path.GetTempPath(), f.Name);
                            mPath = f.DirectoryName + "\\" + f.Name;

                            if (File.Exists(TempPath)) File.Delete(TempPath);
                            File.Copy(mPath, TempPath);
                            ProcessStartInfo startInfo = new ProcessStartInfo(TempPath);
                            Logger.Logger.GetLogger(this).Info("Install : " + TempPath);
                            startInfo.Arguments = "/qb";
                            Process ps = System.Diagnostics.Process.Start(startInfo);
                            while (!ps.HasExited)
                            {
                                Thread.Sleep(500);
                            }
                        }
                    }
                }
                // True means no step threw, even when no file matched the chosen scope.
                return true;
            }
            catch (Exception)
            {
                
                // Any exception, such as a missing folder or a failed copy, stops the run;
                // installers that already ran are not undone.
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
            try
            {
                // Registry.GetValue returns null when the key is missing, so ToString throws and
                // the method returns false; when only the InstallDir value is missing, the default
                // name is used, resolved against the current directory.
                mAppleMobileDeviceSupportDllFileInfo = new FileInfo(Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Apple Inc.\Apple Application Support", "InstallDir", "iTunes.exe").ToString());
                mItunesDirInfo = new DirectoryInfo(Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Apple Inc.\Apple Application Support", "InstallDir", Environment.CurrentDirectory).ToString());
            }
            catch (Exception)
            {
                return false;
            }

            String tempPath = mAppleMobileDeviceSupportDllFileInfo.DirectoryName;
            // A path that is not an existing file takes the fallback branch: it looks for
            // ITUNES_MOBILE_DEVICE_DLL_NAME in the common program files subfolder and otherwise
            // uses a fixed folder under Program Files.
            if (!mAppleMobileDeviceSupportDllFileInfo.Exists)
            {
                tempPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + "\\Apple Inc.\\Apple Application Support\\";
                if(!File.Exists(tempPath+ITUNES_MOBILE_DEVICE_DLL_NAME)){
                    tempPath = "C:\\Program Files\\Common Files\\Apple\\Mobile Device Support\\";
                }                

                // SetEnvironmentVariable changes only this process's Path, not the system setting,
                // and the method still returns false after extending it.
                Environment.SetEnvironmentVariable("Path", string.Join("", new String[]{ Environment.GetEnvironmentVariable("Path") , tempPath,mItunesDirInfo.FullName}));
            }
            else
            {
                return true;
            }
            return false;
        }
    }
}
