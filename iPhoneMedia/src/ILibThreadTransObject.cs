/*
 * Holds a replaceable async object and a read-only handle object.
 */
namespace iPhoneMedia
{
    public interface ILibThreadTransObject
    {
        ILibAsyncObject AsyncObject { get; set; }

        BizHandleObjectArgs HandleObject { get; }
    }
}
