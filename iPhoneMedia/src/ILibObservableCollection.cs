/*
 * Pairs a non-generic list with change notification. INotifyCollectionChanged here binds to this
 * namespace's own interface, because a namespace's own types take precedence over its using
 * directives.
 */
namespace iPhoneMedia
{
    using System.Collections;
    using System.Collections.Specialized;
    using System.ComponentModel;

    public interface ILibObservableCollection : IList, ICollection, IEnumerable, INotifyCollectionChanged, INotifyPropertyChanged
    {
        bool InitData(LibObservableCollectionAdd func, NotifyCollectionChangedEventHandler hander);
    }
}
