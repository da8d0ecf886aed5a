using System;
using System.Threading;

namespace Tools
{
    /// <summary>
    /// 读写锁，用 using 包住要保护的代码
    /// </summary>
    public class ReaderWriterObjectLocker
    {
        private readonly ReaderWriterLockSlim mLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

        public IDisposable ReadLock()
        {
            mLock.EnterReadLock();
            return new Releaser(mLock.ExitReadLock);
        }

        public IDisposable WriteLock()
        {
            mLock.EnterWriteLock();
            return new Releaser(mLock.ExitWriteLock);
        }

        private class Releaser : IDisposable
        {
            private Action mRelease;

            public Releaser(Action release)
            {
                mRelease = release;
            }

            public void Dispose()
            {
                Action release = Interlocked.Exchange(ref mRelease, null);
                if (release != null)
                {
                    release();
                }
            }
        }
    }
}
