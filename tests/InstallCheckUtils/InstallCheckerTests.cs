using System;
using System.Collections.Generic;
using System.Reflection;
using Adb;
using InstallCheckUtils;
using Tests.Adb;
using Tests.MobileUtil2;
using Tests.NewAndroidConnectionGui;
using Tools;
using Xunit;

namespace Tests.InstallCheckUtils
{
    /// <summary>
    /// The install checker (a singleton) polling the adb stand-in's phone, every 100 ms instead of
    /// every 30 s. These share the collection of the wizard tests, whose phone is looked up in the
    /// local phone data.
    /// </summary>
    [Collection("AssistantDataProvider")]
    public class InstallCheckerTests
    {
        private const string PACKAGE = "com.velrinix.test";

        /// <summary>
        /// Runs the test with the checker started on the phone and polling every 100 ms; gives the
        /// checker's events in order ("ok pkg" or "failed pkg,pkg error").
        /// </summary>
        private static void WithChecker(global::MobileUtil2.AndroidMobile mobile, Action<InstallChecker, List<string>> test)
        {
            FieldInfo interval = typeof(InstallChecker).Assembly.GetType("InstallCheckUtils.InstalledAppsPolling").GetField("INERVAL_TIME", BindingFlags.NonPublic | BindingFlags.Static);
            object oldInterval = interval.GetValue(null);
            interval.SetValue(null, 100);
            InstallChecker checker = InstallChecker.GetInstance();
            List<string> events = new List<string>();
            EventHandler<SucceededEventArgs> onSucceeded = (sender, e) => { lock (events) events.Add("ok " + e.PackageName); };
            EventHandler<FailedEventArgs> onFailed = (sender, e) => { lock (events) events.Add("failed " + string.Join(",", e.PackageNameList) + " " + e.Error); };
            checker.InstallSucceeded += onSucceeded;
            checker.InstallFailed += onFailed;
            try
            {
                checker.Start(mobile);
                test(checker, events);
            }
            finally
            {
                checker.Stop();
                checker.InstallSucceeded -= onSucceeded;
                checker.InstallFailed -= onFailed;
                interval.SetValue(null, oldInterval);
            }
        }

        [Fact]
        public void PackageIsConfirmedOnceThePhoneListsIt()
        {
            using (AdbPhone phone = new AdbPhone())
            {
                WithChecker(phone.Mobile, (checker, events) =>
                {
                    checker.AddPackageName(PACKAGE);
                    checker.AddPackageName("com.velrinix.missing");
                    Assert.Equal(AdbErrno.OK, phone.Mobile.install(phone.MakeApk(PACKAGE), ApkInstallLocationMode.AUTO, true));

                    Assert.True(TestPhone.WaitFor(() => { lock (events) return events.Contains("ok " + PACKAGE); }));
                    Assert.Equal(new[] { "com.velrinix.missing" }, checker.GetPackageName());
                });
            }
        }

        [Fact]
        public void UnpluggingThePhoneFailsThePendingPackages()
        {
            using (WizardPhone phone = new WizardPhone("device"))
            {
                Assert.True(phone.Connected());
                WithChecker(phone.Mobile, (checker, events) =>
                {
                    checker.AddPackageName(PACKAGE);

                    phone.Unplug();
                    Assert.True(TestPhone.WaitFor(() => { lock (events) return events.Contains("failed " + PACKAGE + " 设备已断开"); }));
                });
            }
        }
    }
}
