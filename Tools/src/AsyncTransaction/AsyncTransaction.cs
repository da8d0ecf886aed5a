using System;
using System.Threading;

namespace Tools.AsyncTransaction
{
    /// <summary>
    /// 不阻塞地等异步事务
    /// </summary>
    public static class AsyncTransaction
    {
        /// <summary>
        /// 立即返回；事务结束或过了 milliseconds 毫秒后，在线程池上调用一次 done，参数为事务是否在时限内成功
        /// </summary>
        public static void AsyncWait(int milliseconds, AsyncTransactionAtom atom, Action<bool> done)
        {
            ThreadPool.RegisterWaitForSingleObject(atom.Done, (state, timedOut) =>
            {
                try
                {
                    done(!timedOut && atom.IsSucceeded);
                }
                catch (Exception e)
                {
                    Logger.Logger.GetLogger(typeof(AsyncTransaction)).Error("Async wait handler failed", e);
                }
            }, null, milliseconds, true);
        }
    }
}
