using System.Drawing;

namespace iPhoneMedia
{
    public static partial class ImageHelper
    {
        /// <summary>
        /// An image read from a file, with its property items (EXIF); the file stays open until the
        /// image is disposed.
        /// </summary>
        public static Image GetImageFormFile(string fileName)
        {
            return Image.FromFile(fileName);
        }
    }
}
