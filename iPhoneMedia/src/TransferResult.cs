/*
 * Lists outcomes of a transfer, with Transfering for one still in progress, numbered from Success
 * = 0.
 */
namespace iPhoneMedia
{
    public enum TransferResult
    {
        Success,
        Fail,
        Cancel,
        Transfering,
        Interrupt,
        Unknown
    }
}
