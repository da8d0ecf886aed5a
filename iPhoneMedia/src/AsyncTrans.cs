using System;

namespace iPhoneMedia
{
    /// <summary>
    /// The states of a long operation.
    /// </summary>
    public enum BizExecuteState
    {
        Ready,
        Executing,
        Completed,
        Failed,
        Canceled
    }

    /// <summary>
    /// A command from the user interface to a running operation.
    /// </summary>
    public delegate void ReceiveUICommandHandler(int msg, object[] args);

    /// <summary>
    /// An operation's object handed along a thread.
    /// </summary>
    public interface ILibAsyncObject
    {
    }

    /// <summary>
    /// The object a thread handles.
    /// </summary>
    public class BizHandleObjectArgs : EventArgs
    {
    }

    /// <summary>
    /// A provider operation's object: the progress context it reports to.
    /// </summary>
    public class ProviderAsyncObject : ILibAsyncObject
    {
        public VMAsyncContext AsyncProgressObj { get; set; }
    }

    /// <summary>
    /// The progress context of the operation the current thread runs, null when none.
    /// </summary>
    public static class VMAsyncTransHelper
    {
        [ThreadStatic]
        private static VMAsyncContext sContext;

        public static VMAsyncContext GetThreadTransObject()
        {
            return sContext;
        }
    }

    /// <summary>
    /// The object handed to the current thread, null when none.
    /// </summary>
    public static class LibThreadTransHelper
    {
        [ThreadStatic]
        private static ILibThreadTransObject sObject;

        public static ILibThreadTransObject GetThreadTransObject()
        {
            return sObject;
        }
    }

    /// <summary>
    /// Exception helpers.
    /// </summary>
    public static class LibException
    {
        /// <summary>
        /// The innermost exception, which is logged.
        /// </summary>
        public static Exception GetOriginalInnerException(Exception exception)
        {
            while (exception.InnerException != null)
            {
                exception = exception.InnerException;
            }
            Logger.Logger.GetLogger(typeof(LibException)).Info(exception.ToString());
            return exception;
        }
    }

    /// <summary>
    /// The progress of a file transfer; Cancel set by the handler stops it.
    /// </summary>
    public class DataTransferProgressrEventArgs : EventArgs
    {
        public long Total { get; set; }

        public long Transfered { get; set; }

        public string RemotePath { get; set; }

        public bool Cancel { get; set; }
    }

    public delegate void DataTransferProgressHandler(DataTransferProgressrEventArgs e);

    public delegate void DataTransferCompletedHandler(DataTransferProgressrEventArgs e);
}
