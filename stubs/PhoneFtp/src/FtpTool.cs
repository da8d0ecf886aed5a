// Stand-in for the tool that opens the phone's FTP server (run by the phone helper app) in Windows
// Explorer: it has only the member the program calls, logs the folder asked for and opens nothing.
namespace FileManager
{
    /// <summary>
    /// Opens a folder of the phone's FTP server.
    /// </summary>
    public static class FtpTool
    {
        /// <summary>
        /// Opening the folder: only logged.
        /// </summary>
        public static void OpenFtpByExplorer(string folder)
        {
            Logger.Logger.GetLogger(typeof(FtpTool)).Info("Phone FTP stand-in: not opening " + folder);
        }
    }
}
