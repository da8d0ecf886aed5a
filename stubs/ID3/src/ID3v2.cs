// Stand-in for the ID3v2 reader of a third-party ID3 tag library that NuGet does not serve: a
// small working replacement, written from its callers in ID3 and reading the tag for real
// over TagLibSharp.
using System;
using System.Collections.Generic;
using ID3.ID3v2Frames.TextFrames;
using TagLib;

namespace ID3
{
    /// <summary>
    /// The ID3v2 tag at the start of an MP3 file: its version, its text frames (TIT2, TPE1, ...)
    /// and its text frames that carry a language (COMM, USLT), each as a frame ID and its text.
    /// </summary>
    public class ID3v2
    {
        public ID3v2(string path, bool load)
        {
            this.TextFrames = new List<TextOnlyFrame>();
            this.TextWithLanguageFrames = new List<TextOnlyFrame>();
            if (load)
            {
                this.Load(path);
            }
        }

        /// <summary>
        /// Reads the tag only; the audio frames are not parsed. A frame of several values gives
        /// them joined by "/", as ID3v2.3 writes them.
        /// </summary>
        private void Load(string path)
        {
            using (File file = File.Create(path, ReadStyle.None))
            {
                this.HaveTag = (file.TagTypesOnDisk & TagTypes.Id3v2) == TagTypes.Id3v2;
                TagLib.Id3v2.Tag tag = file.GetTag(TagTypes.Id3v2) as TagLib.Id3v2.Tag;
                if (!this.HaveTag || tag == null)
                {
                    return;
                }
                this.VersionInfo = new Version(2, tag.Version, 0);
                foreach (TagLib.Id3v2.TextInformationFrame frame in tag.GetFrames<TagLib.Id3v2.TextInformationFrame>())
                {
                    // TagLib# hands the TYER frame of a tag before ID3v2.4 over as TDRC; it is
                    // given back under the ID the tag stores.
                    string frameID = frame.FrameId.ToString();
                    if (tag.Version < 4 && frameID == "TDRC")
                    {
                        frameID = "TYER";
                    }
                    this.TextFrames.Add(new TextOnlyFrame(frameID, string.Join("/", frame.Text)));
                }
                foreach (TagLib.Id3v2.CommentsFrame frame in tag.GetFrames<TagLib.Id3v2.CommentsFrame>())
                {
                    this.TextWithLanguageFrames.Add(new TextOnlyFrame(frame.FrameId.ToString(), frame.Text));
                }
                foreach (TagLib.Id3v2.UnsynchronisedLyricsFrame frame in tag.GetFrames<TagLib.Id3v2.UnsynchronisedLyricsFrame>())
                {
                    this.TextWithLanguageFrames.Add(new TextOnlyFrame(frame.FrameId.ToString(), frame.Text));
                }
            }
        }

        public bool HaveTag { get; private set; }

        /// <summary>
        /// 2.major.0, e.g. 2.3.0 for an ID3v2.3 tag; null when there is no tag.
        /// </summary>
        public Version VersionInfo { get; private set; }

        public List<TextOnlyFrame> TextFrames { get; private set; }

        public List<TextOnlyFrame> TextWithLanguageFrames { get; private set; }
    }
}
