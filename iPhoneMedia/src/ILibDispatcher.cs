/*
 * Runs a delegate with arguments through Invoke or InvokeEx, and exposes three read-only flags
 * about dispatch and handle state.
 */
namespace iPhoneMedia
{
    using System;

    public interface ILibDispatcher
    {
        object Invoke(Delegate method, params object[] args);
        object InvokeEx(Delegate method, params object[] args);

        bool DispatchRequired { get; }

        bool InvokeRequired { get; }

        bool IsHandleCreated { get; }
    }
}
