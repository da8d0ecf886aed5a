using System;
using System.Collections.Generic;
using System.Linq;
using USB;
using Xunit;

namespace Tests.USB
{
    /// <summary>
    /// The USB device list and the watcher over the Windows device stand-in.
    /// </summary>
    [Collection("UsbPhones")]
    public class USBClientTests
    {
        [Fact]
        public void PluggedPhoneIsListedWithItsAdbInterface()
        {
            using (new UsbPhone("device"))
            {
                List<USBDevice> devices = USBClient.getDeviceList();

                Assert.Equal(2, devices.Count);
                USBDevice phone = devices.Single(d => d.InstanceId == UsbPhone.InstanceId);
                Assert.Equal(UsbPhone.HardwareId, phone.HId);
                Assert.Equal(UsbPhone.UsbId, phone.USB_ID);
                Assert.Equal("18D1", phone.VID);
                Assert.Equal("4EE2", phone.PID);
                Assert.False(phone.IsAdbDevice);
                USBDevice adb = devices.Single(d => d.IsAdbDevice);
                Assert.Equal(UsbPhone.AdbInstanceId, adb.InstanceId);
                Assert.Equal(UsbPhone.UsbId, adb.USB_ID);
            }
        }

        [Fact]
        public void UnpluggingAndPluggingRaiseRemoveAndAdd()
        {
            using (UsbPhone phone = new UsbPhone("device"))
            {
                USBClient client = USBClient.GetInstance();
                client.update();
                List<string> events = new List<string>();
                EventHandler added = (sender, e) => events.Add("add " + ((DeviceEventArgs)e).Device.InstanceId);
                EventHandler removed = (sender, e) => events.Add("remove " + ((DeviceEventArgs)e).Device.InstanceId);
                EventHandler changed = (sender, e) => events.Add("changed");
                client.DeviceAddEvent += added;
                client.DeviceRemoveEvent += removed;
                client.DeviceDevNodeChange += changed;
                try
                {
                    phone.SetState("none");
                    client.update();
                    Assert.Equal(new[] { "remove " + UsbPhone.AdbInstanceId, "remove " + UsbPhone.InstanceId, "changed" }, Sorted(events));

                    events.Clear();
                    phone.SetState("device");
                    client.update();
                    Assert.Equal(new[] { "add " + UsbPhone.AdbInstanceId, "add " + UsbPhone.InstanceId, "changed" }, Sorted(events));
                }
                finally
                {
                    client.DeviceAddEvent -= added;
                    client.DeviceRemoveEvent -= removed;
                    client.DeviceDevNodeChange -= changed;
                }
            }
        }

        /// <summary>
        /// The device events in order of name, then the DevNodeChange that follows them.
        /// </summary>
        private static string[] Sorted(List<string> events)
        {
            Assert.Equal("changed", events.Last());
            return events.Take(events.Count - 1).OrderBy(e => e, StringComparer.Ordinal).Concat(new[] { "changed" }).ToArray();
        }
    }
}
