// Stand-in for the iPhone component manager (IphoneComponent), which downloads Apple's device
// driver and support components and installs them on Windows. Here the iPhone stand-in needs no
// driver: Start reports a download that is at once complete (start, progress 100, finished, each
// with Succeed). InstallPlatform starts Apple's Windows installer (msiexec with the Apple Mobile
// Device Support package), which cannot start here: the install is reported as not begun (Failed).
// Each step is written to the log.
using System;
using System.ComponentModel;
using System.Diagnostics;

namespace IphoneComponent
{
    /// <summary>
    /// The iPhone component download and driver install.
    /// </summary>
    public class IphoneDriverManager
    {
        private static readonly IphoneDriverManager mInstance = new IphoneDriverManager();

        public static IphoneDriverManager GetInstance()
        {
            return mInstance;
        }

        public event EventHandler<DownloadIphoneComponentArgs> DownloadIphoneComponentStart;

        public event EventHandler<DownloadIphoneComponentArgs> DownloadIphoneComponentProgress;

        public event EventHandler<DownloadIphoneComponentArgs> DownloadIphoneComponentFinished;

        public event EventHandler<InstallingIphoneDriverArgs> BeginInstallingIphoneDriver;

        public event EventHandler<InstallingIphoneDriverArgs> EndInstallingIphoneDriver;

        /// <summary>
        /// Downloads the components: nothing to download here.
        /// </summary>
        public void Start()
        {
            Logger.Logger.GetLogger(this).Info("iPhone components: nothing to download");
            DownloadIphoneComponentStart?.Invoke(this, new DownloadIphoneComponentArgs(DownloadIphoneDriverResult.Succeed, 0));
            DownloadIphoneComponentProgress?.Invoke(this, new DownloadIphoneComponentArgs(DownloadIphoneDriverResult.Succeed, 100));
            DownloadIphoneComponentFinished?.Invoke(this, new DownloadIphoneComponentArgs(DownloadIphoneDriverResult.Succeed, 100));
        }

        /// <summary>
        /// Stops the download.
        /// </summary>
        public void Stop()
        {
            Logger.Logger.GetLogger(this).Info("iPhone components: stop");
        }

        /// <summary>
        /// Installs (or reinstalls) the driver with Apple's Windows installer; when the installer
        /// does not start, the install has not begun (Failed) and does not end.
        /// </summary>
        public void InstallPlatform(bool isInstall)
        {
            Logger.Logger.GetLogger(this).Info("iPhone driver: install " + isInstall);
            try
            {
                Process installer = Process.Start(new ProcessStartInfo("msiexec.exe", (isInstall ? "/i" : "/fa") + " AppleMobileDeviceSupport64.msi /qn") { UseShellExecute = false });
                BeginInstallingIphoneDriver?.Invoke(this, new InstallingIphoneDriverArgs(InstallingIphoneDriverResult.Succeed));
                installer.WaitForExit();
                EndInstallingIphoneDriver?.Invoke(this, new InstallingIphoneDriverArgs(installer.ExitCode == 0 ? InstallingIphoneDriverResult.Succeed : InstallingIphoneDriverResult.Failed));
            }
            catch (Win32Exception e)
            {
                Logger.Logger.GetLogger(this).Error("iPhone driver: the Windows installer msiexec does not start", e);
                BeginInstallingIphoneDriver?.Invoke(this, new InstallingIphoneDriverArgs(InstallingIphoneDriverResult.Failed));
            }
        }
    }

    public enum DownloadIphoneDriverResult
    {
        Succeed,
        Failed
    }

    public enum InstallingIphoneDriverResult
    {
        Succeed,
        Failed
    }

    public class DownloadIphoneComponentArgs : EventArgs
    {
        public DownloadIphoneComponentArgs(DownloadIphoneDriverResult result, int progress)
        {
            DownloadIphoneDriverResult = result;
            Progress = progress;
        }

        public DownloadIphoneDriverResult DownloadIphoneDriverResult { get; private set; }

        public int Progress { get; private set; }
    }

    public class InstallingIphoneDriverArgs : EventArgs
    {
        public InstallingIphoneDriverArgs(InstallingIphoneDriverResult result)
        {
            InstallingPhoneDriverResult = result;
        }

        public InstallingIphoneDriverResult InstallingPhoneDriverResult { get; private set; }
    }
}
