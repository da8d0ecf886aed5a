using System;
using System.IO;
using System.Reflection;
using ClientUtils;
using Tools;
using Xunit;

namespace Tests.ClientUtils
{
    /// <summary>
    /// The client's version, read from AutoUpgrade/configuration.xml in the folder above the program
    /// folder (here the folder above the test output). The version is cached per process, so the
    /// test clears the cache before and after.
    /// </summary>
    public class VersionInfoTests
    {
        private static readonly FieldInfo sCache = typeof(VersionInfo).GetField("sCachedVersionInfo", BindingFlags.NonPublic | BindingFlags.Static);

        [Fact]
        public void VersionTypeAndNameComeFromTheUpgradeConfiguration()
        {
            string dir = Path.Combine(new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent.FullName, "AutoUpgrade");
            string file = Path.Combine(dir, "configuration.xml");
            string kept = File.Exists(file) ? File.ReadAllText(file) : null;
            Directory.CreateDirectory(dir);
            File.WriteAllText(file, "<welralix><update-res version=\"2.3.1\" versioncode=\"231\" type=\"FlipView\" clientVersionId=\"77\">"
                + "<name>Velrinix Shop</name></update-res></welralix>");
            sCache.SetValue(null, null);
            try
            {
                object error;
                VersionInfo info = VersionInfo.GetCurrentVersionInfo(out error);

                Assert.Null(error);
                Assert.Equal("2.3.1", info.Version);
                Assert.Equal("231", info.VersionCode);
                Assert.Equal("77", info.ClientVersionId);
                Assert.Equal(ClientTypeMode.FlipView, info.ClientTypeMode);
                Assert.Equal("Velrinix Shop", info.Name);
                Assert.Equal("1", info.IsPub);
                Assert.Same(info, VersionInfo.GetCurrentVersionInfo());
                Assert.Equal("2.3.1", VersionInfo.GetVersion());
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
    }
}
