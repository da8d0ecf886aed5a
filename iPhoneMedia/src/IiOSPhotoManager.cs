/*
 * Combines the gallery, picture and backup contracts. Members declared identically in two of them
 * can be met by one public method each.
 */
namespace iPhoneMedia
{
    using System.Collections.Generic;

    public interface IiOSPhotoManager : IiOSGalleryManager, IiOSPictureManager, IiOSPhotoBackupRestore
    {
        IBucket CreateBucketForRestore(string name);
        List<string> ExistInOtherBucket(iOSPhoto photo);
    }
}
