/*
 * Holds a device's type and its file-system free and total byte counts as plain get/set
 * properties. Nothing here computes or checks them, so any values, including negatives or free
 * above total, are stored as given.
 */
namespace iPhoneMedia
{
    public class MobileDeviceInfo
    {
        private MobileDeviceInfoEnum deviceType;
        private double fSFreeBytes;
        private double fSTotalBytes;
        public MobileDeviceInfoEnum DeviceType
        {
            get {
                return this.deviceType;
            }
            set {
                this.deviceType = value;
            }
        }

        public double FSFreeBytes
        {
            get {
                return this.fSFreeBytes;
            }
            set { 
                this.fSFreeBytes = value; 
            }
        }
        public double FSTotalBytes
        {
            get { 
                return this.fSTotalBytes; 
            }
            set { 
                this.fSTotalBytes = value; 
            }
        }
    }
}
