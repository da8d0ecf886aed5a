/*
 * Orders five priority levels from Lowest = 0 to Highest = 4, so comparing values ranks them.
 */
namespace iPhoneMedia
{
    public enum WorkItemPriority
    {
        Lowest,
        BelowNormal,
        Normal,
        AboveNormal,
        Highest
    }
}
