/*
 * A photo that also exposes, through Bucket, the album that holds it.
 */
namespace iPhoneMedia
{
    using System;
    using System.ComponentModel;

    public interface IPhoto : IPhotoBase, IModelBase, IInvokable, INotifyPropertyChanged, IDisposable
    {
        IBucket Bucket { get; }
    }
}
