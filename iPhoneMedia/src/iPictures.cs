/*
 * Holds the metadata of one picture record, with device-side and local paths for the picture and
 * its thumbnail, mostly as plain fields and pass-through properties. GenerateLocalPath builds a
 * local file path from filename and zmodificationdate. When no folder is passed, it uses the
 * directory of ThumbLocPath, so set that first.
 */
using System;
using System.Data.SQLite;
using System.IO;

namespace iPhoneMedia
{
	public class iPictures
	{
		/// <summary>
		/// Stays DateTime.MinValue until a caller assigns lastWriteDate_OnDB.
		/// </summary>
		private DateTime _lastWriteDate_OnDB = DateTime.MinValue;
		private string _MetadataPath = string.Empty;

		public long captureTime;
		public string directory;
		public long duration;
		public string filename;
		public int flagged;
		public int height;
		private long m_fileSize;
		private string m_PiciPath = string.Empty;
		private string m_PicLocPath = string.Empty;
		private string m_ThumbiPath = string.Empty;
		private string m_ThumbLocPath = string.Empty;
		/// <summary>
		/// Each instance starts with its own random Guid, independent of the string uuid property.
		/// </summary>
		private Guid m_uuid = Guid.NewGuid();
		public int orientation;
		public int primaryKey;
		public DateTime recordModDate;
		public int thumbnailIndex;
		public string title;
		public int type;
		public int userRating;
		public int width;

		public string zdatecreated;
		public string zmodificationdate;

		public string GenerateLocalPath()
		{
			return GenerateLocalPath(string.Empty);
		}

		/// <summary>
		/// Example: folder "C:\cache", filename "IMG_1", zmodificationdate "20" gives
		/// "C:\cache\IMG_1.20". An empty folder with an empty ThumbLocPath yields just the file
		/// name. A null folder with an empty ThumbLocPath reaches Path.Combine as null, which
		/// throws.
		/// </summary>
		public string GenerateLocalPath(string folder)
		{
			if (string.IsNullOrEmpty(folder) && !(string.IsNullOrEmpty(ThumbLocPath)))
				folder = Path.GetDirectoryName(ThumbLocPath);

			return Path.Combine(folder, filename + "." + zmodificationdate);
		}


		public long FileSize
		{
			get { return m_fileSize; }
			set { m_fileSize = value; }
		}


		public double GPS_Latitude { get; set; }

		public double GPS_Longitude { get; set; }

		public DateTime lastWriteDate_OnDB
		{
			get { return _lastWriteDate_OnDB; }
			set { _lastWriteDate_OnDB = value; }
		}

		public string MetadataPath
		{
			get { return _MetadataPath; }
			set { _MetadataPath = value; }
		}

		public string PiciPath
		{
			get { return m_PiciPath; }
			set { m_PiciPath = value; }
		}

		public string PicLocPath
		{
			get { return m_PicLocPath; }
			set { m_PicLocPath = value; }
		}

		public string ThumbiPath
		{
			get { return m_ThumbiPath; }
			set { m_ThumbiPath = value; }
		}

		public string ThumbLocPath
		{
			get { return m_ThumbLocPath; }
			set { m_ThumbLocPath = value; }
		}

		public string uuid { get; set; }

		public Guid UUID
		{
			get { return m_uuid; }
			set { m_uuid = value; }
		}
	}
}
