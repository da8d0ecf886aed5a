using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Adb;
using global::MobileConnector;
using global::NewAndroidConnection;
using Tests.Adb;
using USB;
using WindowsDevices;
using Xunit;
using AdbDeviceStatusResult = global::MobileConnector.AdbDeviceStatusResult;
using InstallingUsbDriverResult = global::MobileConnector.InstallingUsbDriverResult;
using MobileConnectorResult = global::MobileConnector.MobileConnectorResult;

namespace Tests.NewAndroidConnection
{
    /// <summary>
    /// The connection wizard's state machine (AndroidConnection), run as the program joins it through
    /// AndroidMobileConnector, against the adb stand-in and the Windows device stand-in, which plug
    /// in the same phone folder. A connected phone is looked up in the local phone data, whose
    /// singletons keep the paths of the first user, so these share the fixture of the AssistantDataProvider tests.
    /// </summary>
    [Collection("AssistantDataProvider")]
    public class AndroidConnectionTests
    {
        private const string USB_ID = "VID_18D1&PID_4EE2";

        [Fact]
        public void AuthorisedPhoneConnectsWithItsDescriptionAndUnpluggingRemovesIt()
        {
            using (Wizard wizard = new Wizard("device", true))
            {
                ConnectSucceededArgs connected = wizard.WaitFor<ConnectSucceededArgs>();

                Assert.Equal("Velrinix V1", connected.PhoneDescription.ModelName);
                Assert.Equal("Velrinix", connected.PhoneDescription.VendorName);
                Assert.Equal("5.1", connected.PhoneDescription.OsVersion);
                Assert.Equal("861234567890123", connected.PhoneDescription.Imei);
                Assert.Equal("460011234567890", connected.PhoneDescription.Imsi);
                Assert.Equal(USB_ID, connected.PhoneDescription.MobileInstId);
                Assert.Equal((long)(8.6 * 1024 * 1024 * 1024), connected.PhoneDescription.InternalAvailableSize);
                Assert.Equal((long)(11.8 * 1024 * 1024 * 1024), connected.PhoneDescription.SdTotalSize);
                Assert.NotNull(connected.PhoneInfo);
                Assert.True(wizard.Saw("ConnectingDone " + MobileConnectorResult.SUCCESSFUL, "BeginIdle"));
                Assert.IsType<IdleState>(AndroidConnection.Instance.State);

                USBClient.GetInstance().update();
                wizard.Phone.SetState("none");
                USBClient.GetInstance().update();
                Assert.True(wizard.Saw("UsbDeviceRemove"));
                Assert.IsType<CloseState>(AndroidConnection.Instance.State);
            }
        }

        [Fact]
        public void UnauthorisedPhoneAsksToAllowUsbDebuggingAndConnectsOnceAllowed()
        {
            using (Wizard wizard = new Wizard("unauthorized", true))
            {
                Assert.True(wizard.Saw("AdbDeviceStatus " + AdbDeviceStatusResult.UNAUTHORIZED, "NotifyUserOpenUsbDebug"));
                Assert.IsType<UsbDebugOpenState>(AndroidConnection.Instance.State);

                wizard.Phone.SetState("device");
                Assert.Equal("Velrinix V1", wizard.WaitFor<ConnectSucceededArgs>().PhoneDescription.ModelName);
            }
        }

        [Fact]
        public void PhoneWithoutUsbDebuggingGoesThroughTheUsbStepsToTheDebuggingPrompt()
        {
            using (Wizard wizard = new Wizard("charging", true))
            {
                Assert.True(wizard.Saw("NotifyUserOpenUsbDebug"));
                Assert.Equal(new[] { "InitialState", "CheckingUsbDriverState", "WaitingForAdbUsbDeviceState", "UsbDebugOpenState" }, wizard.States());

                wizard.Phone.SetState("device");
                wizard.WaitFor<ConnectSucceededArgs>();
                Assert.Equal(new[] { "GettingMobileInfoState", "IdleState" }, wizard.States().Skip(4));
            }
        }

        /// <summary>
        /// A USB driver problem leads to the driver install, which fails here: the path of the driver
        /// dictionary is a stripped literal, so no driver is found, and a driver found in a dictionary
        /// loaded before is installed by starting DPinst, a Windows program.
        /// </summary>
        [Fact]
        public void UsbDriverProblemStartsTheInstallWhichFailsHere()
        {
            using (Wizard wizard = new Wizard("charging", true, "usb=28"))
            {
                Assert.True(wizard.Saw("EndInstallingUsbDriver " + InstallingUsbDriverResult.FAILED));
                Assert.IsType<InstallingUsbDriverState>(AndroidConnection.Instance.State);
            }
        }

        /// <summary>
        /// One phone plugged into both stand-ins, the adb watcher running and a started connector
        /// whose events and state changes are recorded.
        /// </summary>
        private sealed class Wizard : IDisposable
        {
            private readonly List<string> mEvents = new List<string>();
            private readonly List<string> mStates = new List<string>();
            private readonly List<object> mResults = new List<object>();
            private readonly AndroidMobileConnector mConnector;
            private readonly IDeviceWatcher mWatcher;

            public Wizard(string state, bool isOpenUsbDebug, string driver = null)
            {
                Phone = new TestPhone(state);
                if (driver != null)
                {
                    File.WriteAllText(Path.Combine(Phone.Dir, "driver.txt"), driver);
                }
                PluggedPhones.Dirs = new List<string> { Phone.Dir };
                global::NewAdbDeviceWatcher.NewAdbDeviceWatcher.RedefineAdbPort(Phone.Port);
                mWatcher = global::NewAdbDeviceWatcher.NewAdbDeviceWatcher.getInstance();
                mWatcher.start();
                Assert.True(TestPhone.WaitFor(() => mWatcher.getDeviceList() != null));

                AndroidConnection.Instance.StateChanged += OnStateChanged;
                mConnector = new AndroidMobileConnector();
                mConnector.DeviceInfo = new DeviceInfo { UsbClient = USBClient.GetInstance(), UsbId = USB_ID };
                mConnector.IsOpenUsbDebug = isOpenUsbDebug;
                mConnector.ConnectSucceeded += (sender, args) => Add(args);
                mConnector.ConnectFailed += (sender, args) => Add(args);
                // The wizard's subscription: the connector reports the outcome only while it has one.
                mConnector.EndGettingMobileInfo += (sender, args) => Add("EndGettingMobileInfo " + args.GettingMobileInfoResult);
                mConnector.ConnectingDone += (sender, args) => Add("ConnectingDone " + args.MobileConnectorResult);
                mConnector.AdbDeviceStatus += (sender, args) => Add("AdbDeviceStatus " + args.AdbDeviceStatusResult);
                mConnector.NotifyUserOpenUsbDebug += (sender, args) => Add("NotifyUserOpenUsbDebug");
                mConnector.BeginInstallingUsbDriver += (sender, args) => Add("BeginInstallingUsbDriver");
                mConnector.EndInstallingUsbDriver += (sender, args) => Add("EndInstallingUsbDriver " + args.InstallingUsbDriverResult);
                mConnector.UsbDeviceRemove += (sender, args) => Add("UsbDeviceRemove");
                mConnector.BeginIdle += () => Add("BeginIdle");
                mConnector.Start();
            }

            public TestPhone Phone { get; private set; }

            public List<string> Events()
            {
                lock (mEvents)
                {
                    return new List<string>(mEvents);
                }
            }

            public List<string> States()
            {
                lock (mEvents)
                {
                    return new List<string>(mStates);
                }
            }

            /// <summary>
            /// Waits up to 10 s until the events were seen, in this order.
            /// </summary>
            public bool Saw(params string[] events)
            {
                return TestPhone.WaitFor(() =>
                {
                    List<string> seen = Events();
                    int next = 0;
                    foreach (string e in seen)
                    {
                        next += next < events.Length && e == events[next] ? 1 : 0;
                    }
                    return next == events.Length;
                });
            }

            public T WaitFor<T>() where T : class
            {
                T result = null;
                Assert.True(TestPhone.WaitFor(() =>
                {
                    lock (mEvents)
                    {
                        result = mResults.OfType<T>().FirstOrDefault();
                        return result != null;
                    }
                }), "no " + typeof(T).Name + "; events: " + string.Join(", ", Events()));
                return result;
            }

            public void Dispose()
            {
                mConnector.Stop();
                AndroidConnection.Instance.StateChanged -= OnStateChanged;
                mWatcher.stop();
                PluggedPhones.Dirs = new List<string>();
                Phone.Dispose();
            }

            private void OnStateChanged(object sender, AndroidConnectionStateArgs e)
            {
                lock (mEvents)
                {
                    mStates.Add(e.CurrentState.GetType().Name);
                }
            }

            private void Add(object result)
            {
                lock (mEvents)
                {
                    if (result is string)
                    {
                        mEvents.Add((string)result);
                    }
                    else
                    {
                        mResults.Add(result);
                    }
                }
            }
        }
    }
}
