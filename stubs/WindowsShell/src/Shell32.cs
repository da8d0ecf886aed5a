// Stand-in for the COM interop of "Microsoft Shell Controls and Automation" (Shell32, from
// shell32.dll): folders and items of the file system; an item offers no verbs here, so nothing is
// pinned to a taskbar.
using System.Collections;
using System.IO;

namespace Shell32
{
    /// <summary>
    /// The shell object: opens a folder.
    /// </summary>
    public interface Shell
    {
        /// <summary>
        /// The folder at the path; null when it does not exist.
        /// </summary>
        Folder NameSpace(object vDir);
    }

    /// <summary>
    /// The creatable class of Shell.
    /// </summary>
    public class ShellClass : Shell
    {
        public virtual Folder NameSpace(object vDir)
        {
            string path = vDir == null ? null : vDir.ToString();
            return path != null && Directory.Exists(path) ? new ShellFolder(path) : null;
        }
    }

    /// <summary>
    /// A folder.
    /// </summary>
    public interface Folder
    {
        /// <summary>
        /// The item of that name in the folder; null when there is none.
        /// </summary>
        FolderItem ParseName(string bName);
    }

    /// <summary>
    /// A file or folder.
    /// </summary>
    public interface FolderItem
    {
        /// <summary>
        /// The context-menu verbs of the item (none here).
        /// </summary>
        FolderItemVerbs Verbs();
    }

    /// <summary>
    /// The verbs of an item.
    /// </summary>
    public interface FolderItemVerbs : IEnumerable
    {
    }

    /// <summary>
    /// A context-menu verb.
    /// </summary>
    public interface FolderItemVerb
    {
        string Name { get; }

        void DoIt();
    }

    internal class ShellFolder : Folder
    {
        private readonly string mPath;

        public ShellFolder(string path)
        {
            mPath = path;
        }

        public FolderItem ParseName(string bName)
        {
            string path = System.IO.Path.Combine(mPath, bName);
            return File.Exists(path) || Directory.Exists(path) ? new ShellFolderItem() : null;
        }
    }

    internal class ShellFolderItem : FolderItem
    {
        public FolderItemVerbs Verbs()
        {
            return new NoVerbs();
        }
    }

    internal class NoVerbs : FolderItemVerbs
    {
        public IEnumerator GetEnumerator()
        {
            return new object[0].GetEnumerator();
        }
    }
}
