namespace iPhoneMedia
{
    /// <summary>
    /// A work item's result whose value is an object (SmartThreadPool's shape).
    /// </summary>
    public interface IWorkItemResult : IWorkItemResult<object>
    {
    }
}
