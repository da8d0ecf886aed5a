/*
 * Lets a waitable item hand out its work item result, either plain or typed by TResult.
 */
namespace iPhoneMedia
{
    using System.Runtime.CompilerServices;

    public interface IWaitableResult
    {
        IWorkItemResult GetWorkItemResult();
        IWorkItemResult<TResult> GetWorkItemResultT<TResult>();
    }
}
