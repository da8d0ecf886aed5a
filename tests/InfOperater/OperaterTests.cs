using System.IO;
using InfOperater;
using Xunit;

namespace Tests.InfOperater
{
    public class OperaterTests
    {
        [Fact]
        public void DriverFilesAreEncryptedIndexedAndDecrypted()
        {
            string dir = Path.Combine(Path.GetTempPath(), "infoperater-" + Path.GetRandomFileName()) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(dir);
            string inf = "[Standard.NTx86]\r\n%DeviceDesc%=DriverInstall, USB\\VID_0BB4&PID_0C02\r\n"
                + "[Standard.NTamd64]\r\n%DeviceDesc%=DriverInstall, USB\\VID_0BB4&PID_0C02\r\n";
            File.WriteAllText(dir + "android.inf", inf);
            // One line may list several hardware ids.
            File.WriteAllText(dir + "pixel.inf", "[Standard.NTx86]\r\n%Pixel%=Install, USB\\VID_18D1&PID_4EE2, USB\\VID_18D1&PID_4EE7\r\n"
                + "[Standard.NTamd64]\r\n%Pixel%=Install, USB\\VID_18D1&PID_4EE2, USB\\VID_18D1&PID_4EE7\r\n");
            Operater op = Operater.GetInstance();

            op.EncryptionAllFilesInf(dir);

            Assert.False(File.Exists(dir + "android.inf"));
            Assert.NotEqual(inf, File.ReadAllText(dir + "android.inf.lx"));
            Assert.True(File.Exists(dir + "Dictionary5.md5.lx"));
            Assert.Equal(dir + "android.inf.lx", op.GetDriverPathAndInstall(dir + "Dictionary5.md5.lx", "USB\\VID_0BB4&PID_0C02"));
            Assert.Null(op.GetDriverPathAndInstall(dir + "Dictionary5.md5.lx", "USB\\VID_0000&PID_0000"));
            Assert.Equal(dir + "pixel.inf.lx", op.GetDriverPathAndInstall(dir + "Dictionary5.md5.lx", "USB\\VID_18D1&PID_4EE2"));
            Assert.Equal(dir + "pixel.inf.lx", op.GetDriverPathAndInstall(dir + "Dictionary5.md5.lx", "USB\\VID_18D1&PID_4EE7"));
            Assert.True(op.UnEncryptionFiles(dir + "android.inf.lx"));
            Assert.Equal(inf, File.ReadAllText(dir + "android.inf"));
        }
    }
}
