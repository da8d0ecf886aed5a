/*
 * Picture contract with the same transfer, save, delete and sync members as the gallery contract.
 * It has LoadCameraPictures and FastGetPictureCount in place of bucket editing.
 */
namespace iPhoneMedia
{
    using System.Drawing;
    using System.Windows.Forms;

    public interface IiOSPictureManager
    {
        bool DeleteOnePhoto(IPhoto photo, LibDictionaryObservableCollection<string, IBucket> buckets, IBucket allBucket);
        TransferResult DownloadOnePhoto(Form1 device, IPhotoBase photoBase);
        Image DownloadThumbnail(IPhoto photo);
        int FastGetPictureCount(Form1 device);
        /// <summary>
        /// Fills the caller's keyed bucket collection rather than returning a new one.
        /// </summary>
        void LoadCameraPictures(Form1 device, LibDictionaryObservableCollection<string, IBucket> buckets);
        IPhoto NewOnePhoto(IBucket bucket, IBucket allBucket, string path);
        bool SavePhoto(string localPath, IPhoto photo, LibDictionaryObservableCollection<string, IBucket> buckets);
        bool SyncData(Form1 device);

        Size DefaultThumbSize { get; }
    }
}
