/*
 * Reads EXIF metadata through System.Drawing property items and fills a GPSData. The file-name
 * overload loads the image, hands it to the Image overload, adds the file size and disposes the
 * image. The Image overload checks each tag id with ExistsID before fetching it. It converts the
 * GPS rational triples to decimal degrees via FormatTagRational and parses the capture time via
 * FormatTagAscii and FormatDateTime. Missing tags leave the GPSData defaults in place.
 */
namespace iPhoneMedia
{
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Globalization;
    using System.IO;
    using System.Text;

    public static partial class ImageGPSInfoHelper
    {
        /// <summary>
        /// Byte widths of EXIF value types; a RATIONAL is two 32-bit unsigned integers, which is
        /// why FormatTagRational steps by 8.
        /// </summary>
        private const int BYTEJUMP_LONG = 4;
        private const int BYTEJUMP_RATIONAL = 8;
        private const int BYTEJUMP_SHORT = 2;
        private const int BYTEJUMP_SLONG = 4;
        private const int BYTEJUMP_SRATIONAL = 8;
        private const string DOUBLETYPE_FORMAT = "0.0####";
        private const string EastLongitude = "东经";
        private const string NorthLatitude = "北纬";
        /// <summary>
        /// 0x9003 is the EXIF DateTimeOriginal tag and 1 to 4 are GPSLatitudeRef, GPSLatitude,
        /// GPSLongitudeRef and GPSLongitude; GetGPSData uses the same numbers as literals.
        /// </summary>
        private const int PropertyDateTimeId = 0x9003;
        private const int PropertyLatitudeId = 2;
        private const int PropertyLatitudeRefId = 1;
        private const int PropertyLongitudeId = 4;
        private const int PropertyLongitudeRefId = 3;
        private const string SouthLatitude = "南纬";
        private const string WestLongitude = "西经";

        /// <summary>
        /// Linear scan of the image's id list, needed because Image.GetPropertyItem throws
        /// ArgumentException for an id the image does not carry.
        /// </summary>
        private static bool ExistsID(int[] idArray, int idParam)
        {
            foreach (int num in idArray)
            {
                if (num == idParam)
                {
                    return true;
                }
            }
            return false;
        }

        private static DateTime FormatDateTime(string str)
        {
            DateTime time;
            if (!string.IsNullOrEmpty(str))
            {
                // Only the date part's colons become dashes, so "YYYY:MM:DD hh:mm:ss" turns into
                // "YYYY-MM-DD hh:mm:ss", which TryParse accepts; the input must contain a space.
                // Null or empty skips the rewrite and ends in DateTime.MinValue.
                string[] strArray = str.Split(new char[] { ' ' });
                str = strArray[0].Replace(":", "-") + " " + strArray[1];
            }
            // TryParse uses the current culture; any failure returns DateTime.MinValue, the same
            // default GPSData starts with.
            if (DateTime.TryParse(str, out time))
            {
                return time;
            }
            return DateTime.MinValue;
        }

        private static string FormatTagAscii(PropertyItem propItem)
        {
            // EXIF ASCII values end with a NUL byte, so Len - 1 leaves it out of the string.
            return Encoding.ASCII.GetString(propItem.Value, 0, propItem.Len - 1);
        }

        private static string FormatTagRational(PropertyItem propItem)
        {
            string str = "";
            for (int i = 0; i < propItem.Len; i += 8)
            {
                double num3;
                // Each 8-byte entry is a UInt32 numerator then a UInt32 denominator; a zero
                // denominator yields 0 rather than infinity. Example: 39/1, 54/1, 3000/100 becomes
                // "39.0,54.0,30.0".
                uint num2 = BitConverter.ToUInt32(propItem.Value, i);
                if (BitConverter.ToUInt32(propItem.Value, i + 4) == 0)
                {
                    num3 = 0.0;
                }
                else
                {
                    num3 = num2 / ((double)BitConverter.ToUInt32(propItem.Value, i + 4));
                }
                // Invariant culture keeps the dot separator, so the double.Parse calls in
                // GetGPSData can read the values back.
                str = str + num3.ToString("0.0####", CultureInfo.InvariantCulture);
                if ((i + 8) < propItem.Len)
                {
                    str = str + ",";
                }
            }
            return str;
        }

        public static string GetFileSize(string fileName)
        {
            // FileInfo.Length in bytes as a decimal string; a missing file throws
            // FileNotFoundException.
            return new FileInfo(fileName).Length.ToString();
        }

        public static GPSData GetGPSData(Image img)
        {
            // Stays null only when img is null; otherwise ImageSize is always set, even when the
            // image has no properties.
            GPSData data = null;
            if (img != null)
            {
                GPSData data2 = new GPSData
                {
                    ImageSize = img.Width + " x " + img.Height
                };
                data = data2;
                if (img.PropertyIdList.Length > 0)
                {
                    string[] strArray = null;
                    int[] propertyIdList = img.PropertyIdList;
                    if (ExistsID(propertyIdList, 1))
                    {
                        data.LatitudeRef = FormatTagAscii(img.GetPropertyItem(1));
                    }
                    if (ExistsID(propertyIdList, 2))
                    {
                        data.Latitude = FormatTagRational(img.GetPropertyItem(2));
                        // LatitudeEx keeps the raw list before Latitude is overwritten with
                        // decimal degrees.
                        data.LatitudeEx = data.Latitude;
                        strArray = data.Latitude.Split(new char[] { ',' });
                        // Degrees + minutes/60 + seconds/3600, which needs all three list parts:
                        // "39.0,54.0,30.0" gives 39 + 0.9 + 0.008333 = 39.908333. The result is
                        // never negative; LatitudeRef carries the hemisphere.
                        double num2 = ((double.Parse(strArray[0], CultureInfo.InvariantCulture) + (double.Parse(strArray[1], CultureInfo.InvariantCulture) / 60.0)) + (double.Parse(strArray[2], CultureInfo.InvariantCulture) / 3600.0));
                        data.Latitude = num2.ToString("r");
                    }
                    if (ExistsID(propertyIdList, 3))
                    {
                        data.LongitudeRef = FormatTagAscii(img.GetPropertyItem(3));
                    }
                    if (ExistsID(propertyIdList, 4))
                    {
                        data.Longitude = FormatTagRational(img.GetPropertyItem(4));
                        data.LongitudeEx = data.Longitude;
                        strArray = data.Longitude.Split(new char[] { ',' });
                        // Same conversion as latitude: raw list kept in LongitudeEx, decimal
                        // degrees in Longitude.
                        data.Longitude = ((((double.Parse(strArray[0], CultureInfo.InvariantCulture) + (double.Parse(strArray[1], CultureInfo.InvariantCulture) / 60.0)) + (double.Parse(strArray[2], CultureInfo.InvariantCulture) / 3600.0)).ToString("r")));
                    }
                    if (ExistsID(propertyIdList, 0x9003))
                    {
                        data.Datetime = FormatTagAscii(img.GetPropertyItem(0x9003));
                        // Datetime keeps the raw text; DatetimeEx gets the parsed value, or
                        // MinValue if parsing fails.
                        data.DatetimeEx = FormatDateTime(data.Datetime);
                    }
                }
            }
            return data;
        }

        public static GPSData GetGPSData(string fileName)
        {
            GPSData gPSData = null;
            Image imageFormFile = null;
            try
            {
                imageFormFile = GetImageFormFile(fileName);
            }
            catch (Exception)
            {
                // A load failure of any kind returns null, so this overload's callers get no
                // FileSize in that case.
                return gPSData;
            }
            gPSData = GetGPSData(imageFormFile);
            // Ensures a GPSData exists so FileSize can still be set when the Image overload
            // returns null.
            if (gPSData == null)
            {
                gPSData = new GPSData();
            }
            // The size is read from the file on disk, not from the loaded image.
            gPSData.FileSize = GetFileSize(fileName);
            if (imageFormFile != null)
            {
                // Dispose runs only after every property read, since a disposed Image can no
                // longer serve GetPropertyItem.
                imageFormFile.Dispose();
            }
            imageFormFile = null;
            return gPSData;
        }
    }
}
