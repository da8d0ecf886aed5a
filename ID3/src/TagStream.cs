using System.IO;

namespace ID3
{
    /// <summary>
    /// The file stream through which MediaInfo reads a whole media file. It opens the file for
    /// reading only, since nothing is written through it.
    /// </summary>
    public class TagStream : FileStream
    {
        public TagStream(string path, FileMode mode) : base(path, mode, FileAccess.Read)
        {
        }
    }
}
