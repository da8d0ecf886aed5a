/*
 * Ringtone model that is read-only except for RingLib. Its ID is a long, and RingtoneType is an
 * ArcMediaLib MediaKind kept beside a plain string Type.
 */
namespace iPhoneMedia
{
    using System;
    using System.ComponentModel;
    using ArcMediaLib;

    public interface IRingtone : IModelBase, IInvokable, INotifyPropertyChanged, IDisposable
    {
        int Duration { get; }

        long ID { get; }

        bool IsSystem { get; }

        string LocalPath { get; }

        string Name { get; }

        string RemotePath { get; }

        string RingLib { get; set; }

        MediaKind RingtoneType { get; }

        long Size { get; }

        string Type { get; }
    }
}
