/*
 * Names four .NET Framework libraries, WCF, WPF, WF and CardSpace, numbered 0 to 3.
 */
namespace iPhoneMedia
{
    public enum WindowsFoundationLibrary
    {
        WCF,
        WPF,
        WF,
        CardSpace
    }
}
