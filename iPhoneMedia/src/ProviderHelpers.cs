using System;
using System.Drawing;
using System.IO;
using Nt.Tool;

namespace iPhoneMedia
{
    /// <summary>
    /// Helpers shared by the providers: temporary files, the photo thumbnail size, the device's
    /// version and storage.
    /// </summary>
    public static class ProviderCommonHelper
    {
        /// <summary>
        /// The size of the thumbnails made from whole photos.
        /// </summary>
        public static readonly Size PhotoSize = new Size(120, 120);

        /// <summary>
        /// A new path in the program's temporary folder (nothing made there yet).
        /// </summary>
        public static string GetTempFileName()
        {
            return UTool.GetAppTempPathFile();
        }

        public static bool IsDeviceViersionAbove500(Form1 device)
        {
            return PhotoManagerHelper.IsDeviceViersionAbove500(device);
        }

        /// <summary>
        /// Whether the phone's free data space (lockdown TotalDataAvailable) holds the files.
        /// </summary>
        public static bool CheckMemoryStorage(Form1 device, string[] files)
        {
            long needed = 0;
            foreach (string file in files)
            {
                needed += new FileInfo(file).Length;
            }
            long available;
            return long.TryParse(device.Value("TotalDataAvailable"), out available) && available > needed;
        }
    }

    /// <summary>
    /// Helpers of the provider: local folders, progress steps, photo details and thumbnails.
    /// </summary>
    public static class ProviderHelper
    {
        /// <summary>
        /// Empties (or makes) a folder and gives its path.
        /// </summary>
        public static string ClearAndCreateNewFolder(string folder)
        {
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// The share done, in percent.
        /// </summary>
        public static double GetCurrentStep(long total, long done)
        {
            return total <= 0 ? 0 : done * 100.0 / total;
        }

        /// <summary>
        /// Reads a photo's file on the phone into its details.
        /// </summary>
        public static void FillPhotoDetailInfo(Form1 device, IPhoto photo)
        {
            photo.DeviceFileInfo = device.FileTool.GetFileInfo(photo.RemotePath);
            photo.UpdateDetailInfo();
        }

        /// <summary>
        /// Makes a photo's thumbnail and saves it to its local file.
        /// </summary>
        public static Image CreateThumbnail(string sourceFile, string thumbFile, Size size)
        {
            using (Image image = ImageHelper.GetImageFormFile(sourceFile))
            {
                Image thumb = ImageHelper.MakeThumbnail(image, size.Width, size.Height);
                Directory.CreateDirectory(Path.GetDirectoryName(thumbFile));
                thumb.Save(thumbFile);
                return thumb;
            }
        }
    }

    /// <summary>
    /// The phone's times: seconds since 2001-01-01 (Apple's reference date), local time.
    /// </summary>
    public static class Common
    {
        private static readonly DateTime ReferenceDate = new DateTime(2001, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static DateTime GetPcTime(long phoneTime)
        {
            return ReferenceDate.AddSeconds(phoneTime).ToLocalTime();
        }

        public static long GetPhoneTime(DateTime pcTime)
        {
            return (long)(pcTime.ToUniversalTime() - ReferenceDate).TotalSeconds;
        }
    }
}
