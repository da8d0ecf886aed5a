/*
 * Lists thumbnail kinds by explicit numeric code. Members are declared alphabetically, not by
 * value, and the Ios43 and Iphone4 names embed their own codes.
 */
namespace iPhoneMedia
{
    public enum ThumbnailType
    {
        CoverFlow = 3001,
        Email = 3009,
        FullScreen = 3008,
        Ios43_3039 = 3039,
        Ios43_3141 = 3141,
        Ios43_3143 = 3143,
        Iphone4_3113 = 3113,
        Misc = 3011,
        PhotoBrowser = 3004,
        SourceiPath = 4006,
        TrackBrowser = 3006,
        VideoBrowser = 3007
    }
}
