/*
 * A bus service with a start and stop lifecycle. State reports a LibRuntimeServiceState value, and
 * Started is an event that subscribers can hook.
 */
namespace iPhoneMedia
{
    using System;

    public interface ILibRuntimeBusService : ILibBusServiceBase, ILibServiceDescBase
    {
        event EventHandler Started;

        bool RegistTimeStart();
        void SetRuntime(bool isSet);
        void Start();
        void Stop();

        LibRuntimeServiceState State { get; }
    }
}
