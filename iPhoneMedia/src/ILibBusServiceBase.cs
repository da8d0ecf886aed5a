/*
 * Adds a read-only service group to the name, display name and remark that every bus service
 * inherits.
 */
namespace iPhoneMedia
{
    public interface ILibBusServiceBase : ILibServiceDescBase
    {
        ILibBusServiceGroupBase ServiceGroup { get; }
    }
}
