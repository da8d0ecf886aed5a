using System;
using System.Threading;

namespace Tools.AsyncTransaction
{
    /// <summary>
    /// 一次异步事务，以 Succeed 或 Fail 结束，先到者为准。可带一个动作，Commit 后在后台线程上运行：
    /// 动作返回时事务若还没结束就算成功，动作抛出异常算失败。不带动作的事务由别处结束。
    /// </summary>
    public class AsyncTransactionAtom
    {
        private const int PENDING = 0;
        private const int SUCCEEDED = 1;
        private const int FAILED = 2;

        private readonly Action<AsyncTransactionAtom> mAction;
        private readonly ManualResetEvent mDone = new ManualResetEvent(false);
        private int mResult = PENDING;

        public AsyncTransactionAtom()
        {
        }

        public AsyncTransactionAtom(Action<AsyncTransactionAtom> action)
        {
            mAction = action;
        }

        /// <summary>
        /// 结束时置位
        /// </summary>
        internal WaitHandle Done
        {
            get { return mDone; }
        }

        internal bool IsSucceeded
        {
            get { return mResult == SUCCEEDED; }
        }

        /// <summary>
        /// 在后台线程上运行动作，不等它
        /// </summary>
        public void Commit()
        {
            if (mAction == null)
            {
                return;
            }
            new Thread(Run) { IsBackground = true }.Start();
        }

        public void Succeed()
        {
            Finish(SUCCEEDED);
        }

        public void Fail()
        {
            Finish(FAILED);
        }

        private void Run()
        {
            try
            {
                mAction(this);
                Succeed();
            }
            catch (Exception e)
            {
                Logger.Logger.GetLogger(this).Error("Async transaction failed", e);
                Fail();
            }
        }

        private void Finish(int result)
        {
            if (Interlocked.CompareExchange(ref mResult, result, PENDING) == PENDING)
            {
                mDone.Set();
            }
        }
    }
}
