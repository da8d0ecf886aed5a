/*
 * Shared client types: an internal keyboard kind, a delegate that passes a VersionInfo and a force
 * flag, and two [Flags] enums named after the Windows shell change-notification event IDs and
 * flags.
 */
using System;
using System.Windows.Forms;
namespace ClientUtils
{
    internal enum KeyBoardType
    {
        None = 0,
        TabTip = 1,
        HotVirtualKeyboard = 2
    }

    public delegate void GetNewVersionHandler(VersionInfo versionInfo,bool isForceup);

    [Flags()]
    public enum HChangeNotifyEventID
    {
        /// <summary>
        /// 0x7FFFFFFF sets every bit below the sign bit, so it contains each other member of this
        /// enum.
        /// </summary>
        SHCNE_ALLEVENTS = 0x7FFFFFFF,
        SHCNE_ASSOCCHANGED = 0x8000000,
        SHCNE_ATTRIBUTES = 0x800,
        SHCNE_CREATE = 2,
        SHCNE_DELETE = 4,
        SHCNE_DRIVEADD = 0x100,
        SHCNE_DRIVEADDGUI = 0x10000,
        SHCNE_DRIVEREMOVED = 0x80,
        SHCNE_EXTENDED_EVENT = 0x4000000,
        SHCNE_FREESPACE = 0x40000,
        SHCNE_MEDIAINSERTED = 0x20,
        SHCNE_MEDIAREMOVED = 0x40,
        SHCNE_MKDIR = 8,
        SHCNE_NETSHARE = 0x200,
        SHCNE_NETUNSHARE = 0x400,
        SHCNE_RENAMEFOLDER = 0x20000,
        SHCNE_RENAMEITEM = 1,
        SHCNE_RMDIR = 0x10,
        SHCNE_SERVERDISCONNECT = 0x4000,
        SHCNE_UPDATEDIR = 0x1000,
        SHCNE_UPDATEIMAGE = 0x8000
    }

    /// <summary>
    /// Values 0 to 6 here are not single bits, so OR-ing two of them yields another member
    /// (SHCNF_PATHA | SHCNF_PRINTERA equals SHCNF_DWORD); only SHCNF_FLUSH and SHCNF_FLUSHNOWAIT
    /// use separate bits and can be added to one of them.
    /// </summary>
    [Flags()]
    public enum HChangeNotifyFlags
    {
        SHCNF_DWORD = 3,
        SHCNF_IDLIST = 0,
        SHCNF_PATHA = 1,
        SHCNF_PATHW = 5,
        SHCNF_PRINTERA = 2,
        SHCNF_PRINTERW = 6,
        SHCNF_FLUSH = 0x1000,
        SHCNF_FLUSHNOWAIT = 0x2000
    }
}
