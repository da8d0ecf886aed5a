/*
 * Common photo contract covering file metadata, paths, image size, thumbnail and orientation.
 * DeviceFileInfo is settable, while File, of the same type, is read-only. Orientation and
 * OrientationNew are both writable.
 */
namespace iPhoneMedia
{
    using System;
    using System.ComponentModel;
    using System.Drawing;

    public interface IPhotoBase : IModelBase, IInvokable, INotifyPropertyChanged, IDisposable
    {
        void UpdateDetailInfo();

        string DetailInfo { get; }

        DeviceFileInfo DeviceFileInfo { get; set; }

        DeviceFileInfo File { get; }

        string FileName { get; }

        long FileSize { get; }

        string ID { get; }

        DateTime LastWriteTime_OnDB { get; }

        string LocalPath { get; set; }

        string Name { get; set; }

        int Orientation { get; set; }

        int OrientationNew { get; set; }

        string RemotePath { get; }

        System.Drawing.Size Size { get; }

        ToolThumbnail Thumbnail { get; }
    }
}
