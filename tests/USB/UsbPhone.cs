using System;
using System.Collections.Generic;
using System.IO;
using WindowsDevices;

namespace Tests.USB
{
    /// <summary>
    /// A phone folder of the Windows device stand-in, plugged (the only one) while the test runs.
    /// </summary>
    internal sealed class UsbPhone : IDisposable
    {
        public const string UsbId = "VID_18D1&PID_4EE2";
        public const string HardwareId = @"USB\VID_18D1&PID_4EE2";
        public const string InstanceId = @"USB\VID_18D1&PID_4EE2\VX0123456789";
        public const string AdbInstanceId = @"USB\VID_18D1&PID_4EE2&MI_01\6&2C3E4F5A&0&0001";

        public UsbPhone(string state)
        {
            Dir = Path.Combine(Path.GetTempPath(), "usbphone-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            File.WriteAllLines(Path.Combine(Dir, "usb.txt"), new string[]
            {
                "hardwareId=" + HardwareId,
                @"compatibleId=USB\DevClass_00&SubClass_00&Prot_00;USB\COMPOSITE",
                "instanceId=" + InstanceId,
                @"adbHardwareId=USB\VID_18D1&PID_4EE2&MI_01",
                @"adbCompatibleId=USB\Class_ff&SubClass_42&Prot_01;USB\Class_ff&SubClass_42",
                "adbInstanceId=" + AdbInstanceId,
            });
            SetState(state);
            PluggedPhones.Dirs = new List<string> { Dir };
        }

        public string Dir { get; private set; }

        public void SetState(string state)
        {
            File.WriteAllText(Path.Combine(Dir, "state.txt"), state);
        }

        public void SetDriver(string text)
        {
            File.WriteAllText(Path.Combine(Dir, "driver.txt"), text);
        }

        public void Dispose()
        {
            PluggedPhones.Dirs = new List<string>();
            Directory.Delete(Dir, true);
        }
    }
}
