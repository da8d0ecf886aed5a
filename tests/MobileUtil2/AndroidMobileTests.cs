using System.Collections.Generic;
using System.IO;
using System.Linq;
using Adb;
using MobileBaseLib;
using MobileUtil2;
using Newtonsoft.Json;
using Tests.Adb;
using Tools;
using Xunit;

namespace Tests.MobileUtil2
{
    /// <summary>
    /// The Android phone object against the adb stand-in. The adb port is static, so these run one
    /// at a time.
    /// </summary>
    [Collection("AdbServer")]
    public class AndroidMobileTests
    {
        private const string PACKAGE = "com.velrinix.test";

        private static List<VelrinixAppInfo> ListApps(Mobile mobile, string type)
        {
            List<VelrinixAppInfo> apps = null;
            Assert.True(mobile.ListApps(type, (isSuccess, data) => apps = isSuccess ? (List<VelrinixAppInfo>)data : null));
            Assert.NotNull(apps);
            return apps;
        }

        private static List<VelrinixAppInfo> Apps(string json)
        {
            return JsonConvert.DeserializeObject<List<VelrinixAppInfo>>(json);
        }

        [Fact]
        public void ApkInstallsShowsAmongTheUserAppsAndUninstalls()
        {
            using (AdbPhone phone = new AdbPhone())
            {
                Assert.Equal(AdbErrno.OK, phone.Mobile.install(phone.MakeApk(PACKAGE), ApkInstallLocationMode.AUTO, true));

                VelrinixAppInfo app = ListApps(phone.Mobile, SpecialPackageName.USER_APP).Single(a => a.packageName == PACKAGE);
                Assert.False(app.isSysApp);
                Assert.Contains("\"PakcageName\":\"" + PACKAGE + "\"", phone.Mobile.GetInstalledAppPackage());

                Assert.True(phone.Mobile.uninstall(PACKAGE));
                Assert.DoesNotContain(ListApps(phone.Mobile, SpecialPackageName.USER_APP), a => a.packageName == PACKAGE);
                Assert.DoesNotContain(PACKAGE, phone.Mobile.GetInstalledAppPackage());
            }
        }

        [Fact]
        public void PhoneInfoListsAllUserAndSystemAppsAndTheRunningProcesses()
        {
            using (AdbPhone phone = new AdbPhone())
            {
                VelrinixMobileInfo info = new VelrinixMobileInfo();
                info.SetCurrentMobile(phone.Mobile);

                Assert.Equal(VelrinixMobileInfo.OsTypes.ANDROID, info.OsType);
                Assert.Equal("Velrinix V1", info.ModelName);
                Assert.Equal(new[] { "com.example.notes", "com.velrinix.daemon", "com.android.settings", "com.android.phone", "com.android.browser" }, Apps(info.AllAppInfoJsonStr).Select(a => a.packageName));
                Assert.Equal(new[] { "com.example.notes", "com.velrinix.daemon" }, Apps(info.UserAppInfoJsonStr).Select(a => a.packageName));
                Assert.All(Apps(info.SystemAppInfoJsonStr), a => Assert.True(a.isSysApp));
                Assert.Equal(3, Apps(info.SystemAppInfoJsonStr).Count);
                Assert.Contains("{\"pid\":\"902\",\"name\":\"com.android.phone\",\"user\":\"u0_a12\",\"rss\":61244}", info.RunningProcessJsonStr);
                Assert.Equal("{\"list\":[{\"packageName\":\"com.example.notes\"},{\"packageName\":\"com.velrinix.daemon\"}]}", phone.Mobile.GetInstalledAppPackageJson());
            }
        }

        [Fact]
        public void InstallToTheSdcardPutsThePackageOnTheSdcard()
        {
            using (AdbPhone phone = new AdbPhone())
            {
                Assert.Equal(AdbErrno.OK, phone.Mobile.install(phone.MakeApk(PACKAGE), ApkInstallLocationMode.SDCARD, false));

                Assert.Contains(PACKAGE + " /mnt/asec/" + PACKAGE + "-1/pkg.apk user", File.ReadAllText(Path.Combine(phone.Phone.Dir, "packages.txt")));
                Assert.Equal(InstallErrno.INSTALL_FAILED_ALREADY_EXISTS, phone.Mobile.install(phone.MakeApk(PACKAGE), ApkInstallLocationMode.AUTO, false));
            }
        }

        [Fact]
        public void PhoneThatStopsAnsweringGivesTheListFailureAndNoPackages()
        {
            using (AdbPhone phone = new AdbPhone())
            {
                phone.Phone.SetState("none");

                object failure = null;
                Assert.True(phone.Mobile.ListApps("all", (isSuccess, data) => failure = isSuccess ? null : data));
                Assert.Equal(StringConstants.AppsGetListFailed, failure);
                Assert.Null(phone.Mobile.GetInstalledAppPackageNoCache());
            }
        }
    }
}
