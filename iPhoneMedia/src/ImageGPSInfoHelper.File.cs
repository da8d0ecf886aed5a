using System.Drawing;

namespace iPhoneMedia
{
    public static partial class ImageGPSInfoHelper
    {
        /// <summary>
        /// An image read from a file, with its property items (EXIF).
        /// </summary>
        public static Image GetImageFormFile(string fileName)
        {
            return ImageHelper.GetImageFormFile(fileName);
        }
    }
}
