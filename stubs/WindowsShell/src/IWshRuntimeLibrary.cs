// Stand-in for the COM interop of the Windows Script Host object model (IWshRuntimeLibrary, from
// wshom.ocx): a shortcut is saved as a small text file at its path, one "Name=value" line per
// property (TargetPath, WorkingDirectory, WindowStyle, Description, IconLocation), so
// the job can be seen; no .lnk is made.
using System.IO;
using System.Text;

namespace IWshRuntimeLibrary
{
    /// <summary>
    /// The WSH shell object: makes shortcut objects.
    /// </summary>
    public interface WshShell
    {
        /// <summary>
        /// A shortcut object for the path; nothing is written until Save().
        /// </summary>
        object CreateShortcut(string PathLink);
    }

    /// <summary>
    /// The creatable class of WshShell.
    /// </summary>
    public class WshShellClass : WshShell
    {
        public virtual object CreateShortcut(string PathLink)
        {
            return new WshShortcut(PathLink);
        }
    }

    /// <summary>
    /// A shortcut (.lnk) and its properties.
    /// </summary>
    public interface IWshShortcut
    {
        string TargetPath { get; set; }
        string WorkingDirectory { get; set; }
        int WindowStyle { get; set; }
        string Description { get; set; }
        string IconLocation { get; set; }

        /// <summary>
        /// The full path of the shortcut file.
        /// </summary>
        string FullName { get; }

        void Save();
    }

    internal class WshShortcut : IWshShortcut
    {
        public WshShortcut(string path)
        {
            FullName = Path.GetFullPath(path);
            TargetPath = string.Empty;
            WorkingDirectory = string.Empty;
            Description = string.Empty;
            IconLocation = string.Empty;
            WindowStyle = 1;
        }

        public string TargetPath { get; set; }
        public string WorkingDirectory { get; set; }
        public int WindowStyle { get; set; }
        public string Description { get; set; }
        public string IconLocation { get; set; }
        public string FullName { get; private set; }

        /// <summary>
        /// Writes the shortcut as text lines "Name=value" at FullName.
        /// </summary>
        public void Save()
        {
            StringBuilder text = new StringBuilder();
            text.Append("TargetPath=").Append(TargetPath).Append('\n');
            text.Append("WorkingDirectory=").Append(WorkingDirectory).Append('\n');
            text.Append("WindowStyle=").Append(WindowStyle).Append('\n');
            text.Append("Description=").Append(Description).Append('\n');
            text.Append("IconLocation=").Append(IconLocation).Append('\n');
            File.WriteAllText(FullName, text.ToString(), Encoding.UTF8);
        }
    }
}
