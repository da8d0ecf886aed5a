/*
 * Distinguishes two single-station kinds: WinSingle = 0 and DeviceHostSingle = 1.
 */
namespace iPhoneMedia
{
    public enum WorkStationKind
    {
        WinSingle,
        DeviceHostSingle
    }
}
