/*
 * Exposes a single ILibReaderWriterLock through a read-only Lock property.
 */
namespace iPhoneMedia
{
    public interface ICollectionLock
    {
        ILibReaderWriterLock Lock { get; }
    }
}
