using System;
using System.Collections.Generic;
using Adb;
using MobileManagerUtil;
using MobileUtil2;
using NewAndroidConnectionGui;
using Tests.Adb;
using Tests.MobileSentry;
using USB;
using WindowsDevices;
using Xunit;

namespace Tests.MobileManagerUtil
{
    /// <summary>
    /// A phone plugged into the adb and Windows device stand-ins while the manager runs, handled as
    /// the program does: the connection wizard is started on TCPConnected, the phone read on
    /// MobileAdd. The connected phone is looked up in the local phone data, whose singletons keep
    /// the paths of the first user, so these share the fixture of the AssistantDataProvider tests.
    /// </summary>
    [Collection("AssistantDataProvider")]
    public class MobileManagerTests
    {
        [Fact]
        public void PluggedPhoneIsConnectedAndAnnouncedAndItsUnplugToo()
        {
            SearchClient.Detector();
            int adbPort = AdbClient.AdbPort;
            List<string> events = new List<string>();
            List<object> senders = new List<object>();
            Mobile added = null;
            Mobile removed = null;
            using (TestPhone phone = new TestPhone("none"))
            {
                global::NewAdbDeviceWatcher.NewAdbDeviceWatcher.RedefineAdbPort(phone.Port);
                USBClient.GetInstance().update();
                HtmlConnectionWizard.GetInstance().CallJSMethedHandler = (method, data) => { };
                MobileManager manager = MobileManager.getInstance();
                manager.TCPConnected += (sender, e) =>
                {
                    events.Add("TCPConnected");
                    senders.Add(sender);
                    HtmlConnectionWizard.GetInstance().StartConnectionWizard(((MobileEventArgs)e).Mobile);
                };
                manager.MobileAdd += (sender, e) =>
                {
                    events.Add("MobileAdd");
                    senders.Add(sender);
                    added = ((MobileEventArgs)e).Mobile;
                };
                manager.MobileRemove += (sender, e) =>
                {
                    events.Add("MobileRemove");
                    senders.Add(sender);
                    removed = ((MobileEventArgs)e).Mobile;
                };
                try
                {
                    PluggedPhones.Dirs = new List<string> { phone.Dir };
                    phone.SetState("device");
                    USBClient.GetInstance().update();

                    Assert.True(TestPhone.WaitFor(() => added != null));
                    VelrinixMobileInfo info = new VelrinixMobileInfo();
                    info.SetCurrentMobile(added);
                    Assert.IsType<AndroidMobile>(added);
                    Assert.Equal(VelrinixMobileInfo.OsTypes.ANDROIDMOBILE, info.OsType);
                    Assert.Equal("Velrinix V1", info.ModelName);
                    Assert.Equal("Velrinix", info.VendorName);
                    Assert.Equal("861234567890123", info.Imei);
                    Assert.Equal("5.1", info.OsVersion);
                    Assert.True(info.MemoryTotalSize > 0 && info.SdTotalSize > 0);
                    Assert.Equal(85, info.BatteryInfo.Level);

                    phone.SetState("none");
                    USBClient.GetInstance().update();

                    Assert.True(TestPhone.WaitFor(() => removed != null));
                    Assert.Same(added, removed);
                    Assert.Equal(new[] { "TCPConnected", "MobileAdd", "MobileRemove" }, events);
                    Assert.All(senders, sender => Assert.Same(manager, sender));
                }
                finally
                {
                    AndroidMobileManager.getInstance().SetMoibleSentry(MOBILE_SENTRY.DonothingAndExit);
                    manager.destroy();
                    PluggedPhones.Dirs = new List<string>();
                    USBClient.GetInstance().update();
                    AdbClient.AdbPort = adbPort;
                }
            }
        }
    }
}
