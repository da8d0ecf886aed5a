using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace iPhoneMedia
{
    /// <summary>
    /// The change state of a model.
    /// </summary>
    public enum ChangeState
    {
        Unchanged,
        Added,
        Modified,
        Deleted
    }

    /// <summary>
    /// Raised when a model's changes are thrown away.
    /// </summary>
    public class RejectChangedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// The base of the models: property change events, change tracking between AcceptChanges
    /// calls, and members reached by name (IInvokable).
    /// </summary>
    public abstract class ModelBase : IModelBase
    {
        private readonly List<string> mChanges = new List<string>();

        private ChangeState mState;

        private bool mInitializing;

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler<PropertyChangingEventArgs> PropertyChanging;

        public event EventHandler<RejectChangedEventArgs> RejectChanged;

        public event EventHandler<ModelStateChangedEventArgs> StateChanged;

        public ChangeState State
        {
            get { return mState; }
            set
            {
                if (mState != value)
                {
                    mState = value;
                    if (StateChanged != null)
                    {
                        StateChanged(this, new ModelStateChangedEventArgs(this, value));
                    }
                }
            }
        }

        /// <summary>
        /// Sets a property's field, telling of the change (not while BeginInit is in force).
        /// </summary>
        protected void SetField<T>(ref T field, T value, string propertyName)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return;
            }
            if (!mInitializing && PropertyChanging != null)
            {
                PropertyChanging(this, new PropertyChangingEventArgs(propertyName));
            }
            field = value;
            if (mInitializing)
            {
                return;
            }
            if (!mChanges.Contains(propertyName))
            {
                mChanges.Add(propertyName);
            }
            if (State == ChangeState.Unchanged)
            {
                State = ChangeState.Modified;
            }
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public void AcceptChanges()
        {
            mChanges.Clear();
            State = ChangeState.Unchanged;
        }

        public void RejectChanges()
        {
            mChanges.Clear();
            State = ChangeState.Unchanged;
            if (RejectChanged != null)
            {
                RejectChanged(this, new RejectChangedEventArgs());
            }
        }

        public void BeginInit()
        {
            mInitializing = true;
        }

        public void EndInit()
        {
            mInitializing = false;
        }

        public List<string> GetChanges()
        {
            return new List<string>(mChanges);
        }

        public T GetValue<T>(string propertyName)
        {
            return GetProperty<T>(propertyName);
        }

        public void AddHandler(string eventName, Delegate handler)
        {
            GetType().GetEvent(eventName).AddEventHandler(this, handler);
        }

        public void RemoveHandler(string eventName, Delegate handler)
        {
            GetType().GetEvent(eventName).RemoveEventHandler(this, handler);
        }

        public T GetProperty<T>(string property)
        {
            return (T)GetType().GetProperty(property).GetValue(this, null);
        }

        public void SetProperty<T>(string property, T value)
        {
            GetType().GetProperty(property).SetValue(this, value, null);
        }

        public object Invoke(string method, params object[] parameters)
        {
            return GetType().InvokeMember(method, BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public, null, this, parameters);
        }

        public T Invoke<T>(string method, params object[] parameters)
        {
            return (T)Invoke(method, parameters);
        }

        public virtual void Dispose()
        {
        }
    }
}
