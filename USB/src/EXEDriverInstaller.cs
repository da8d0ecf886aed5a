/*
 * Installs an executable driver. It copies the prepared driver folder into a new folder named by
 * CommonHelper.getNowString under getCurrentDiskPath, renames the executable, and runs it and
 * waits. Then it removes the copy and checks whether a driver now exists for the phone's hardware
 * ID.
 */
using System;
using System.IO;
using System.Diagnostics;
using Tools;
using USBUtil;

namespace USB
{
    public class EXEDriverInstaller : Installer
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public EXEDriverInstaller()
        {

        }

        /// <summary>
        /// The MD5 is lowercased to match lowercase hex digests, and a null MD5 makes this
        /// constructor throw.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public EXEDriverInstaller(AssistantDataProvider.PhoneInfo phoneInfo)
        {
            this.mDownloadedPath = phoneInfo.driverInfo.DRIVER_RELATIVE_PATH;
            this.mFileName = phoneInfo.driverInfo.DRIVER_EXE_NAME;
            this.mName = phoneInfo.driverInfo.DRIVER_NAME;
            this.mDownloadUrl = phoneInfo.driverInfo.DRIVER_DL_ADDR;
            this.mMD5 = phoneInfo.driverInfo.DRIVER_MD5_VALUE.ToLower();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override bool excuteCommand()
        {

            try
            {
                // mLastDirPath must already name the extracted driver folder, which
                // Installer.installAction sets first. The non-recursive Delete throws on a folder
                // with content, and like every exception here that gives false.
                string driverTempDir = System.IO.Path.Combine(CommonHelper.getCurrentDiskPath(), CommonHelper.getNowString());
                if (System.IO.Directory.Exists(driverTempDir))
                {
                    System.IO.Directory.Delete(driverTempDir);
                }

                CommonHelper.copyDirectory(new DirectoryInfo(mLastDirPath), new DirectoryInfo(driverTempDir));

                mPath = Path.Combine(driverTempDir, mFileName);
                //将可执行文件重命名为英文字母，然后执行，避免因为中文问题导致驱动安装失败。
                string newFileName = Path.Combine(driverTempDir, CommonHelper.getNowString() + CommonHelper.getPostfixWithDot(mFileName));
                System.IO.File.Move(mPath, newFileName);


                ProcessStartInfo info = new ProcessStartInfo(newFileName);
                Process start = Process.Start(info);
                start.WaitForExit();

                // A cleanup failure is ignored so it cannot turn a finished install into a
                // failure.
                try
                {
                    Directory.Delete(driverTempDir, true);
                }
                catch
                {

                }

                return testDriverInstalled();
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Devices are re-enumerated first so a newly installed driver is seen, and any non-null
        /// result for the HID counts as installed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected virtual bool testDriverInstalled()
        {
            DriverUtil.refrush();
            return null != DriverUtil.isDriverInstalled(this.PhoneInfo.mobileInfo.HID);
        }
    }
}
