using System;
using System.Collections.Generic;
using Adb;
using MobileConnector;
using MobileUtil2;
using NewAndroidConnection;
using NewAndroidConnectionGui;
using Tests.Adb;
using USB;
using WindowsDevices;
using Xunit;

namespace Tests.NewAndroidConnectionGui
{
    /// <summary>
    /// One phone plugged into the adb and the Windows device stand-ins, announced as the sentry
    /// does (an AndroidMobile on an AndroidMobileConnector with its USB id), the connection wizard
    /// started for it as on the program's TCP connect event, then connected. Records what the
    /// wizard sends to the page.
    /// </summary>
    internal sealed class WizardPhone : IDisposable
    {
        public const string UsbId = "VID_18D1&PID_4EE2";

        private readonly int mAdbPort = AdbClient.AdbPort;
        private readonly List<string> mStatuses = new List<string>();
        private readonly IDeviceWatcher mWatcher;

        public WizardPhone(string state)
        {
            Phone = new TestPhone(state);
            PluggedPhones.Dirs = new List<string> { Phone.Dir };
            global::NewAdbDeviceWatcher.NewAdbDeviceWatcher.RedefineAdbPort(Phone.Port);
            mWatcher = global::NewAdbDeviceWatcher.NewAdbDeviceWatcher.getInstance();
            mWatcher.start();
            Assert.True(TestPhone.WaitFor(() => mWatcher.getDeviceList() != null));

            AndroidMobileConnector connector = new AndroidMobileConnector();
            connector.DeviceInfo = new DeviceInfo { UsbClient = USBClient.GetInstance(), UsbId = UsbId };
            connector.IsOpenUsbDebug = true;
            Mobile = new AndroidMobile(connector) { USB_ID = UsbId };
            HtmlConnectionWizard.GetInstance().CallJSMethedHandler = (method, data) =>
            {
                lock (mStatuses)
                {
                    mStatuses.Add((string)data);
                }
            };
            HtmlConnectionWizard.GetInstance().StartConnectionWizard(Mobile);
            Mobile.connect();
        }

        public TestPhone Phone { get; private set; }

        public AndroidMobile Mobile { get; private set; }

        /// <summary>
        /// Waits up to 10 s until the wizard has sent these statuses, in this order.
        /// </summary>
        public bool Saw(params string[] statuses)
        {
            return TestPhone.WaitFor(() =>
            {
                int next = 0;
                lock (mStatuses)
                {
                    foreach (string json in mStatuses)
                    {
                        next += next < statuses.Length && json.Contains("\"" + statuses[next] + "\"") ? 1 : 0;
                    }
                }
                return next == statuses.Length;
            });
        }

        /// <summary>
        /// Waits up to 10 s for the phone's description.
        /// </summary>
        public bool Connected()
        {
            return TestPhone.WaitFor(() => Mobile.IsPhoneConnected);
        }

        public void Unplug()
        {
            USBClient.GetInstance().update();
            Phone.SetState("none");
            USBClient.GetInstance().update();
        }

        public void Dispose()
        {
            Mobile.disconnect();
            mWatcher.stop();
            PluggedPhones.Dirs = new List<string>();
            AdbClient.AdbPort = mAdbPort;
            Phone.Dispose();
        }
    }
}
