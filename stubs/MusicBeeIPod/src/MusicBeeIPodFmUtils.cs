// Stand-in for the file tool of the MusicBee iPod plugin library, with only the member the program
// calls: it starts no background work, so stopping it has nothing to end.
namespace MusicBeeIPod
{
    /// <summary>
    /// The library's file tool.
    /// </summary>
    public class MusicBeeIPodFmUtils
    {
        public static readonly MusicBeeIPodFmUtils instance = new MusicBeeIPodFmUtils();

        /// <summary>
        /// Stops the tool's work; nothing runs here.
        /// </summary>
        public void Stop()
        {
        }
    }
}
