// Stand-in for the text frame type of a third-party ID3 tag library that NuGet does not serve: a
// small working replacement, written from its callers in ID3; ID3v2 fills it over
// TagLibSharp.
namespace ID3.ID3v2Frames.TextFrames
{
    /// <summary>
    /// One ID3v2 frame read as text: its four-letter ID and its text.
    /// </summary>
    public class TextOnlyFrame
    {
        public TextOnlyFrame(string frameID, string text)
        {
            this.FrameID = frameID;
            this.Text = text ?? string.Empty;
        }

        public string FrameID { get; private set; }

        public string Text { get; private set; }
    }
}
