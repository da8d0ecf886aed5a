namespace ID3
{
    /// <summary>
    /// Kind of a media file, named by its upper-case extension. 0 is none of the kinds, so a file
    /// whose extension matches no name is not taken for an MP3.
    /// </summary>
    public enum Media_Kind
    {
        MP3 = 1
    }
}
