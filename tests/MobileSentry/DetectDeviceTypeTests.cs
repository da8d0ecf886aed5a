using System;
using System.Collections.Generic;
using System.IO;
using MobileSentry;
using Tests.USB;
using USB;
using Xunit;

namespace Tests.MobileSentry
{
    /// <summary>
    /// USB devices plugged into the Windows device stand-in, sorted by DetectDeviceType. Phones are
    /// looked up in the local phone data first, whose singletons keep the paths of the first user,
    /// so these share the fixture of the AssistantDataProvider tests.
    /// </summary>
    [Collection("AssistantDataProvider")]
    public class DetectDeviceTypeTests
    {
        /// <summary>
        /// The first device reported decides how the sentries take the phone: with USB debugging
        /// on, the adb interface (reported first) makes it an Android phone with debugging on;
        /// with it off, the phone device alone makes it one with debugging off; an Apple phone
        /// device makes it an iPhone. Unplugging reports each device gone.
        /// </summary>
        [Theory]
        [InlineData("device", UsbPhone.UsbId, UsbDeviceTypeEnum.Android, true)]
        [InlineData("charging", UsbPhone.UsbId, UsbDeviceTypeEnum.Android, false)]
        [InlineData("charging", "VID_05AC&PID_12A8", UsbDeviceTypeEnum.iPhone, false)]
        public void PluggedPhoneIsSortedAndItsUnplugReported(string state, string usbId, UsbDeviceTypeEnum type, bool isUsbDebug)
        {
            DetectDeviceType detector = SearchClient.Detector();
            List<UsbConnectedEventArgs> connected = new List<UsbConnectedEventArgs>();
            List<UsbDisconnectedEventArgs> disconnected = new List<UsbDisconnectedEventArgs>();
            EventHandler<UsbConnectedEventArgs> onConnected = (sender, e) => connected.Add(e);
            EventHandler<UsbDisconnectedEventArgs> onDisconnected = (sender, e) => disconnected.Add(e);
            USBClient.GetInstance().update();
            detector.UsbConnected += onConnected;
            detector.UsbDisconnected += onDisconnected;
            try
            {
                using (UsbPhone phone = new UsbPhone(state))
                {
                    string usb = Path.Combine(phone.Dir, "usb.txt");
                    File.WriteAllText(usb, File.ReadAllText(usb).Replace(UsbPhone.UsbId, usbId));
                    USBClient.GetInstance().update();

                    Assert.NotEmpty(connected);
                    Assert.Equal(type, connected[0].UsbDeviceTypeEnum);
                    Assert.Equal(isUsbDebug, connected[0].IsUsbDebug);
                    Assert.Equal(usbId, connected[0].UsbDevice.USB_ID);

                    phone.SetState("none");
                    USBClient.GetInstance().update();

                    Assert.Equal(connected.Count, disconnected.Count);
                    Assert.All(disconnected, e => Assert.Equal(usbId, e.UsbDevice.USB_ID));
                }
            }
            finally
            {
                detector.UsbConnected -= onConnected;
                detector.UsbDisconnected -= onDisconnected;
                USBClient.GetInstance().update();
            }
        }
    }
}
