/*
 * Describes a photo album that can nest: SubBucket holds child buckets, and Photos holds IPhoto
 * items whose Bucket property points back to an album. Key and the other members are read-only,
 * except Name and Type.
 */
namespace iPhoneMedia
{
    using System;
    using System.ComponentModel;

    [KeyName("Key")]
    public interface IBucket : IModelBase, IInvokable, INotifyPropertyChanged, IDisposable
    {
        string Key { get; }

        string Name { get; set; }

        LibObservableCollection<IPhoto> Photos { get; }

        string RemoteSourceFolderPath { get; }

        LibObservableCollection<IBucket> SubBucket { get; }

        BucketType Type { get; set; }
    }
}
