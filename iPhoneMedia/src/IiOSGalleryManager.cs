/*
 * Gallery contract for device photos: it creates, renames and deletes buckets, loads and moves
 * photos, transfers full images and thumbnails, and syncs with a device passed as Form1. Calls
 * that change a photo's placement take the keyed bucket collection and an allBucket argument
 * alongside the photo.
 */
namespace iPhoneMedia
{
    using System.Drawing;
    using System.Windows.Forms;

    public interface IiOSGalleryManager
    {
        IBucket CreateBucket(string name);
        IBucket CreateBucket(string name, string path);
        /// <summary>
        /// Takes buckets through params, so one call can delete a single album or several, and it
        /// returns one bool for the whole call.
        /// </summary>
        bool DeleteBucket(params IBucket[] buckets);
        bool DeleteOnePhoto(IPhoto photo, LibDictionaryObservableCollection<string, IBucket> buckets, IBucket allBucket);
        TransferResult DownloadOnePhoto(Form1 device, IPhotoBase photoBase);
        Image DownloadThumbnail(IPhoto photo);
        bool EditBucket(string name, IBucket bucket);
        int FastGetPhotoCount(Form1 device);
        void LoadGalleryPictures(Form1 device, LibDictionaryObservableCollection<string, IBucket> buckets);
        bool MoveTo(IBucket bucket, IPhoto photo, LibDictionaryObservableCollection<string, IBucket> buckets, IBucket allBucket);
        IPhoto NewOnePhoto(IBucket bucket, IBucket allBucket, string path);
        bool SavePhoto(string localPath, IPhoto photo, LibDictionaryObservableCollection<string, IBucket> buckets);
        bool SyncData(Form1 device);

        Size DefaultThumbSize { get; }
    }
}
