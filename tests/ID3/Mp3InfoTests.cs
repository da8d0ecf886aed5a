using System;
using System.IO;
using ID3;
using Xunit;

namespace Tests.ID3
{
    /// <summary>
    /// Reading the header and tags of an MP3, changing a tag, saving and reading it back.
    /// </summary>
    public class Mp3InfoTests : IDisposable
    {
        private readonly string mDir = Path.Combine(Path.GetTempPath(), "t007_" + Guid.NewGuid().ToString("N"));

        public Mp3InfoTests()
        {
            Directory.CreateDirectory(mDir);
        }

        public void Dispose()
        {
            Directory.Delete(mDir, true);
        }

        /// <summary>
        /// Writes an MP3 of untagged MPEG-1 Layer III frames at 128 kbit/s, 44.1 kHz, stereo:
        /// 417-byte frames of 1152 samples, header FF FB 90 00 and a silent payload.
        /// </summary>
        private string WriteMp3(string name, int frameCount)
        {
            string path = Path.Combine(mDir, name);
            byte[] frame = new byte[417];
            frame[0] = 0xFF;
            frame[1] = 0xFB;
            frame[2] = 0x90;
            frame[3] = 0x00;
            using (FileStream stream = File.Create(path))
            {
                for (int i = 0; i < frameCount; i++)
                {
                    stream.Write(frame, 0, frame.Length);
                }
            }
            return path;
        }

        [Fact]
        public void Mp3HeaderIsReadAndChangedTagsAreSavedAndReadBack()
        {
            // 1225 frames × 1152 samples / 44100 Hz = 32 s.
            string path = WriteMp3("song.mp3", 1225);

            Mp3Info info = new Mp3Info(path);
            Assert.Equal(128000, info.BitRate);
            Assert.Equal(44100, info.Sampling);
            Assert.Equal("立体声", info.SoundTrack);
            Assert.Equal(32.0, info.Duration, 3);
            Assert.Equal("song", info.Title);

            info.Title = "Night Train";
            info.Artist = "The Examples";
            Assert.True(info.Save());

            Mp3Info saved = new Mp3Info(path);
            Assert.Equal("Night Train", saved.Title);
            Assert.Equal("The Examples", saved.Artist);
            Assert.Equal(128000, saved.BitRate);
        }
    }
}
