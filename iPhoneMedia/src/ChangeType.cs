namespace iPhoneMedia
{
    /// <summary>
    /// How a contact entry (a group, an address) changed since the last sync. No line of the code
    /// names a member, so it has none.
    /// </summary>
    public enum ChangeType
    {
    }
}
