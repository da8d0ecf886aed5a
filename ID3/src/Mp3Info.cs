/*
 * Gathers the tags, audio properties and file details of one media file into a single object, and
 * writes edited tags back. Loading picks a route by file extension. MP3 files are read from their
 * ID3v2 frames, with ID3v1 values filling any gaps and MediaInfo supplying audio details. Other
 * kinds named in Media_Kind are read through TagLib#. Every text property setter passes its value
 * through NormalizeText, so text is trimmed and a lone "0" becomes empty. Saving goes through
 * TagLib# for every kind, and MergeValues keeps the extra entries of existing multi-value tags.
 */
using System;
using System.Collections;
using System.IO;
using ID3.ID3v1Frame;
using ID3.ID3v2Frames.TextFrames;
using TagLib;
using File = TagLib.File;

namespace ID3
{
	public class Mp3Info : IDisposable
	{
		/// <summary>
		/// Default state: text fields are empty, numeric audio fields are -1 and ModifyDate is
		/// DateTime.MinValue, so a value that was never loaded can be told apart.
		/// </summary>
		public Mp3Info()
		{
			this.loadPlayTime = true;
			this.title = string.Empty;
			this.artist = string.Empty;
			this.albumArtist = string.Empty;
			this.sort = string.Empty;
			this.album = string.Empty;
			this.genre = string.Empty;
			this.comment = string.Empty;
			this.lyrics = string.Empty;
			this.year = string.Empty;
			this.composer = string.Empty;
			this.trackNumber = string.Empty;
			this.trackCount = string.Empty;
			this.diskNumber = string.Empty;
			this.diskCount = string.Empty;
			this.bpm = string.Empty;
			this.mpegVersion = string.Empty;
			this.layerVersion = string.Empty;
			this.lameTag = string.Empty;
			this.bitRate = -1;
			this.duration = -1.0;
			this.sampling = -1;
			this.soundTrack = string.Empty;
			this.xingHead = -1;
			this.mp3Head = -1;
			this.mp3Begin = -1;
			this.mp3Tail = -1;
			this.mp3Dna = string.Empty;
			this.filePath = string.Empty;
			this.fileHash = string.Empty;
			this.modifyDate = DateTime.MinValue;
			this.itemPid = string.Empty;
		}

		public Mp3Info(string file) : this(file, true)
		{
		}

		/// <summary>
		/// Sets the same defaults as the parameterless constructor before Load runs, so any field a
		/// loader leaves alone keeps them. loadPlayTime is set to true here; only the MP3 route
		/// replaces it with the argument.
		/// </summary>
		public Mp3Info(string file, bool loadPlayTime)
		{
			this.loadPlayTime = true;
			this.title = string.Empty;
			this.artist = string.Empty;
			this.albumArtist = string.Empty;
			this.sort = string.Empty;
			this.album = string.Empty;
			this.genre = string.Empty;
			this.comment = string.Empty;
			this.lyrics = string.Empty;
			this.year = string.Empty;
			this.composer = string.Empty;
			this.trackNumber = string.Empty;
			this.trackCount = string.Empty;
			this.diskNumber = string.Empty;
			this.diskCount = string.Empty;
			this.bpm = string.Empty;
			this.mpegVersion = string.Empty;
			this.layerVersion = string.Empty;
			this.lameTag = string.Empty;
			this.bitRate = -1;
			this.duration = -1.0;
			this.sampling = -1;
			this.soundTrack = string.Empty;
			this.xingHead = -1;
			this.mp3Head = -1;
			this.mp3Begin = -1;
			this.mp3Tail = -1;
			this.mp3Dna = string.Empty;
			this.filePath = string.Empty;
			this.fileHash = string.Empty;
			this.modifyDate = DateTime.MinValue;
			this.itemPid = string.Empty;
			this.Load(file, loadPlayTime);
		}

        private void Load(string path, bool loadPlayTime)
        {
            // The extension is compared in upper case without its dot, e.g. "song.Mp3" gives
            // "MP3".
            string text = Path.GetExtension(path).ToUpper();
            string text2 = text.TrimStart(new char[]
            {
                '.'
            });
            if (text2 == "MP3")
            {
                this.mediaKind = Media_Kind.MP3;
                this.LoadMp3(path, loadPlayTime);
                return;
            }
            // Other extensions are matched against Media_Kind names without regard to case. If
            // none matches, mediaKind keeps its previous value, and the file is still read through
            // TagLib#.
            IEnumerator enumerator = Enum.GetValues(typeof(Media_Kind)).GetEnumerator();
            while (enumerator.MoveNext())
            {
                Media_Kind kind = (Media_Kind)enumerator.Current;
                if (kind.ToString().ToUpper() == text2)
                {
                    this.mediaKind = kind;
                }
            }
            this.LoadWithTagLib(path);
        }

		/// <summary>
		/// Only suppresses finalization; the class holds no resource of its own to release here.
		/// </summary>
		public virtual void Dispose()
		{
			GC.SuppressFinalize(this);
		}

		~Mp3Info()
		{
			this.Dispose();
		}

        /// <summary>
        /// Reads properties and tags through TagLib#. Any exception is swallowed, so fields
        /// assigned before the failure keep their new values and the rest keep their defaults.
        /// </summary>
        private void LoadWithTagLib(string path)
        {
            try
            {
                File file = File.Create(path);
                // TagLib# reports the bitrate in kilobits per second; multiplying by 1000 stores
                // bits per second, e.g. 320 becomes 320000.
                this.BitRate = file.Properties.AudioBitrate * 1000;
                this.Duration = file.Properties.Duration.TotalSeconds;
                this.Sampling = file.Properties.AudioSampleRate;
                // The same fixed text is stored for every file read this way, whatever its channel
                // count.
                this.SoundTrack = "立体声";
                FileInfo fileInfo = new FileInfo(path);
                this.FilePath = fileInfo.FullName;
                this.ModifyDate = fileInfo.LastWriteTime;
                this.FileSize = fileInfo.Length;
                this.Title = file.Tag.Title;
                this.Artist = file.Tag.FirstPerformer;
                this.Album = file.Tag.Album;
                this.Genre = file.Tag.FirstGenre;
                // A tag that is absent comes back as 0, and the setter's NormalizeText turns "0"
                // into an empty string. The same happens to track, disc and BPM numbers.
                this.Year = file.Tag.Year.ToString();
                this.AlbumArtist = file.Tag.FirstAlbumArtist;
                this.Composer = file.Tag.FirstComposer;
                this.Sort = file.Tag.Grouping;
                this.TrackNumber = file.Tag.Track.ToString();
                this.TrackCount = file.Tag.TrackCount.ToString();
                this.DiskNumber = file.Tag.Disc.ToString();
                this.DiskCount = file.Tag.DiscCount.ToString();
                this.BPM = file.Tag.BeatsPerMinute.ToString();
                this.Comment = file.Tag.Comment;
                this.Lyrics = file.Tag.Lyrics ?? "";
                this.HasLyrics = this.Lyrics.Length > 0;
                this.VideoWidth = file.Properties.VideoWidth;
                this.VideoHeight = file.Properties.VideoHeight;
            }
            catch
            {
            }

            // Runs even after a failure above, so a file without a title falls back to its file
            // name, e.g. "a.flac" gives "a". If the failure came before FilePath was set, the
            // title stays empty.
            if (Title.Length == 0)
            {
                Title = Path.GetFileNameWithoutExtension(FilePath);
            }
        }

		/// <summary>
		/// Constructs the ID3v1 and ID3v2 readers and MediaInfo for the path. Audio details are
		/// copied from MediaInfo only when loadPlayTime is true; otherwise those fields keep -1 or
		/// empty.
		/// </summary>
		private void LoadMp3(string path, bool loadPlayTime)
		{
			this.loadPlayTime = loadPlayTime;
			this.tagV1 = new ID3v1(path, true);
			this.tagV2 = new ID3v2(path, true);
			this.mediaInfo = new MediaInfo(path, this.loadPlayTime);
			if (this.loadPlayTime)
			{
				this.MpegVersion = this.mediaInfo.MpegVersion;
				this.LayerVersion = this.mediaInfo.LayerVersion;
				this.LameTag = this.mediaInfo.LameTag;
				this.BitRate = this.mediaInfo.BitRate;
				this.Duration = this.mediaInfo.Duration;
				this.Sampling = this.mediaInfo.Sampling;
				this.SoundTrack = this.mediaInfo.SoundTrack;
				this.XingHead = this.mediaInfo.XingHead;
				this.Mp3Head = this.mediaInfo.Head;
				this.Mp3Tail = this.mediaInfo.Tail;
				this.Mp3DNA = this.mediaInfo.DNA;
				this.FileHash = this.mediaInfo.Hash;
			}
			FileInfo fileInfo = new FileInfo(path);
			this.FilePath = fileInfo.FullName;
			this.ModifyDate = fileInfo.LastWriteTime;
			this.FileSize = fileInfo.Length;
			// ID3v2 has priority: its frames are applied first, and ID3v1 values are used only for
			// fields still empty afterwards.
			if (this.tagV2.HaveTag)
			{
				this.Version_0 = this.tagV2.VersionInfo;
				// Frames are applied in order, so when a frame ID repeats, the last one wins.
				// Frame IDs not listed here are ignored.
				foreach (TextOnlyFrame textOnlyFrame in this.tagV2.TextFrames)
				{
					string frameID = textOnlyFrame.FrameID;
					string[] array;
					string[] array2;
					switch (frameID)
					{
					case "TIT2":
						this.Title = textOnlyFrame.Text;
						continue;
					case "TPE1":
						this.Artist = textOnlyFrame.Text;
						continue;
					case "TALB":
						this.Album = textOnlyFrame.Text;
						continue;
					case "TCON":
						// Genre values such as "(17)" are turned into names through Mp3Genre;
						// plain text passes through unchanged.
						this.Genre = Mp3Genre.GetStyleTextByValue(textOnlyFrame.Text);
						continue;
					case "TYER":
						// Only the first four characters are kept, e.g. "2004-05" gives "2004";
						// shorter text leaves Year as it was.
						if (textOnlyFrame.Text.Length >= 4)
						{
							this.Year = textOnlyFrame.Text.Substring(0, 4);
							continue;
						}
						continue;
					case "TPE2":
						this.AlbumArtist = textOnlyFrame.Text;
						continue;
					case "TCOM":
						this.Composer = textOnlyFrame.Text;
						continue;
					case "TIT1":
						this.Sort = textOnlyFrame.Text;
						continue;
					case "TRCK":
						// "3/12" gives track 3 of 12. A frame of only "/" or empty text leaves no
						// parts, and the track fields are then left as they were.
						array = textOnlyFrame.Text.Split(new string[]
						{
							"/"
						}, StringSplitOptions.RemoveEmptyEntries);
						if (array.Length > 0)
						{
							this.TrackNumber = array[0];
						}
						if (array.Length > 1)
						{
							this.TrackCount = array[1];
							continue;
						}
						continue;
					case "TPOS":
						// Disc numbering uses the same "n/total" split as TRCK, e.g. "1/2" gives
						// disc 1 of 2.
						array2 = textOnlyFrame.Text.Split(new string[]
						{
							"/"
						}, StringSplitOptions.RemoveEmptyEntries);
						if (array2.Length > 0)
						{
							this.DiskNumber = array2[0];
						}
						if (array2.Length > 1)
						{
							this.DiskCount = array2[1];
							continue;
						}
						continue;
					case "TBPM":
						this.BPM = textOnlyFrame.Text;
						continue;
					}
				}
				// These frames carry a language; here too, a later COMM or USLT frame overwrites
				// an earlier one.
				foreach (TextOnlyFrame textOnlyFrame2 in this.tagV2.TextWithLanguageFrames)
				{
					if (textOnlyFrame2.FrameID == "COMM")
					{
						this.Comment = textOnlyFrame2.Text;
					}
					else if (textOnlyFrame2.FrameID == "USLT")
					{
						this.Lyrics = textOnlyFrame2.Text;
					}
				}
				if (this.tagV1.HaveTag)
				{
					if (this.Title.Length == 0)
					{
						this.Title = this.tagV1.Title;
					}
					if (this.Artist.Length == 0)
					{
						this.Artist = this.tagV1.Artist;
					}
					// An ID3v1 track number of 0 means no track, so only a positive number is
					// copied.
					if (this.TrackNumber.Length == 0 && this.tagV1.TrackNumber > 0)
					{
						this.TrackNumber = this.tagV1.TrackNumber.ToString();
					}
					if (this.Album.Length == 0)
					{
						this.Album = this.tagV1.Album;
					}
					if (this.Genre.Length == 0)
					{
						// The ID3v1 genre is a number that is converted to its name, e.g. 17 gives
						// "Rock"; a number outside the table gives an empty string.
						this.Genre = Mp3Genre.GetStyleTextByValue(this.tagV1.Genre.ToString());
					}
					if (this.Comment.Length == 0)
					{
						this.Comment = this.tagV1.Comment.Trim();
					}
					// Any exception while reading the ID3v1 year is swallowed and leaves Year
					// unchanged.
					try
					{
						if (this.Year.Length == 0 && this.tagV1.Year.Length >= 4)
						{
							this.Year = this.tagV1.Year.Substring(0, 4);
						}
					}
					catch
					{
					}
				}
			}
			else if (this.tagV1.HaveTag)
			{
				// Without an ID3v2 tag, the ID3v1 values are taken directly. A track number of 0
				// becomes "0" here and then empty through NormalizeText.
				this.Title = this.tagV1.Title;
				this.Artist = this.tagV1.Artist;
				this.TrackNumber = this.tagV1.TrackNumber.ToString();
				this.Album = this.tagV1.Album;
				this.Genre = Mp3Genre.GetStyleTextByValue(this.tagV1.Genre.ToString());
				this.Comment = this.tagV1.Comment;
				try
				{
					if (this.tagV1.Year.Length >= 4)
					{
						this.Year = this.tagV1.Year.Substring(0, 4);
					}
				}
				catch
				{
				}
			}
            // Falls back to the file name when neither tag supplied a title.
            if (this.Title.Length == 0)
            {
                this.Title = Path.GetFileNameWithoutExtension(this.FilePath);
            }
		}

        /// <summary>
        /// Puts value first in an existing multi-value list and keeps the rest, e.g. ["A","B"] with
        /// "C" gives ["C","B"]. With zero or one existing entries, the result is just [value]. A
        /// null value returns null.
        /// </summary>
        private string[] MergeValues(string[] values, string value)
        {
            if (value == null)
            {
                return null;
            }

            string[] array = null;
            if (values != null && values.Length > 1)
            {
                array = new string[values.Length];
                array[0] = value;
                for (int i = 1; i < values.Length; i++)
                {
                    array[i] = values[i];
                }
                return array;
            }

            return new string[]
            {
                value
            };
        }

        /// <summary>
        /// Opens the file with TagLib#, copies each editable field into its tag and saves. Numeric
        /// fields are left-padded with zeros before uint.Parse, so an empty field becomes "0000",
        /// which is 0. A non-numeric field such as "3a" throws, and the catch returns false before
        /// Save is reached.
        /// </summary>
        private bool SaveWithTagLib(string path)
        {
            bool result = true;
            try
            {
                File mp3info = File.Create(path);

                mp3info.Tag.Title = this.Title;

                mp3info.Tag.Performers = MergeValues(mp3info.Tag.Performers, this.Artist);
                mp3info.Tag.Album = this.Album;

                mp3info.Tag.Genres = MergeValues(mp3info.Tag.Genres, this.Genre);

                mp3info.Tag.Year = uint.Parse(this.Year.PadLeft(4, '0'));
                mp3info.Tag.AlbumArtists = MergeValues(mp3info.Tag.AlbumArtists, this.AlbumArtist);
                mp3info.Tag.Composers = MergeValues(mp3info.Tag.Composers, this.Composer);
                mp3info.Tag.Grouping = this.Sort;
                mp3info.Tag.Track = uint.Parse(this.TrackNumber.PadLeft(4, '0'));
                mp3info.Tag.TrackCount = uint.Parse(this.TrackCount.PadLeft(4, '0'));
                mp3info.Tag.Disc = uint.Parse(this.DiskNumber.PadLeft(4, '0'));
                mp3info.Tag.DiscCount = uint.Parse(this.DiskCount.PadLeft(4, '0'));
                mp3info.Tag.BeatsPerMinute = uint.Parse(this.BPM.PadLeft(4, '0'));
                mp3info.Tag.Comment = this.Comment;
                mp3info.Tag.Lyrics = this.Lyrics;
                mp3info.Save();
            }
            catch
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// The ID3 tags of an MP3 are written through TagLib#, like every other kind.
        /// </summary>
		private bool SaveMp3(string path)
		{
            return this.SaveWithTagLib(path);
		}

        /// <summary>
        /// Applied by every text setter. Null becomes empty and surrounding whitespace is trimmed;
        /// a lone "0" (e.g. " 0 ") becomes empty, so absent numeric tags read as blank.
        /// </summary>
        private string NormalizeText(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                value = string.Empty;
            }
            value = value.Trim();
            if (value == "0")
            {
                value = string.Empty;
            }
            return value;
        }
		/// <summary>
		/// Re-reads the file from the last loaded path, with play-time details included.
		/// </summary>
		public void Reload()
		{
			this.Load(this.filePath, true);
		}

		public void Reload(bool loadPlayTime)
		{
			this.Load(this.filePath, loadPlayTime);
		}

		public bool Save()
		{
			return this.Save(this.FilePath);
		}

		/// <summary>
		/// MP3 files are written to savePath; any other kind is written to FilePath.
		/// </summary>
		public bool Save(string savePath)
		{
            if (this.mediaKind == Media_Kind.MP3)
            {
                return this.SaveMp3(savePath);
            }
            return this.SaveWithTagLib(this.FilePath);
		}

		/// <summary>
		/// Like every text property here, the setter stores its value through NormalizeText; the
		/// numeric and file properties store values as given.
		/// </summary>
		public string Album
		{
			get
			{
				return this.album;
			}
			set
			{
                this.album = this.NormalizeText(value);
			}
		}

		public string AlbumArtist
		{
			get
			{
				return this.albumArtist;
			}
			set
			{
				this.albumArtist = this.NormalizeText(value);
			}
		}

		public string Artist
		{
			get
			{
				return this.artist;
			}
			set
			{
				this.artist = this.NormalizeText(value);
			}
		}

		public int BitRate
		{
			get
			{
				return this.bitRate;
			}
			set
			{
				this.bitRate = value;
			}
		}

		public string BPM
		{
			get
			{
				return this.bpm;
			}
			set
			{
				this.bpm = this.NormalizeText(value);
			}
		}

        public string Comment
        {
            get
            {
                return this.comment;
            }
            set
            {
                this.comment = this.NormalizeText(value);
            }
        }

		public string Composer
		{
			get
			{
				return this.composer;
			}
			set
			{
				this.composer = this.NormalizeText(value);
			}
		}

		public string DiskCount
		{
			get
			{
				return this.diskCount;
			}
			set
			{
				this.diskCount = this.NormalizeText(value);
			}
		}

		public string DiskNumber
		{
			get
			{
				return this.diskNumber;
			}
			set
			{
				this.diskNumber = this.NormalizeText(value);
			}
		}

		public double Duration
		{
			get
			{
				return this.duration;
			}
			set
			{
				this.duration = value;
			}
		}

		public string FileHash
		{
			get
			{
				return this.fileHash;
			}
			set
			{
				this.fileHash = value;
			}
		}

		public string FilePath
		{
			get
			{
				return this.filePath;
			}
			set
			{
				this.filePath = value;
			}
		}

		public long FileSize
		{
			get
			{
				return this.fileSize;
			}
			set
			{
				this.fileSize = value;
			}
		}

		public string Genre
		{
			get
			{
				return this.genre;
			}
			set
			{
				this.genre = this.NormalizeText(value);
			}
		}

		/// <summary>
		/// The getter latches: once the lyrics are non-empty, it sets the field to true and returns
		/// true, even if false was assigned earlier.
		/// </summary>
		public bool HasLyrics
		{
			get
			{
				if (this.lyrics.Length > 0)
				{
					this.hasLyrics = true;
				}
				return this.hasLyrics;
			}
			set
			{
				this.hasLyrics = value;
			}
		}

		public int XingHead
		{
			get
			{
				return this.xingHead;
			}
			set
			{
				this.xingHead = value;
			}
		}

		public string ItemPid
		{
			get
			{
				return this.itemPid;
			}
			set
			{
				this.itemPid = value;
			}
		}

		public string LameTag
		{
			get
			{
				return this.lameTag;
			}
			set
			{
				this.lameTag = value;
			}
		}

		public string LayerVersion
		{
			get
			{
				return this.layerVersion;
			}
			set
			{
				this.layerVersion = value;
			}
		}

		public string Lyrics
		{
			get
			{
				return this.lyrics;
			}
			set
			{
				this.lyrics = this.NormalizeText(value);
			}
		}

		public DateTime ModifyDate
		{
			get
			{
				return this.modifyDate;
			}
			set
			{
				this.modifyDate = value;
			}
		}

		public int Mp3Begin
		{
			get
			{
				return this.mp3Begin;
			}
			set
			{
				this.mp3Begin = value;
			}
		}

		public string Mp3DNA
		{
			get
			{
				return this.mp3Dna;
			}
			set
			{
				this.mp3Dna = value;
			}
		}

		public int Mp3Head
		{
			get
			{
				return this.mp3Head;
			}
			set
			{
				this.mp3Head = value;
			}
		}

		/// <summary>
		/// ID3v1 reader from the last MP3 load; it stays null for other kinds unless it is
		/// assigned.
		/// </summary>
		public ID3v1 Mp3TagV1
		{
			get
			{
				return this.tagV1;
			}
			set
			{
				this.tagV1 = value;
			}
		}

		public ID3v2 Mp3TagV2
		{
			get
			{
				return this.tagV2;
			}
			set
			{
				this.tagV2 = value;
			}
		}

		public int Mp3Tail
		{
			get
			{
				return this.mp3Tail;
			}
			set
			{
				this.mp3Tail = value;
			}
		}

		public string MpegVersion
		{
			get
			{
				return this.mpegVersion;
			}
			set
			{
				this.mpegVersion = value;
			}
		}

		public int Sampling
		{
			get
			{
				return this.sampling;
			}
			set
			{
				this.sampling = value;
			}
		}

		public string Sort
		{
			get
			{
				return this.sort;
			}
			set
			{
				this.sort = this.NormalizeText(value);
			}
		}

		public string SoundTrack
		{
			get
			{
				return this.soundTrack;
			}
			set
			{
				this.soundTrack = value;
			}
		}

		public object Tag
		{
			get
			{
				return this.tag;
			}
			set
			{
				this.tag = value;
			}
		}

		public string Title
		{
			get
			{
				return this.title;
			}
			set
			{
				this.title = this.NormalizeText(value);
			}
		}

		public string TrackCount
		{
			get
			{
				return this.trackCount;
			}
			set
			{
				this.trackCount = this.NormalizeText(value);
			}
		}

		public string TrackNumber
		{
			get
			{
				return this.trackNumber;
			}
			set
			{
				this.trackNumber = this.NormalizeText(value);
			}
		}

		/// <summary>
		/// Filled from the ID3v2 tag version, and only when an MP3 has an ID3v2 tag.
		/// </summary>
		public Version Version_0
		{
			get
			{
				return this.tagVersion;
			}
			set
			{
				this.tagVersion = value;
			}
		}

		public int VideoHeight
		{
			get
			{
				return this.videoHeight;
			}
			set
			{
				this.videoHeight = value;
			}
		}

		public int VideoWidth
		{
			get
			{
				return this.videoWidth;
			}
			set
			{
				this.videoWidth = value;
			}
		}

		public string Year
		{
			get
			{
				return this.year;
			}
			set
			{
				this.year = this.NormalizeText(value);
			}
		}

		/// <summary>
		/// Set by LoadMp3 from its argument; it decides whether the MediaInfo details were copied.
		/// </summary>
		private bool loadPlayTime;
		private bool hasLyrics;
        private DateTime modifyDate;
        private double duration;
        private ID3v1 tagV1;
        private ID3v2 tagV2;
        private int bitRate;
        private int sampling;
        private int xingHead;
        private int mp3Head;
        private int mp3Begin;
        private int mp3Tail;
        private int videoWidth;
        private int videoHeight;
        private long fileSize;
        private object tag;
        private string title;
        private string artist;
		private string trackNumber;
		private string trackCount;
		private string diskNumber;
		private string diskCount;
		private string bpm;
		private string layerVersion;
		private string lameTag;
		private string soundTrack;
		private string mp3Dna;
		private string filePath;
		private string albumArtist;
		private string fileHash;
		private string itemPid;
		private string sort;
		private string album;
		private string genre;
		private string comment;
		private string lyrics;
		private string year;
		private string composer;
		private string mpegVersion;
		private Version tagVersion;
		/// <summary>
		/// Chosen in Load from the file extension; Save uses it to pick between the MP3 writer and
		/// the general writer.
		/// </summary>
		private Media_Kind mediaKind;
        /// <summary>
        /// Kept from the last MP3 load; it is not created for other kinds.
        /// </summary>
        private MediaInfo mediaInfo;
    }
}
