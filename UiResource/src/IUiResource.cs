using System.IO;

namespace UiResource
{
    /// <summary>
    /// A source of UI files looked up by their lower-cased path: the UI store itself or a theme laid over it.
    /// </summary>
    public interface IUiResource
    {
        /// <summary>
        /// Returns the bytes stored under the path, or null when there are none.
        /// </summary>
        byte[] GetData(string path);

        /// <summary>
        /// Returns a stream over the data stored under the path, or null when there is none.
        /// </summary>
        Stream GetStream(string path);
    }
}
