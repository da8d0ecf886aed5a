/*
 * Two slot flags: ServiceTransObject is 0 and BizTransObject is 1.
 */
namespace iPhoneMedia
{
    public enum LibLocalDataStoreSlotFlag
    {
        ServiceTransObject,
        BizTransObject
    }
}
