using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using MobileSentry;
using Tests.AssistantDataProvider;
using Tests.USB;
using Tools;
using USB;
using Xunit;

namespace Tests.MobileSentry
{
    /// <summary>
    /// The report of how long a phone stayed plugged in, which a SEARCH client sends to the web
    /// server stand-in of the AssistantDataProvider fixture.
    /// </summary>
    [Collection("AssistantDataProvider")]
    public class ConnectedCountTests
    {
        private static readonly FieldInfo sConnectedList = typeof(ConnectedCountManager).GetField("_connectedList", BindingFlags.NonPublic | BindingFlags.Instance);

        private static readonly FieldInfo sConnectedTime = typeof(ConnectedCount).GetField("_connectedTime", BindingFlags.NonPublic | BindingFlags.Instance);

        private readonly ServerFixture mFixture;

        public ConnectedCountTests(ServerFixture fixture)
        {
            mFixture = fixture;
        }

        /// <summary>
        /// A stay shorter than 30 s is not reported; one of 30 s or more is, with the machine, the
        /// user, the phone's USB id and the plug and unplug times. The code takes the plug time
        /// from the clock when the phone is plugged, so the test sets it 31 s back by reflection
        /// rather than wait.
        /// </summary>
        [Fact]
        public void StayOfHalfAMinuteIsReported()
        {
            DetectDeviceType detector = SearchClient.Detector();
            string host = ConnectedCount.ConnectedCountHost;
            bool isOpen = GlobalConfig.OpenConnectedCount;
            ConnectedCount.ConnectedCountHost = mFixture.Server.BaseUrl.TrimEnd('/');
            GlobalConfig.OpenConnectedCount = true;
            MonitorInfo.GetInstance().UserId = "staff01";
            string file = mFixture.Server.DataFile("connected.csv");
            File.Delete(file);
            USBClient.GetInstance().update();
            detector.Start();
            try
            {
                using (UsbPhone phone = new UsbPhone("device"))
                {
                    USBClient.GetInstance().update();
                    phone.SetState("none");
                    USBClient.GetInstance().update();

                    phone.SetState("device");
                    USBClient.GetInstance().update();
                    ConnectedCount count = ((List<ConnectedCount>)sConnectedList.GetValue(ConnectedCountManager.Instance)).Find(c => c.UsbId == UsbPhone.UsbId);
                    sConnectedTime.SetValue(count, DateTime.Now.AddSeconds(-31));
                    phone.SetState("none");
                    USBClient.GetInstance().update();

                    ServerFixture.WaitUntil(() => File.Exists(file) && File.ReadAllLines(file).Length > 1);
                    string[] lines = File.ReadAllLines(file);
                    Assert.Equal(2, lines.Length);
                    string[] cells = lines[1].Split(',');
                    Assert.Equal(MonitorInfo.GetInstance().DeviceId, cells[0]);
                    Assert.Equal(MonitorInfo.GetInstance().MacAddress, cells[1]);
                    Assert.Equal("staff01", cells[2]);
                    Assert.Equal(UsbPhone.UsbId, cells[5]);
                    TimeSpan stay = DateTime.ParseExact(cells[7], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
                        - DateTime.ParseExact(cells[6], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                    Assert.InRange(stay.TotalSeconds, 30, 33);
                }
            }
            finally
            {
                detector.Stop();
                ConnectedCount.ConnectedCountHost = host;
                GlobalConfig.OpenConnectedCount = isOpen;
                MonitorInfo.GetInstance().UserId = null;
                USBClient.GetInstance().update();
            }
        }
    }
}
