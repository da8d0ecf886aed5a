/*
 * Service category flags. All is 0x3f, or 63, the OR of all six single-bit members from Comm 1 to
 * WpfSurface 0x20.
 */
namespace iPhoneMedia
{
    using System;

    [Flags]
    public enum LibServiceCategory
    {
        All = 0x3f,
        Biz = 4,
        Comm = 1,
        Data = 2,
        Surface = 8,
        WinSurface = 0x10,
        WpfSurface = 0x20
    }
}
