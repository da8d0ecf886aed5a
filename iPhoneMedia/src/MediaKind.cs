namespace ArcMediaLib
{
    /// <summary>
    /// The media kind of a ringtone. No line of the code names a member, so it has none.
    /// </summary>
    public enum MediaKind
    {
    }
}
