/*
 * Declares this namespace's own CollectionChanged contract, which is a separate type from the
 * framework interface of the same name.
 */
namespace iPhoneMedia
{
    using System.Collections.Specialized;

    public interface INotifyCollectionChanged
    {
        event NotifyCollectionChangedEventHandler CollectionChanged;
    }
}
