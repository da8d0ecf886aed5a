/*
 * Event payload pairing a changed IModelBase with its ChangeState; both properties stay settable
 * after construction.
 */
using System;

namespace iPhoneMedia
{
    public class ModelStateChangedEventArgs : EventArgs
    {
        public ModelStateChangedEventArgs(IModelBase model, ChangeState state)
        {
            Model = model;
            State = state;
        }

        public IModelBase Model { get; set; }

        public ChangeState State { get; set; }
    }
}
