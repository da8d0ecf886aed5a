/*
 * Holds the state of one asynchronous operation for data binding: progress range and value,
 * display texts, transfer byte counts, result, exception and execution state. The display-related
 * setters raise PropertyChanged so that bound views refresh, while the bookkeeping properties
 * store their values silently. Cancel detaches the context from its owning view model and marks it
 * Canceled. Transfered derives a per-update increment and resets once it reaches Total, so Total
 * should be set before progress is reported.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
namespace iPhoneMedia
{
    public class VMAsyncContext : INotifyPropertyChanged
    {
        private object _args;
        private Exception _AsyncException;
        private string _DisplaySpeedText;
        private string _DisplayText;
        private bool _ExceptionHandled;
        private IAsyncExecVM _ExecuteViewModel;
        private bool _IsMarquee;
        private bool _IsShowCloseBtn;
        private object _Key;
        /// <summary>
        /// Defaults to 100, so the progress range starts at 0 to 100 until a caller changes either
        /// bound.
        /// </summary>
        private double _MaxValue = 100;

        private double _MinValue;
        private double _Progress;
        private string _ProgressText;
        private object _Result;
        private object _sender;
        /// <summary>
        /// Marked volatile so that a State written on one thread is read fresh on other threads
        /// rather than from a cached value.
        /// </summary>
        private volatile BizExecuteState _State;
        private long _total;
        private long _transfered;
        /// <summary>
        /// Holds the difference between the two most recent positive Transfered values; it is
        /// exposed through the notifying TransferedIncrease property.
        /// </summary>
        private long _transferedIncrease;        
        public bool isNotify = true;

        public event PropertyChangedEventHandler PropertyChanged;
        public event ReceiveUICommandHandler ReceiveUICommand;
        #region 接口实现

        /// <summary>
        /// Removes this context from the owner's AsyncExecutions before setting State; with no
        /// owner only the state changes. Running work is not interrupted here, only detached and
        /// flagged.
        /// </summary>
        public void Cancel()
        {
            if (ExecuteViewModel != null)
            {
                ExecuteViewModel.AsyncExecutions.Remove(this);
            }
            State = BizExecuteState.Canceled;
        }

        /// <summary>
        /// Does nothing when no handler is attached; propName must match the property name exactly
        /// for bindings to pick up the change.
        /// </summary>
        public void OnPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }
        /// <summary>
        /// Forwards the message code and arguments to ReceiveUICommand subscribers; with no
        /// subscribers the call is silently dropped.
        /// </summary>
        public void OnReceiveUICommand(int msg ,object[] args)
        {
            if (ReceiveUICommand != null)
            {
                ReceiveUICommand(msg,args);
            }
        }
        #endregion 接口实现

        #region 属性

        public object Args
        {
            get
            {
                return _args;
            }
            set
            {
                _args = value;
            }
        }
        public Exception AsyncException
        {
            get
            {
                return _AsyncException;
            }
            set
            {
                _AsyncException = value;
            }
        }
        public string DisplaySpeedText
        {
            get
            {
                return _DisplaySpeedText;
            }
            set
            {
                _DisplaySpeedText = value;
                OnPropertyChanged("DisplaySpeedText");
            }
        }
        public string DisplayText
        {
            get
            {
                return _DisplayText;
            }
            set
            {
                _DisplayText = value;
                OnPropertyChanged("DisplayText");
            }
        }
        public bool ExceptionHandled
        {
            get
            {
                return _ExceptionHandled;
            }
            set
            {
                _ExceptionHandled = value;
            }
        }
        public IAsyncExecVM ExecuteViewModel
        {
            get
            {
                return _ExecuteViewModel;
            }
            set
            {
                _ExecuteViewModel = value;
            }
        }
        public bool IsMarquee
        {
            get
            {
                return _IsMarquee;
            }
            set
            {
                _IsMarquee = value;
                OnPropertyChanged("IsMarquee");
            }
        }
        public bool IsShowCloseBtn
        {
            get
            {
                return _IsShowCloseBtn;
            }
            set
            {
                _IsShowCloseBtn = value;
                OnPropertyChanged("IsShowCloseBtn");
            }
        }
        public object Key
        {
            get
            {
                return _Key;
            }
            set
            {
                _Key = value;
            }
        }
        public double MaxValue
        {
            get
            {
                return _MaxValue;
            }
            set
            {
                _MaxValue = value;
                OnPropertyChanged("MaxValue");
            }
        }
        public double MinValue
        {
            get
            {
                return _MinValue;
            }
            set
            {
                _MinValue = value;
                OnPropertyChanged("MinValue");
            }
        }
        public double Progress
        {
            get
            {
                return _Progress;
            }
            set
            {
                _Progress = value;
                OnPropertyChanged("Progress");
            }
        }
        public string ProgressText
        {
            get
            {
                return _ProgressText;
            }
            set
            {
                _ProgressText = value;
                OnPropertyChanged("ProgressText");
            }
        }
        public object Result
        {
            get
            {
                return _Result;
            }
            set
            {
                _Result = value;
            }
        }
        public object Sender
        {
            get
            {
                return _sender;
            }
            set
            {
                _sender = value;
            }
        }
        /// <summary>
        /// Unlike the display properties, changes to State raise no PropertyChanged notification.
        /// </summary>
        public BizExecuteState State
        {
            get
            {
                return _State;
            }
            set
            {

                _State = value;
            }
        }
        /// <summary>
        /// Assigns only when the value differs, and never notifies, so a bound view will not see
        /// Total change.
        /// </summary>
        public long Total
        {
            get
            {
                return _total;
            }
            set
            {
                if (value != _total)
                {
                    _total = value;

                }
            }
        }
        /// <summary>
        /// Example with Total 1000 and a current count of 0: setting 400 gives an increase of 400
        /// and stores 400, then setting 1000 gives an increase of 600 and the count resets to 0. A
        /// value of zero or less leaves TransferedIncrease unchanged.
        /// </summary>
        public long Transfered
        {
            get
            {
                return _transfered;
            }
            set
            {
                if (value > 0)
                {
                    TransferedIncrease = value - _transfered;
                }
                _transfered = value;

                // Resetting at completion makes the next positive value measure its increase from
                // zero; a value that skips past Total is kept as is and does not trigger the
                // reset.
                if (_transfered == _total)
                {
                    _transfered = 0;
                }

            }
        }
        /// <summary>
        /// Notifies on every positive Transfered assignment, even when the increase is unchanged;
        /// reporting the same count twice yields an increase of 0.
        /// </summary>
        public long TransferedIncrease
        {
            get
            {
                return _transferedIncrease;
            }
            set
            {
                _transferedIncrease = value;
                OnPropertyChanged("TransferedIncrease");
            }
        }
        #endregion 属性

    }
}
