using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using IphoneConnection;
using iPhoneDevice;
using MobileConnector;
using MobileUtil2;
using Tests.Adb;
using Xunit;

namespace Tests.MobileUtil2
{
    /// <summary>
    /// A copy of the iPhone stand-in's folder, attached to Apple's device library stand-in (with the
    /// library installed) while the test runs; its USB device (usb.txt, state.txt) is plugged only
    /// while a test lists the folder in PluggedPhones.Dirs.
    /// </summary>
    internal sealed class IphonePhone : IDisposable
    {
        public const string Udid = "a1b2c3d4e5f60718293a4b5c6d7e8f9012345678";

        private readonly List<Mobile> mMobiles = new List<Mobile>();

        public IphonePhone(bool trusted)
        {
            Dir = Path.Combine(Path.GetTempPath(), "iphone-" + Guid.NewGuid().ToString("N"));
            TestPhone.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "iphone"), Dir);
            Set("trusted", trusted ? "true" : "false");
            IphoneMobileConnection.PollInterval = 50;
            MobileDevice.Support = SupportState.Installed;
            MobileDevice.DeviceDir = Dir;
        }

        public string Dir { get; private set; }

        /// <summary>
        /// Sets a value of device.txt.
        /// </summary>
        public void Set(string key, string value)
        {
            string file = Path.Combine(Dir, "device.txt");
            List<string> lines = new List<string>(File.ReadAllLines(file));
            lines.RemoveAll(l => l.StartsWith(key + "="));
            lines.Add(key + "=" + value);
            File.WriteAllLines(file, lines.ToArray());
        }

        /// <summary>
        /// An IphoneMobile on a new connector, connected (disconnected on Dispose).
        /// </summary>
        public IphoneMobile Connect()
        {
            IphoneMobile mobile = new IphoneMobile(new IphoneMobileConnector());
            bool connected = false;
            mobile.PhoneConnected += (sender, e) => connected = true;
            mMobiles.Add(mobile);
            mobile.connect();
            Assert.True(TestPhone.WaitFor(() => connected));
            return mobile;
        }

        /// <summary>
        /// An app package: Payload/App.app with an XML Info.plist and the app's program.
        /// </summary>
        public string MakeIpa(string id, string name, string version)
        {
            string file = Path.Combine(Dir, name + ".ipa");
            using (ZipArchive zip = new ZipArchive(File.Create(file), ZipArchiveMode.Create))
            {
                Write(zip, "Payload/App.app/Info.plist", "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n"
                    + "<!DOCTYPE plist PUBLIC \"-//Apple//DTD PLIST 1.0//EN\" \"http://www.apple.com/DTDs/PropertyList-1.0.dtd\">\n"
                    + "<plist version=\"1.0\"><dict><key>CFBundleIdentifier</key><string>" + id + "</string>"
                    + "<key>CFBundleDisplayName</key><string>" + name + "</string>"
                    + "<key>CFBundleShortVersionString</key><string>" + version + "</string></dict></plist>");
                Write(zip, "Payload/App.app/App", new string('x', 4096));
            }
            return file;
        }

        public void Dispose()
        {
            foreach (Mobile mobile in mMobiles)
            {
                mobile.disconnect();
            }
            MobileDevice.DeviceDir = null;
            MobileDevice.Support = null;
            TestPhone.WaitFor(() =>
            {
                try
                {
                    Directory.Delete(Dir, true);
                    return true;
                }
                catch (IOException)
                {
                    return false;
                }
            });
        }

        private static void Write(ZipArchive zip, string name, string text)
        {
            using (Stream stream = zip.CreateEntry(name).Open())
            {
                byte[] bytes = Encoding.UTF8.GetBytes(text);
                stream.Write(bytes, 0, bytes.Length);
            }
        }
    }
}
