/*
 * Exposes a view model's asynchronous executions as a list of VMAsyncContext entries that callers
 * can add to or remove from.
 */
namespace iPhoneMedia
{
    using System.Collections.Generic;

    public interface IAsyncExecVM
    {
        IList<VMAsyncContext> AsyncExecutions { get; }
    }
}
