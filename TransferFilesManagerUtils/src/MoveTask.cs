/*
 * Holds one file transfer's id, source and target paths, kind, error text and status. Reads and
 * writes of the status go through the ReadLock and WriteLock scopes of a locker, so worker threads
 * can change it while other threads read it. The two-argument SetMoveStatus is a compare-and-set:
 * it changes the status only if it still has the expected value, which is how callers claim,
 * cancel or resume a task.
 */
namespace TransferFilesManagerUtils
{
    public abstract class MoveTask
    {
        private MoveAllStatus mMoveStatus;
        private Tools.ReaderWriterObjectLocker mMoveStatusLocker = new Tools.ReaderWriterObjectLocker();

        public enum FileType
        {
            App, Music, Other
        }

        public enum MoveAllStatus
        {
            WaitingMove, Moving, MoveSucceeded, MoveFailed, CancelMove
        }


        public string TaskId 
        { 
            get;
            private set;
        }
        public string SourceFilePath { get; private set; }
        public string TargetFilePath { get; private set; }
        public FileType Type { get; private set; }
        public MoveAllStatus MoveStatus
        {
            get
            {
                MoveAllStatus tmpStatus;
                using (mMoveStatusLocker.ReadLock())
                {
                    tmpStatus = this.mMoveStatus;   
                }
                return tmpStatus;
            }
        }
        public string ErrorInfo
        {
            get;
            internal set;
        }

        /// <summary>
        /// ReInit runs first, so a new task starts in WaitingMove with no error text; the kind
        /// defaults to Other.
        /// </summary>
        public MoveTask(string taskId,string sourceFilePath, string targetFilePath, FileType type = FileType.Other)
        {
            this.ReInit();

            this.TaskId = taskId;
            this.SourceFilePath = sourceFilePath;
            this.TargetFilePath = targetFilePath;
            this.Type = type;
        }

        internal void ReInit()
        {
            this.ErrorInfo = null;
            this.mMoveStatus = MoveAllStatus.WaitingMove;
        }

        internal void SetMoveStatus(MoveAllStatus targetStatus)
        {
            using (mMoveStatusLocker.WriteLock())
            {
                this.mMoveStatus = targetStatus;
            }
        }
        /// <summary>
        /// The check and the assignment sit in one WriteLock scope and return true only when the
        /// status matched; for example, WaitingMove to Moving returns false if another thread
        /// already made it Moving.
        /// </summary>
        internal bool SetMoveStatus(MoveAllStatus sourceStatus, MoveAllStatus targetStatus)
        {
            using (mMoveStatusLocker.WriteLock())
            {
                if (this.mMoveStatus == sourceStatus)
                {
                    this.mMoveStatus = targetStatus;
                    return true;
                }
                return false;
            }
        }
    }
}
