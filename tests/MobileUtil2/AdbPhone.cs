using System;
using System.IO;
using System.IO.Compression;
using Adb;
using MobileConnector;
using MobileUtil2;
using Tests.Adb;
using Xunit;

namespace Tests.MobileUtil2
{
    /// <summary>
    /// An AndroidMobile connected through the legacy connector (AdbConnector), as AdbSentry joins
    /// them, to the adb stand-in's phone with the helper app on it.
    /// </summary>
    internal sealed class AdbPhone : IDisposable
    {
        private const string HELPER = "com.velrinix.daemon";

        private readonly int mAdbPort = AdbClient.AdbPort;

        public AdbPhone()
        {
            Phone = new TestPhone("device");
            File.AppendAllText(Path.Combine(Phone.Dir, "packages.txt"), HELPER + " /data/app/" + HELPER + "-1/base.apk user 1.0\n");
            AdbClient.AdbPort = Phone.Port;
            Mobile = new AndroidMobile(new AdbConnector(null, new AdbDevice(TestPhone.Serial, AdbDevice.DeviceState.ONLINE), null, HELPER));
            bool isConnected = false;
            Mobile.PhoneConnected += (sender, e) => isConnected = true;
            Mobile.connect();
            Assert.True(TestPhone.WaitFor(() => isConnected));
        }

        public TestPhone Phone { get; private set; }

        public AndroidMobile Mobile { get; private set; }

        /// <summary>
        /// An APK of the stand-in's kind: a zip holding AndroidManifest.txt.
        /// </summary>
        public string MakeApk(string package)
        {
            string apk = Path.Combine(Phone.Dir, package + ".apk");
            using (ZipArchive zip = new ZipArchive(File.Create(apk), ZipArchiveMode.Create))
            using (StreamWriter writer = new StreamWriter(zip.CreateEntry("AndroidManifest.txt").Open()))
            {
                writer.Write("package=" + package + "\nversionName=2.0\n");
            }
            return apk;
        }

        public void Dispose()
        {
            Mobile.disconnect();
            AdbClient.AdbPort = mAdbPort;
            Phone.Dispose();
        }
    }
}
