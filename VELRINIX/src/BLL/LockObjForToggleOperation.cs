using System.Threading;

namespace VELRINIX.BLL
{
    /// <summary>
    /// 手机上的切换操作（备份、恢复联系人）一次只做一个
    /// </summary>
    public static class LockObjForToggleOperation
    {
        private static readonly object mLock = new object();

        private static int mOperationCount;

        /// <summary>
        /// 现在能否开始切换操作（没有别的在进行）
        /// </summary>
        public static bool TryEnter()
        {
            if (!Monitor.TryEnter(mLock))
            {
                return false;
            }
            Monitor.Exit(mLock);
            return true;
        }

        /// <summary>
        /// 开始一个切换操作；已有别的在进行时抛出 ToggleOperationBusyException
        /// </summary>
        internal static void Enter()
        {
            if (!Monitor.TryEnter(mLock))
            {
                throw new ToggleOperationBusyException("切换操作正在进行");
            }
            CyclicSolution.Android.AndroidHelper.Instance.keyCodeForToggleOperation = Interlocked.Increment(ref mOperationCount);
        }

        internal static void Exit()
        {
            Monitor.Exit(mLock);
        }
    }
}
