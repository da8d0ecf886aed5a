using System;
using USB;

namespace MobileSentry
{
    /// <summary>
    /// Tells phones from other USB devices by their compatible id: a phone shows itself as a
    /// composite device, a still-image (MTP/PTP) device or a vendor-class device; Apple's vendor id
    /// makes it an iPhone, any other vendor id an Android phone. Other devices of these classes
    /// that are plugged before the first phone are on DetectDeviceType's ignore list.
    /// </summary>
    public class UsbDeviceManager
    {
        /// <summary>
        /// Compatible ids (upper case, after the enumerator) of the device classes a phone shows.
        /// </summary>
        private static readonly string[] PHONE_CLASSES = { @"\DEVCLASS_00", @"\DEVCLASS_EF", @"\COMPOSITE", @"\CLASS_06", @"\CLASS_FF" };

        private static readonly UsbDeviceManager sInstance = new UsbDeviceManager();

        private UsbDeviceManager()
        {
        }

        public static UsbDeviceManager GetInstance()
        {
            return sInstance;
        }

        /// <summary>
        /// A phone's device whose vendor is not Apple.
        /// </summary>
        public bool CheckAndroidMobile(USBDevice usbDevice)
        {
            return usbDevice.VID != "" && String.Compare(usbDevice.VID, DetectDeviceType.APPLE_VID, true) != 0 && IsPhoneClass(usbDevice);
        }

        /// <summary>
        /// A phone's device whose vendor is Apple (an iPhone, iPad or iPod, not a keyboard or mouse).
        /// </summary>
        public bool CheckAppleMobile(USBDevice usbDevice)
        {
            return String.Compare(usbDevice.VID, DetectDeviceType.APPLE_VID, true) == 0 && IsPhoneClass(usbDevice);
        }

        private static bool IsPhoneClass(USBDevice usbDevice)
        {
            string id = (usbDevice.CompatibleId ?? "").ToUpper();
            return Array.Exists(PHONE_CLASSES, c => id.Contains(c));
        }
    }
}
