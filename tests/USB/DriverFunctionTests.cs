using System.ComponentModel;
using System.IO;
using USB;
using Xunit;

namespace Tests.USB
{
    /// <summary>
    /// Driver checks and installs of the phone's USB device over the Windows device stand-in.
    /// </summary>
    [Collection("UsbPhones")]
    public class DriverFunctionTests
    {
        [Fact]
        public void CheckDriverMapsTheDeviceProblem()
        {
            using (UsbPhone phone = new UsbPhone("device"))
            {
                Assert.Equal(0, DriverFunction.checkDriver(UsbPhone.HardwareId, UsbPhone.InstanceId));
                phone.SetDriver("usb=38");
                Assert.Equal(1, DriverFunction.checkDriver(UsbPhone.HardwareId, UsbPhone.InstanceId));
                phone.SetDriver("usb=28");
                Assert.Equal(2, DriverFunction.checkDriver(UsbPhone.HardwareId, UsbPhone.InstanceId));
                phone.SetState("none");
                Assert.Equal(-1, DriverFunction.checkDriver(UsbPhone.HardwareId, UsbPhone.InstanceId));
            }
        }

        [Fact]
        public void InstallFromInfStopsWhereTheWindowsInstallerStarts()
        {
            using (UsbPhone phone = new UsbPhone("device"))
            {
                phone.SetDriver("usb=28");
                string inf = Path.Combine(phone.Dir, "android.inf");
                File.WriteAllText(inf, "");

                // DPinstX64.exe / DPinstX86.exe is a Windows program that is not here.
                Assert.Throws<Win32Exception>(() => DriverFunction.installDriverFromInf(inf, UsbPhone.HardwareId, UsbPhone.InstanceId));
            }
        }

        [Fact]
        public void RemovedPhoneComesBackOnRefresh()
        {
            using (new UsbPhone("device"))
            {
                Assert.True(DeviceFunction.RemoveDevice(UsbPhone.UsbId));
                Assert.Empty(USBClient.getDeviceList());

                DriverFunction.refresh();
                Assert.Equal(2, USBClient.getDeviceList().Count);
            }
        }
    }
}
