/*
 * A reader-writer lock contract in the shape of System.Threading.ReaderWriterLock. The LockCookie
 * returned by UpgradeToWriterLock is the one that DowngradeFromWriterLock takes back by reference.
 */
namespace iPhoneMedia
{
    using System.Threading;

    public interface ILibReaderWriterLock
    {
        void AcquireReaderLock();
        void AcquireWriterLock();
        void DowngradeFromWriterLock(ref LockCookie lockCookie);
        void ReleaseReaderLock();
        void ReleaseWriterLock();
        LockCookie UpgradeToWriterLock();

        bool IsReaderLockHeld { get; }

        bool IsWriterLockHeld { get; }
    }
}
