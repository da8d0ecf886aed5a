using System;
using System.IO;
using iPhoneDevice;

namespace Tests.iPhoneMedia
{
    /// <summary>
    /// A fake iPhone's folder (present and trusted, with an empty media folder fs/), attached to
    /// the device library's stand-in while the test runs.
    /// </summary>
    internal sealed class FakeIphone : IDisposable
    {
        public FakeIphone()
        {
            Dir = Path.Combine(Path.GetTempPath(), "iphone-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Dir, "fs"));
            File.WriteAllLines(Path.Combine(Dir, "device.txt"), new[]
            {
                "present=true", "trusted=true", "jailbroken=false",
                "UniqueDeviceID=a1b2c3d4e5f60718293a4b5c6d7e8f9012345678", "ProductType=iPhone6,2", "ModelNumber=MG4A2", "ProductVersion=8.1.2"
            });
            MobileDevice.Support = SupportState.Installed;
            MobileDevice.DeviceDir = Dir;
        }

        public string Dir { get; private set; }

        /// <summary>
        /// The local file of a path of the phone's media folder.
        /// </summary>
        public string Fs(string devicePath)
        {
            return Path.Combine(Dir, "fs", devicePath.TrimStart('/').Replace('/', Path.DirectorySeparatorChar));
        }

        public void Dispose()
        {
            MobileDevice.DeviceDir = null;
            MobileDevice.Support = null;
            Directory.Delete(Dir, true);
        }
    }
}
