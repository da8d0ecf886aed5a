// Stand-in for the track types of the iPod database parser (MusicBeeIPod.Parsers.iTunesDB) of the MusicBee iPod
// library: a plain holder of the fields the program reads from an iTunesDB track (IPod.cs reads and
// writes the database).
using System;

namespace MusicBeeIPod.Parsers.iTunesDB
{
    /// <summary>
    /// Kind of media a track holds.
    /// </summary>
    public enum MediaType
    {
        Audio,
        MediaTypeVideo
    }

    /// <summary>
    /// A track of the iPod database.
    /// </summary>
    public class Track
    {
        public long Id { get; set; }

        public string Title { get; set; }

        public string Artist { get; set; }

        /// <summary>
        /// Path on the device below iTunes_Control, ':'- or '\'-separated as the database holds it.
        /// </summary>
        public string FilePath { get; set; }

        public IPodSize FileSize { get; set; } = new IPodSize();

        public IPodLength Length { get; set; } = new IPodLength();

        public IPodDate DateLastModified { get; set; } = new IPodDate();

        public MediaType MediaType { get; set; }
    }

    /// <summary>
    /// A file size in bytes.
    /// </summary>
    public class IPodSize
    {
        public long ByteCount { get; set; }
    }

    /// <summary>
    /// A play length.
    /// </summary>
    public class IPodLength
    {
        public double Seconds { get; set; }
    }

    /// <summary>
    /// A date of the database.
    /// </summary>
    public class IPodDate
    {
        public DateTime DateTime { get; set; }
    }
}
