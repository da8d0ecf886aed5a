/*
 * Result handle for a work item that can be cancelled and waited on. The GetResult overloads
 * combine three optional parts: a timeout with exitContext, given in milliseconds or as a
 * TimeSpan; a cancel WaitHandle; and an out Exception. IsCompleted, IsCanceled and Exception
 * report the outcome, while State and Exception are typed as object.
 */
namespace iPhoneMedia
{
    using System;
    using System.Threading;

    public interface IWorkItemResult<TResult> : IWaitableResult
    {
        bool Cancel();
        bool Cancel(bool abortExecution);
        TResult GetResult();
        TResult GetResult(out Exception e);
        TResult GetResult(int millisecondsTimeout, bool exitContext);
        TResult GetResult(TimeSpan timeout, bool exitContext);
        TResult GetResult(int millisecondsTimeout, bool exitContext, WaitHandle cancelWaitHandle);
        TResult GetResult(int millisecondsTimeout, bool exitContext, out Exception e);
        TResult GetResult(TimeSpan timeout, bool exitContext, WaitHandle cancelWaitHandle);
        TResult GetResult(TimeSpan timeout, bool exitContext, out Exception e);
        TResult GetResult(int millisecondsTimeout, bool exitContext, WaitHandle cancelWaitHandle, out Exception e);
        TResult GetResult(TimeSpan timeout, bool exitContext, WaitHandle cancelWaitHandle, out Exception e);

        object Exception { get; }

        bool IsCanceled { get; }

        bool IsCompleted { get; }

        TResult Result { get; }

        object State { get; }

        WorkItemPriority WorkItemPriority { get; }
    }
}
