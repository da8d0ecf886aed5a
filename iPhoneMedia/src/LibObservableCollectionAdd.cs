/*
 * Callback that takes one object; it is the add function that ILibObservableCollection.InitData
 * receives.
 */
namespace iPhoneMedia
{
    public delegate void LibObservableCollectionAdd(object ob);
}
