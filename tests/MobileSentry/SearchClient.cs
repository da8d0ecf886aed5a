using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using ClientUtils;
using MobileSentry;

namespace Tests.MobileSentry
{
    /// <summary>
    /// DetectDeviceType reads the client's version once, when it is first used, and counts phone
    /// stays only in a SEARCH client. This writes AutoUpgrade/configuration.xml in the folder above
    /// the test output for a SEARCH client (as the VersionInfo tests do), has DetectDeviceType read
    /// it, and then puts the file and the version cache back.
    /// </summary>
    internal static class SearchClient
    {
        private static readonly FieldInfo sCache = typeof(VersionInfo).GetField("sCachedVersionInfo", BindingFlags.NonPublic | BindingFlags.Static);

        public static DetectDeviceType Detector()
        {
            string dir = Path.Combine(new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent.FullName, "AutoUpgrade");
            string file = Path.Combine(dir, "configuration.xml");
            string kept = File.Exists(file) ? File.ReadAllText(file) : null;
            Directory.CreateDirectory(dir);
            File.WriteAllText(file, "<welralix><update-res version=\"2.3.1\" versioncode=\"231\" type=\"SEARCH\" clientVersionId=\"77\">"
                + "<name>Velrinix</name></update-res></welralix>");
            sCache.SetValue(null, null);
            try
            {
                return Instance();
            }
            finally
            {
                sCache.SetValue(null, null);
                if (kept == null)
                {
                    File.Delete(file);
                }
                else
                {
                    File.WriteAllText(file, kept);
                }
            }
        }

        /// <summary>
        /// Apart from Detector, so that DetectDeviceType is set up only once the file is written.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static DetectDeviceType Instance()
        {
            return DetectDeviceType.Instance;
        }
    }
}
