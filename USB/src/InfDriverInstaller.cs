/*
 * Installs an INF package through DriverUtil for the phone's hardware ID, using the mPath that
 * Installer.installAction prepared. It reports success when DriverUtil then finds a driver for
 * that ID, and any exception counts as failure.
 */
using System;
using USBUtil;

namespace USB
{
    public class InfDriverInstaller : Installer
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public InfDriverInstaller(AssistantDataProvider.PhoneInfo phoneInfo)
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
                DriverUtil.installDriverFromInf(mPath, this.PhoneInfo.mobileInfo.HID);
                return null != DriverUtil.isDriverInstalled(this.PhoneInfo.mobileInfo.HID);
            }
            catch
            {
                return false;
            }
        }
    }
}
