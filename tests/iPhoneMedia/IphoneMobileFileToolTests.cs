using System;
using System.IO;
using iPhoneMedia;
using Xunit;

namespace Tests.iPhoneMedia
{
    [Collection("AssistantDataProvider")]
    public class IphoneMobileFileToolTests
    {
        /// <summary>
        /// The device form's file tool copies a photo to the phone, finds, lists, describes,
        /// downloads and deletes it over AFC.
        /// </summary>
        [Fact]
        public void CopiesListsDownloadsAndDeletesPhoneFiles()
        {
            using (FakeIphone phone = new FakeIphone())
            {
                Form1 form = new Form1();
                Assert.True(form.IsConnected);
                IphoneMobileFileTool tool = form.FileTool;
                Assert.True(tool.IsConnected);
                string local = Path.Combine(phone.Dir, "photo.jpg");
                File.WriteAllBytes(local, new byte[] { 1, 2, 3, 4, 5 });

                Assert.True(tool.CreateDirectory("/DCIM/100APPLE"));
                Assert.True(tool.CopyToPhone(local, "/DCIM/100APPLE/IMG_0001.JPG", null));
                Assert.Equal(new byte[] { 1, 2, 3, 4, 5 }, File.ReadAllBytes(phone.Fs("/DCIM/100APPLE/IMG_0001.JPG")));
                Assert.True(tool.Exists("/DCIM/100APPLE/IMG_0001.JPG"));
                Assert.Equal(new[] { "IMG_0001.JPG" }, tool.GetFiles("/DCIM/100APPLE", false));
                Assert.Equal(new[] { "100APPLE" }, tool.GetFiles("/DCIM", true));
                DeviceFileInfo info = tool.GetFileInfo("/DCIM/100APPLE/IMG_0001.JPG");
                Assert.Equal(5, info.Size);
                Assert.False(info.IsDir);
                Assert.True(tool.IsAFCConnectionValid());

                string back = Path.Combine(phone.Dir, "back.jpg");
                Assert.True(tool.DownFromPhone("/DCIM/100APPLE/IMG_0001.JPG", back));
                Assert.Equal(new byte[] { 1, 2, 3, 4, 5 }, File.ReadAllBytes(back));

                Assert.True(tool.DeleteFile("/DCIM/100APPLE/IMG_0001.JPG"));
                Assert.False(tool.Exists("/DCIM/100APPLE/IMG_0001.JPG"));
            }
        }

        /// <summary>
        /// A download of a missing phone file fails and leaves no old file at the target; a folder
        /// is no file to download; listing a missing folder throws.
        /// </summary>
        [Fact]
        public void DownloadOfMissingFileOrFolderFails()
        {
            using (FakeIphone phone = new FakeIphone())
            {
                IphoneMobileFileTool tool = new Form1().FileTool;
                Directory.CreateDirectory(phone.Fs("/DCIM"));
                string target = Path.Combine(phone.Dir, "old.jpg");
                File.WriteAllText(target, "old");

                Assert.False(tool.DownFromPhone("/DCIM/IMG_9999.JPG", target));
                Assert.False(File.Exists(target));
                Assert.False(tool.DownFromPhone("/DCIM", target));
                Assert.Throws<Exception>(() => tool.GetFiles("/Missing", true));
            }
        }

        /// <summary>
        /// Without an attached iPhone the form is not connected and has no file tool.
        /// </summary>
        [Fact]
        public void FormWithoutIphoneIsNotConnected()
        {
            using (FakeIphone phone = new FakeIphone())
            {
                File.AppendAllText(Path.Combine(phone.Dir, "device.txt"), "present=false\n");
                Form1 form = new Form1();
                Assert.False(form.IsConnected);
                Assert.Null(form.FileTool);
            }
        }
    }
}
