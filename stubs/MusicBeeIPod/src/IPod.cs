// Stand-in for the MusicBee iPod plugin library (MusicBeeIPod.dll): the iPod (media) database of an
// attached iPhone and the tracks in it, with only the members the program calls. Instead of Apple's
// binary iTunesDB it keeps the database as text in the same file, <control folder>/iTunes/iTunesDB,
// one track a line: id, media type, title, artist, file path, size, seconds, last modified (ticks),
// tab-separated. Track files go to <control folder>/Music/Fnn/ as iTunes puts them; title, artist
// and length are read from the file's tags (TagLibSharp), else the title is the file name.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using MusicBeeIPod.IPodDevice.FileSystems;
using MusicBeeIPod.Parsers.iTunesDB;

namespace MusicBeeIPod.IPodDevice
{
    /// <summary>
    /// The media database of an attached device.
    /// </summary>
    public class IPod
    {
        private const int MUSIC_FOLDER_COUNT = 50;

        private readonly DeviceFileSystem mFileSystem;

        private readonly string mControlFolder;

        private readonly List<Track> mTracks = new List<Track>();

        private readonly Random mRandom = new Random();

        /// <summary>
        /// Opens the database below controlFolder (e.g. "/iTunes_Control") of the device; a device
        /// without one has no tracks.
        /// </summary>
        public IPod(DeviceFileSystem fileSystem, string controlFolder)
        {
            mFileSystem = fileSystem;
            mControlFolder = controlFolder.TrimEnd('/');
            Refresh();
        }

        /// <summary>
        /// The tracks of the database.
        /// </summary>
        public List<Track> Tracks
        {
            get { return mTracks; }
        }

        private string DatabasePath
        {
            get { return mControlFolder + "/iTunes/iTunesDB"; }
        }

        /// <summary>
        /// Reads the database from the device again.
        /// </summary>
        public void Refresh()
        {
            mTracks.Clear();
            string local = Path.GetTempFileName();
            try
            {
                if (!mFileSystem.CopyFromDevice(DatabasePath, local))
                {
                    return;
                }
                foreach (string line in File.ReadAllLines(local))
                {
                    Track track = Parse(line);
                    if (track != null)
                    {
                        mTracks.Add(track);
                    }
                }
            }
            finally
            {
                File.Delete(local);
            }
        }

        /// <summary>
        /// Copies a file to the device and adds it as a track (written by SaveChanges).
        /// </summary>
        public Track AddTrack(string localFile, MediaType mediaType)
        {
            long id = 1;
            foreach (Track existing in mTracks)
            {
                id = Math.Max(id, existing.Id + 1);
            }
            string folder = string.Format("F{0:00}", id % MUSIC_FOLDER_COUNT);
            string name = NewFileName(folder) + Path.GetExtension(localFile).ToLowerInvariant();
            Track track = new Track();
            track.Id = id;
            track.MediaType = mediaType;
            track.FilePath = @"\Music\" + folder + @"\" + name;
            track.FileSize.ByteCount = new FileInfo(localFile).Length;
            track.DateLastModified.DateTime = File.GetLastWriteTime(localFile);
            ReadTags(localFile, track);

            string devicePath = DevicePath(track);
            mFileSystem.CreateDirectory(devicePath.Substring(0, devicePath.LastIndexOf('/')));
            if (!mFileSystem.CopyToDevice(localFile, devicePath))
            {
                throw new IOException("Copying " + localFile + " to the device failed");
            }
            mTracks.Add(track);
            return track;
        }

        /// <summary>
        /// Deletes a track's file from the device and the track from the database (written by
        /// SaveChanges).
        /// </summary>
        public void RemoveTrack(Track track)
        {
            mFileSystem.DeleteFile(DevicePath(track));
            mTracks.Remove(track);
        }

        /// <summary>
        /// Writes the database to the device.
        /// </summary>
        public void SaveChanges()
        {
            string local = Path.GetTempFileName();
            try
            {
                List<string> lines = mTracks.ConvertAll(Format);
                File.WriteAllLines(local, lines.ToArray());
                mFileSystem.CreateDirectory(mControlFolder + "/iTunes");
                if (!mFileSystem.CopyToDevice(local, DatabasePath))
                {
                    throw new IOException("Writing the iTunesDB to the device failed");
                }
            }
            finally
            {
                File.Delete(local);
            }
        }

        /// <summary>
        /// The track's file on the device.
        /// </summary>
        public string DevicePath(Track track)
        {
            return mControlFolder + track.FilePath.Replace(':', '/').Replace('\\', '/');
        }

        private string NewFileName(string folder)
        {
            while (true)
            {
                char[] letters = new char[4];
                for (int i = 0; i < letters.Length; i++)
                {
                    letters[i] = (char)('A' + mRandom.Next(26));
                }
                string name = new string(letters);
                if (!mTracks.Exists(t => t.FilePath.StartsWith(@"\Music\" + folder + @"\" + name + ".", StringComparison.Ordinal)))
                {
                    return name;
                }
            }
        }

        private static void ReadTags(string localFile, Track track)
        {
            track.Title = Path.GetFileNameWithoutExtension(localFile);
            track.Artist = "";
            try
            {
                using (TagLib.File file = TagLib.File.Create(localFile))
                {
                    if (!string.IsNullOrEmpty(file.Tag.Title))
                    {
                        track.Title = file.Tag.Title;
                    }
                    track.Artist = file.Tag.FirstPerformer ?? "";
                    track.Length.Seconds = file.Properties.Duration.TotalSeconds;
                }
            }
            catch (Exception)
            {
                // 没有可读的标签：标题为文件名
            }
        }

        private static string Format(Track track)
        {
            return string.Join("\t", new string[]
            {
                track.Id.ToString(CultureInfo.InvariantCulture),
                track.MediaType.ToString(),
                Clean(track.Title),
                Clean(track.Artist),
                track.FilePath,
                track.FileSize.ByteCount.ToString(CultureInfo.InvariantCulture),
                track.Length.Seconds.ToString("R", CultureInfo.InvariantCulture),
                track.DateLastModified.DateTime.Ticks.ToString(CultureInfo.InvariantCulture)
            });
        }

        private static string Clean(string text)
        {
            return (text ?? "").Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' ');
        }

        private static Track Parse(string line)
        {
            string[] parts = line.Split('\t');
            if (parts.Length < 8)
            {
                return null;
            }
            Track track = new Track();
            track.Id = long.Parse(parts[0], CultureInfo.InvariantCulture);
            track.MediaType = (MediaType)Enum.Parse(typeof(MediaType), parts[1]);
            track.Title = parts[2];
            track.Artist = parts[3];
            track.FilePath = parts[4];
            track.FileSize.ByteCount = long.Parse(parts[5], CultureInfo.InvariantCulture);
            track.Length.Seconds = double.Parse(parts[6], CultureInfo.InvariantCulture);
            track.DateLastModified.DateTime = new DateTime(long.Parse(parts[7], CultureInfo.InvariantCulture));
            return track;
        }
    }
}
