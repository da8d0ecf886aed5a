// Stand-in for the ID3v1 reader of a third-party ID3 tag library that NuGet does not serve: a
// small working replacement, written from its callers in ID3 and reading the tag for real
// over TagLibSharp.
using TagLib;

namespace ID3.ID3v1Frame
{
    /// <summary>
    /// The ID3v1 tag at the end of an MP3 file: its text fields, track number and genre code.
    /// Text fields are empty, never null, when the tag lacks them.
    /// </summary>
    public class ID3v1
    {
        public ID3v1(string path, bool load)
        {
            this.Title = string.Empty;
            this.Artist = string.Empty;
            this.Album = string.Empty;
            this.Comment = string.Empty;
            this.Year = string.Empty;
            this.Genre = byte.MaxValue;
            if (load)
            {
                this.Load(path);
            }
        }

        /// <summary>
        /// Reads the tag only; the audio frames are not parsed.
        /// </summary>
        private void Load(string path)
        {
            using (File file = File.Create(path, ReadStyle.None))
            {
                this.HaveTag = (file.TagTypesOnDisk & TagTypes.Id3v1) == TagTypes.Id3v1;
                TagLib.Id3v1.Tag tag = file.GetTag(TagTypes.Id3v1) as TagLib.Id3v1.Tag;
                if (!this.HaveTag || tag == null)
                {
                    return;
                }
                this.Title = tag.Title ?? string.Empty;
                this.Artist = tag.FirstPerformer ?? string.Empty;
                this.Album = tag.Album ?? string.Empty;
                this.Comment = tag.Comment ?? string.Empty;
                this.Year = tag.Year > 0 ? tag.Year.ToString() : string.Empty;
                this.TrackNumber = (byte)tag.Track;
                // The genre byte of the tag; 255 when the tag holds no known genre.
                this.Genre = Genres.AudioToIndex(tag.FirstGenre);
            }
        }

        public bool HaveTag { get; private set; }

        public string Title { get; private set; }

        public string Artist { get; private set; }

        public string Album { get; private set; }

        public string Comment { get; private set; }

        public string Year { get; private set; }

        public byte TrackNumber { get; private set; }

        public byte Genre { get; private set; }
    }
}
