/*
 * Photo backup and restore contract. BackupPrepare receives the destination folder and the
 * buckets, and GetBackupPhotos gathers photos from the buckets. BackupOnePhotoBase handles one
 * photo per call for a device. Normal buckets are grouped in a dictionary of iOSBucket lists keyed
 * by string.
 */
namespace iPhoneMedia
{
    using System.Collections.Generic;

    public interface IiOSPhotoBackupRestore
    {
        bool BackupOnePhotoBase(Form1 device, IPhoto photo);
        void BackupPrepare(string destFolder, IBucket[] buckets);
        List<IPhoto> GetBackupPhotos(IBucket[] buckets);
        List<IPhoto> GetNomalBucketPhotos(Dictionary<string, List<iOSBucket>> nomalBuckets, List<IPhoto> photos, string destFolder);
        void RestoreNomalBucketPhotos(Dictionary<string, List<iOSBucket>> nomalBuckets, List<IPhoto> photos, string destFolder);
    }
}
