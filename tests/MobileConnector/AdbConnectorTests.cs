using System;
using System.IO;
using System.Threading;
using Adb;
using MobileConnector;
using Tests.Adb;
using Xunit;

namespace Tests.MobileConnector
{
    /// <summary>
    /// The legacy connector (AdbConnector) against the adb stand-in: it starts the phone helper app
    /// and then reads the phone's description on its worker thread. The adb port is static, so
    /// these run one at a time.
    /// </summary>
    [Collection("AdbServer")]
    public class AdbConnectorTests
    {
        private const string HELPER = "com.velrinix.daemon";

        /// <summary>
        /// Runs the connector until it reports; gives the success or the failure args.
        /// </summary>
        private static EventArgs Connect(TestPhone phone)
        {
            int adbPort = AdbClient.AdbPort;
            AdbClient.AdbPort = phone.Port;
            try
            {
                EventArgs result = null;
                ManualResetEvent done = new ManualResetEvent(false);
                AdbConnector connector = new AdbConnector(null, new AdbDevice(TestPhone.Serial, AdbDevice.DeviceState.ONLINE), null, HELPER);
                connector.ConnectSucceeded += (sender, args) => { result = args; done.Set(); };
                connector.ConnectFailed += (sender, args) => { result = args; done.Set(); };
                connector.Start("start");
                Assert.True(done.WaitOne(10000));
                return result;
            }
            finally
            {
                AdbClient.AdbPort = adbPort;
            }
        }

        [Fact]
        public void PhoneWithoutTheHelperAppFailsWithTheDaemonMessage()
        {
            using (TestPhone phone = new TestPhone("device"))
            {
                ConnectFailedArgs failed = Assert.IsType<ConnectFailedArgs>(Connect(phone));

                Assert.Equal(iaxXwRUNtdO6xibPF3.ResourceStrings.huSYDXc41p(18), failed.Message);
                Assert.DoesNotContain(HELPER, File.ReadAllText(Path.Combine(phone.Dir, "packages.txt")));
            }
        }

        [Fact]
        public void PhoneWithTheHelperAppConnectsWithItsDescription()
        {
            using (TestPhone phone = new TestPhone("device"))
            {
                File.AppendAllText(Path.Combine(phone.Dir, "packages.txt"), HELPER + " /data/app/" + HELPER + "-1/base.apk user 1.0\n");

                ConnectSucceededArgs connected = Assert.IsType<ConnectSucceededArgs>(Connect(phone));

                Assert.Equal("Velrinix V1", connected.PhoneDescription.ModelName);
                Assert.Equal("5.1", connected.PhoneDescription.OsVersion);
                Assert.Equal(TestPhone.Serial, connected.PhoneDescription.MobileInstId);
                Assert.Equal("861234567890123", connected.PhoneDescription.Imei);
                Assert.Null(connected.PhoneInfo);
            }
        }
    }
}
