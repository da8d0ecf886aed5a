using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using iPhoneMedia;
using Xunit;

namespace Tests.iPhoneMedia
{
    public class ImageGPSInfoHelperTests
    {
        /// <summary>
        /// The GPS position (degrees, minutes, seconds to decimal) and the shooting time of a
        /// photo's EXIF data.
        /// </summary>
        [Fact]
        public void ReadsGpsPositionAndShootingTime()
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".jpg");
            try
            {
                File.WriteAllBytes(file, JpegWithExif());
                GPSData data = ImageGPSInfoHelper.GetGPSData(file);

                Assert.Equal("N", data.LatitudeRef);
                Assert.Equal(22.504166666666666, double.Parse(data.Latitude), 9);
                Assert.Equal("E", data.LongitudeRef);
                Assert.Equal(114.25, double.Parse(data.Longitude), 9);
                Assert.Equal(new DateTime(2014, 5, 6, 7, 8, 9), data.DatetimeEx);
                Assert.Equal("8 x 8", data.ImageSize);
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// An 8x8 JPEG with an EXIF block: GPS 22°30'15" N, 114°15'0" E, taken 2014:05:06 07:08:09.
        /// </summary>
        private static byte[] JpegWithExif()
        {
            byte[] jpeg;
            using (Bitmap bitmap = new Bitmap(8, 8))
            using (MemoryStream stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Jpeg);
                jpeg = stream.ToArray();
            }
            // TIFF: header, IFD0 (Exif and GPS pointers) at 8, Exif IFD at 38, GPS IFD at 56, data at 110.
            List<byte> tiff = new List<byte>(Encoding.ASCII.GetBytes("II*\0"));
            tiff.AddRange(BitConverter.GetBytes(8));
            Ifd(tiff, new[] { Entry(0x8769, 4, 1, 38), Entry(0x8825, 4, 1, 56) });
            Ifd(tiff, new[] { Entry(0x9003, 2, 20, 110) });
            Ifd(tiff, new[] { Entry(1, 2, 2, 'N'), Entry(2, 5, 3, 130), Entry(3, 2, 2, 'E'), Entry(4, 5, 3, 154) });
            tiff.AddRange(Encoding.ASCII.GetBytes("2014:05:06 07:08:09\0"));
            foreach (int n in new[] { 22, 1, 30, 1, 1500, 100, 114, 1, 15, 1, 0, 1 })
            {
                tiff.AddRange(BitConverter.GetBytes(n));
            }
            List<byte> app1 = new List<byte> { 0xFF, 0xE1, (byte)((tiff.Count + 8) >> 8), (byte)(tiff.Count + 8) };
            app1.AddRange(Encoding.ASCII.GetBytes("Exif\0\0"));
            app1.AddRange(tiff);
            List<byte> result = new List<byte> { jpeg[0], jpeg[1] };
            result.AddRange(app1);
            for (int i = 2; i < jpeg.Length; i++)
            {
                result.Add(jpeg[i]);
            }
            return result.ToArray();
        }

        private static byte[] Entry(int tag, int type, int count, int value)
        {
            List<byte> entry = new List<byte>(BitConverter.GetBytes((ushort)tag));
            entry.AddRange(BitConverter.GetBytes((ushort)type));
            entry.AddRange(BitConverter.GetBytes(count));
            entry.AddRange(BitConverter.GetBytes(value));
            return entry.ToArray();
        }

        private static void Ifd(List<byte> tiff, byte[][] entries)
        {
            tiff.AddRange(BitConverter.GetBytes((ushort)entries.Length));
            foreach (byte[] entry in entries)
            {
                tiff.AddRange(entry);
            }
            tiff.AddRange(BitConverter.GetBytes(0));
        }
    }
}
