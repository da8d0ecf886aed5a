/// <summary>
/// Keys of the data sent with a connection status. Their values were lost; these are the plain
/// key names.
/// </summary>
internal static class Constants
{
    /// <summary>
    /// The sending monitor's id.
    /// </summary>
    public const string status = "status";

    /// <summary>
    /// The connection's message for the user.
    /// </summary>
    public const string message = "message";
}
