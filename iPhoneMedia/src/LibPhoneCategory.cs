/*
 * Phone category flags. All is 0x1f, the OR of iOS 1, Android 2, WM 4, S60 8 and S40 16, while
 * NoPhone 0x20 lies outside All.
 */
namespace iPhoneMedia
{
    using System;

    [Flags]
    public enum LibPhoneCategory
    {
        All = 0x1f,
        Android = 2,
        iOS = 1,
        None = 0,
        NoPhone = 0x20,
        S40 = 0x10,
        S60 = 8,
        WM = 4
    }
}
