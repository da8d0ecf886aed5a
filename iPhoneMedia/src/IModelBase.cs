/*
 * Base model contract that combines named access, property notification and change tracking.
 * AcceptChanges and RejectChanges settle changes, and GetChanges lists them as strings. State is a
 * settable ChangeState, and BeginInit pairs with EndInit.
 */
namespace iPhoneMedia
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    public interface IModelBase : IInvokable, INotifyPropertyChanged, IDisposable
    {
        event EventHandler<PropertyChangingEventArgs> PropertyChanging;

        event EventHandler<RejectChangedEventArgs> RejectChanged;

        event EventHandler<ModelStateChangedEventArgs> StateChanged;

        void AcceptChanges();
        void BeginInit();
        void EndInit();
        List<string> GetChanges();
        T GetValue<T>(string propertyName);
        void RejectChanges();

        ChangeState State { get; set; }
    }
}
