using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Adb;
using iPhoneDevice;
using MobileBaseLib;
using MobileConnector;
using MobileManagerUtil;
using MobileUtil2;
using NewAndroidConnectionGui;
using Tests.Adb;
using Tests.MobileSentry;
using Tools;
using USB;
using WindowsDevices;
using Xunit;

namespace Tests.MobileUtil2
{
    /// <summary>
    /// The iPhone phone object against the iPhone stand-in. A connected iPhone is looked up in the
    /// local phone data, whose singletons keep the paths of the first user, so these share the
    /// fixture of the AssistantDataProvider tests.
    /// </summary>
    [Collection("AssistantDataProvider")]
    public class IphoneMobileTests
    {
        private const string BUNDLE_ID = "com.velrinix.ipatest";

        private static List<VelrinixAppInfo> ListApps(Mobile mobile, string type)
        {
            List<VelrinixAppInfo> apps = null;
            Assert.True(mobile.ListApps(type, (isSuccess, data) => apps = isSuccess ? (List<VelrinixAppInfo>)data : null));
            return apps;
        }

        [Fact]
        public void PresentIphoneConnectsWithItsDescriptionAndBattery()
        {
            using (IphonePhone phone = new IphonePhone(true))
            {
                VelrinixMobileInfo info = new VelrinixMobileInfo();
                info.SetCurrentMobile(phone.Connect());

                Assert.Equal(VelrinixMobileInfo.OsTypes.IPHONE, info.OsType);
                Assert.Equal("iPhone", info.ModelName);
                Assert.Equal("iPhone8,1", info.ModelType);
                Assert.Equal("Apple", info.VendorName);
                Assert.Equal("F17QX0A1GRY5", info.SerialNumber);
                Assert.Equal("12.4", info.OsVersion);
                Assert.Equal("355412070123456", info.Imei);
                Assert.Equal("64G", info.Storage);
                Assert.Equal(55000000000L, info.MemoryTotalSize);
                Assert.Equal(31000000000L, info.MemoryAvailableSize);
                Assert.Equal(78, info.IphoneBattery.Level);
                Assert.Equal("true", info.IphoneBattery.Status);

                phone.Set("BatteryCurrentCapacity", "80");
                Assert.Equal(80, info.IphoneBattery.Level);
            }
        }

        /// <summary>
        /// The phone asks its user to trust this computer: the connector tells once (and the
        /// connection wizard passes it to the page), and connects once the user has.
        /// </summary>
        [Fact]
        public void UntrustedIphoneAsksToPressTrustAndConnectsOnceTrusted()
        {
            using (IphonePhone phone = new IphonePhone(false))
            {
                IphoneMobile mobile = new IphoneMobile(new IphoneMobileConnector());
                List<string> prompts = new List<string>();
                List<object> pageCalls = new List<object>();
                bool connected = false;
                ((IphoneMobileConnector)mobile.Connector).NotifyUserPressIphoneTrust += (sender, e) => prompts.Add(e.Message);
                mobile.PhoneConnected += (sender, e) => connected = true;
                HtmlConnectionWizard.GetInstance().CallJSMethedHandler = (method, data) => pageCalls.Add(data);
                HtmlConnectionWizard.GetInstance().StartConnectionWizard(mobile);
                try
                {
                    mobile.connect();
                    Assert.True(TestPhone.WaitFor(() => prompts.Count > 0));
                    Assert.True(TestPhone.WaitFor(() => pageCalls.Count > 0));
                    Assert.False(mobile.IsPhoneConnected);

                    phone.Set("trusted", "true");
                    Assert.True(TestPhone.WaitFor(() => connected));
                    Assert.Single(prompts);
                }
                finally
                {
                    mobile.disconnect();
                }
            }
        }

        /// <summary>
        /// Apple Mobile Device Support missing is to be downloaded and installed; installed but not
        /// running, installed again.
        /// </summary>
        [Theory]
        [InlineData(SupportState.Missing, InstallIphoneDriverMode.DOWNLOAD_INSTALL)]
        [InlineData(SupportState.Stopped, InstallIphoneDriverMode.INSTALL)]
        public void MissingAppleDriverAsksToInstallIt(SupportState support, InstallIphoneDriverMode mode)
        {
            using (IphonePhone phone = new IphonePhone(true))
            {
                MobileDevice.Support = support;
                IphoneMobileConnector connector = new IphoneMobileConnector();
                List<NotifyUserInstallIphoneDriver> asked = new List<NotifyUserInstallIphoneDriver>();
                connector.NotifyUserInstallIphoneComponent += (sender, e) => asked.Add(e);
                connector.Start();
                try
                {
                    Assert.True(TestPhone.WaitFor(() => asked.Count > 0));
                    Assert.Equal(mode, asked[0].InstallIphoneDriverMode);
                }
                finally
                {
                    connector.Stop();
                }
            }
        }

        [Fact]
        public void IpaInstallsShowsAmongTheUserAppsAndUninstalls()
        {
            using (IphonePhone phone = new IphonePhone(true))
            {
                IphoneMobile mobile = phone.Connect();
                Assert.Equal(AdbErrno.OK, mobile.install(phone.MakeIpa(BUNDLE_ID, "Ipa Test", "2.0"), ApkInstallLocationMode.AUTO, true));

                VelrinixAppInfo app = ListApps(mobile, SpecialPackageName.USER_APP).Single(a => a.packageName == BUNDLE_ID);
                Assert.Equal("Ipa Test", app.name);
                Assert.Equal("2.0", app.versionName);
                Assert.False(app.isSysApp);
                Assert.True(app.size > 0);
                Assert.True(File.Exists(ScreenShootApi.PicturePath + app.iconPath));
                List<VelrinixAppInfo> systemApps = ListApps(mobile, SpecialPackageName.SYSTEM_APP);
                Assert.Contains(systemApps, a => a.packageName == "com.apple.mobilesafari" && a.isSysApp);
                Assert.DoesNotContain(systemApps, a => a.packageName == BUNDLE_ID);
                string json = null;
                mobile.GetPackagesName(result => json = result);
                Assert.Contains("{\"packageName\":\"" + BUNDLE_ID + "\"}", json);

                Assert.True(mobile.uninstall(BUNDLE_ID));
                Assert.DoesNotContain(ListApps(mobile, SpecialPackageName.USER_APP), a => a.packageName == BUNDLE_ID);
                // With no user app left, the package list is empty.
                Assert.True(mobile.uninstall("com.example.notes"));
                mobile.GetPackagesName(result => json = result);
                Assert.Equal("{\"list\":[]}", json);
                Assert.False(mobile.uninstall("com.apple.mobilesafari"));
            }
        }

        [Fact]
        public void PackageThatIsNoAppGivesTheInstallFailedMessage()
        {
            using (IphonePhone phone = new IphonePhone(true))
            {
                IphoneMobile mobile = phone.Connect();
                string file = Path.Combine(phone.Dir, "notes.ipa");
                File.WriteAllText(file, "not a zip");

                string result = Assert.IsType<string>(mobile.install(file, ApkInstallLocationMode.AUTO, true));
                Assert.Equal(string.Format(StringConstants.AppInstallFailed, "kAMDInvalidArgumentError", unchecked((int)0xe8000007)), result);
            }
        }

        /// <summary>
        /// The model number found in IPhoneInfo.db (in the current directory's
        /// AssistantDataProvider/Data) gives the product name, colour and capacity.
        /// </summary>
        [Fact]
        public void ModelNumberInIphoneInfoDbGivesItsProductColourAndCapacity()
        {
            string dir = Path.Combine(Directory.GetCurrentDirectory(), "AssistantDataProvider");
            Directory.CreateDirectory(Path.Combine(dir, "Data"));
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + Path.Combine(dir, "Data", "IPhoneInfo.db")))
            {
                connection.Open();
                using (SQLiteCommand cmd = connection.CreateCommand())
                {
                    cmd.CommandText = "CREATE TABLE PhoneInfo (ModelName TEXT, ModelNumber TEXT, Colour TEXT, Capacity TEXT, ProductType TEXT);"
                        + "INSERT INTO PhoneInfo VALUES ('iPhone 6s', 'MKQN2CH/A', 'Silver', '64G', 'iPhone 6s');";
                    cmd.ExecuteNonQuery();
                }
            }
            try
            {
                using (IphonePhone phone = new IphonePhone(true))
                {
                    IphoneDescription description = Assert.IsType<IphoneDescription>(phone.Connect().PhoneDes);
                    Assert.Equal("iPhone 6s", description.ModelType);
                    Assert.Equal("Silver", description.Color);
                    Assert.Equal("64", description.Storage);
                }
            }
            finally
            {
                SQLiteConnection.ClearAllPools();
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void RepairFlashbackWritesTheAuthorizationDataToTheIphone()
        {
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Flashbacktorepair");
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "IC-Info.sisv"), "authorization");
            try
            {
                using (IphonePhone phone = new IphonePhone(true))
                {
                    Assert.True(phone.Connect().RepairFlashback());
                    Assert.Equal("authorization", File.ReadAllText(Path.Combine(phone.Dir, "fs", "iTunes_Control", "iTunes", "IC-Info.sisv")));
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// An iPhone plugged while the phone manager runs: its USB device (Apple's vendor id) is
        /// sorted as an iPhone, the iPhone sentry hands it to the manager, which connects it and
        /// announces it; unplugged, it is taken away.
        /// </summary>
        [Fact]
        public void PluggedIphoneIsAnnouncedThroughTheIphoneSentryAndItsUnplugToo()
        {
            SearchClient.Detector();
            Mobile added = null;
            Mobile removed = null;
            using (IphonePhone phone = new IphonePhone(true))
            {
                USBClient.GetInstance().update();
                MobileManager manager = MobileManager.getInstance();
                manager.MobileAdd += (sender, e) => added = ((MobileEventArgs)e).Mobile;
                manager.MobileRemove += (sender, e) => removed = ((MobileEventArgs)e).Mobile;
                try
                {
                    PluggedPhones.Dirs = new List<string> { phone.Dir };
                    USBClient.GetInstance().update();

                    Assert.True(TestPhone.WaitFor(() => added != null));
                    Assert.IsType<IphoneMobile>(added);
                    Assert.Equal("VID_05AC&PID_12A8", added.USB_ID);
                    Assert.Equal("F17QX0A1GRY5", ((IphoneDescription)added.PhoneDes).SerialNumber);

                    phone.Set("present", "false");
                    File.WriteAllText(Path.Combine(phone.Dir, "state.txt"), "none");
                    USBClient.GetInstance().update();

                    Assert.True(TestPhone.WaitFor(() => removed != null));
                    Assert.Same(added, removed);
                }
                finally
                {
                    AndroidMobileManager.getInstance().SetMoibleSentry(MOBILE_SENTRY.DonothingAndExit);
                    manager.destroy();
                    PluggedPhones.Dirs = new List<string>();
                    USBClient.GetInstance().update();
                }
            }
        }
    }
}
