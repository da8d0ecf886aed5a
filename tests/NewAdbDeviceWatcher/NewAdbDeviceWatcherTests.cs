using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Adb;
using Tests.Adb;
using Xunit;

namespace Tests.NewAdbDeviceWatcher
{
    /// <summary>
    /// The watcher singleton against the adb stand-in, whose phone is plugged and unplugged through
    /// its state.txt. The adb port is static, so these run one at a time.
    /// </summary>
    [Collection("AdbServer")]
    public class NewAdbDeviceWatcherTests
    {
        private const string ADDED_ONLINE = "add " + TestPhone.Serial + " 1";
        private const string REMOVED = "remove " + TestPhone.Serial;

        private readonly List<string> mEvents = new List<string>();
        private readonly List<AdbDevice> mAdded = new List<AdbDevice>();

        private IDeviceWatcher StartWatcher(int port)
        {
            global::NewAdbDeviceWatcher.NewAdbDeviceWatcher.RedefineAdbPort(port);
            IDeviceWatcher watcher = global::NewAdbDeviceWatcher.NewAdbDeviceWatcher.getInstance();
            watcher.DeviceAddEvent += OnAdd;
            watcher.DeviceRemoveEvent += OnRemove;
            watcher.start();
            return watcher;
        }

        private void StopWatcher(IDeviceWatcher watcher)
        {
            watcher.stop();
            watcher.DeviceAddEvent -= OnAdd;
            watcher.DeviceRemoveEvent -= OnRemove;
        }

        private void OnAdd(AdbDevice device)
        {
            lock (mEvents)
            {
                mEvents.Add("add " + device.SerialNumber + " " + device.State);
                mAdded.Add(device);
            }
        }

        private void OnRemove(AdbDevice device)
        {
            lock (mEvents)
            {
                mEvents.Add("remove " + device.SerialNumber);
            }
        }

        private bool Saw(params string[] events)
        {
            return TestPhone.WaitFor(() =>
            {
                lock (mEvents)
                {
                    return mEvents.SequenceEqual(events);
                }
            });
        }

        [Fact]
        public void PluggedPhoneIsAddedAndUnpluggedRemoved()
        {
            using (TestPhone phone = new TestPhone("device"))
            {
                IDeviceWatcher watcher = StartWatcher(phone.Port);
                try
                {
                    Assert.True(Saw(ADDED_ONLINE));
                    Assert.True(watcher.IsInDeviceActive(TestPhone.Serial));

                    phone.SetState("none");
                    Assert.True(Saw(ADDED_ONLINE, REMOVED));
                    Assert.Empty(watcher.getDeviceList());
                }
                finally
                {
                    StopWatcher(watcher);
                }
            }
        }

        [Fact]
        public void AuthorizingUpdatesTheDeviceInPlace()
        {
            using (TestPhone phone = new TestPhone("unauthorized"))
            {
                IDeviceWatcher watcher = StartWatcher(phone.Port);
                try
                {
                    Assert.True(Saw("add " + TestPhone.Serial + " 2"));
                    AdbDevice device = mAdded[0];
                    int changedTo = -1;
                    device.DeviceStateChanged += state => changedTo = state;
                    Assert.False(watcher.IsInDeviceActive(TestPhone.Serial));

                    phone.SetState("device");
                    Assert.True(TestPhone.WaitFor(() => changedTo == AdbDevice.DeviceState.ONLINE));
                    Assert.Equal(AdbDevice.DeviceState.ONLINE, device.State);
                    Assert.True(watcher.IsInDeviceActive(TestPhone.Serial));
                    Assert.Single(mEvents);
                }
                finally
                {
                    StopWatcher(watcher);
                }
            }
        }

        [Fact]
        public void WatcherRecoversWhenTheServerComesBack()
        {
            string adbPath = AdbClient.AdbPath;
            AdbClient.AdbPath = "/nonexistent/adb";
            using (TestPhone phone = new TestPhone("device"))
            {
                IDeviceWatcher watcher = StartWatcher(phone.Port);
                try
                {
                    Assert.True(Saw(ADDED_ONLINE));
                    phone.Server.Stop();
                    phone.SetState("none");
                    Thread.Sleep(1000);

                    AdbServer.Server restarted = AdbServer.Server.Start(phone.Port, phone.Dir);
                    try
                    {
                        Assert.True(Saw(ADDED_ONLINE, REMOVED));
                    }
                    finally
                    {
                        restarted.Stop();
                    }
                }
                finally
                {
                    StopWatcher(watcher);
                    AdbClient.AdbPath = adbPath;
                }
            }
        }
    }
}
