/*
 * Mutable holder for what ImageGPSInfoHelper reads from an image: pixel size, file size, GPS
 * latitude and longitude with their reference letters, and the capture time as text and as a
 * parsed value. Every string starts empty rather than null, so callers can read any value without
 * null checks even when the image lacked that tag.
 */
namespace iPhoneMedia
{
    using System;

    public class GPSData
    {
        /// <summary>
        /// Raw EXIF timestamp text as stored in the image, in the form "YYYY:MM:DD hh:mm:ss".
        /// </summary>
        private string _datetime = string.Empty;
        /// <summary>
        /// Parsed form of _datetime; DateTime.MinValue means the tag was absent or could not be
        /// parsed.
        /// </summary>
        private DateTime _datetimeEx = DateTime.MinValue;
        /// <summary>
        /// File length in bytes as a decimal string, filled only by the file-name overload of
        /// GetGPSData.
        /// </summary>
        private string _fileSize = string.Empty;
        private string _imageSize = string.Empty;
        /// <summary>
        /// GetGPSData sets this to unsigned decimal degrees in "r" format; the hemisphere stays in
        /// _latitudeRef.
        /// </summary>
        private string _latitude = string.Empty;
        /// <summary>
        /// The comma-separated degrees, minutes and seconds list before conversion, e.g.
        /// "39.0,54.0,30.0".
        /// </summary>
        private string _latitudeEx = string.Empty;
        private string _latitudeRef = string.Empty;
        /// <summary>
        /// Same layout as latitude: decimal degrees here, the raw list in _longitudeEx, the
        /// hemisphere letter in _longitudeRef.
        /// </summary>
        private string _longitude = string.Empty;
        private string _longitudeEx = string.Empty;
        private string _longitudeRef = string.Empty;

        public string Datetime
        {
            get
            {
                return this._datetime;
            }
            set
            {
                this._datetime = value;
            }
        }

        public DateTime DatetimeEx
        {
            get
            {
                return this._datetimeEx;
            }
            set
            {
                this._datetimeEx = value;
            }
        }

        public string FileSize
        {
            get
            {
                return this._fileSize;
            }
            set
            {
                this._fileSize = value;
            }
        }

        public string ImageSize
        {
            get
            {
                return this._imageSize;
            }
            set
            {
                this._imageSize = value;
            }
        }

        public string Latitude
        {
            get
            {
                return this._latitude;
            }
            set
            {
                this._latitude = value;
            }
        }

        public string LatitudeEx
        {
            get
            {
                return this._latitudeEx;
            }
            set
            {
                this._latitudeEx = value;
            }
        }

        public string LatitudeRef
        {
            get
            {
                return this._latitudeRef;
            }
            set
            {
                this._latitudeRef = value;
            }
        }

        public string Longitude
        {
            get
            {
                return this._longitude;
            }
            set
            {
                this._longitude = value;
            }
        }

        public string LongitudeEx
        {
            get
            {
                return this._longitudeEx;
            }
            set
            {
                this._longitudeEx = value;
            }
        }

        public string LongitudeRef
        {
            get
            {
                return this._longitudeRef;
            }
            set
            {
                this._longitudeRef = value;
            }
        }
    }
}
