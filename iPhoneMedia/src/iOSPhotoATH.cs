using System;
using System.Collections.Generic;

namespace iPhoneMedia
{
    /// <summary>
    /// Adds and removes photos of the phone's photo library through the AirTraffic (ATC) photo
    /// sync: the photos' files go to /Airlock/Photo/, the session runs over the device's ATC client.
    /// </summary>
    public class iOSPhotoATH : AssetSyncBase
    {
        private readonly Form1 mDevice;

        public iOSPhotoATH(Form1 device) : base(device)
        {
            mDevice = device;
        }

        /// <summary>
        /// The UUIDs in use: those of the library's albums and photos.
        /// </summary>
        public List<string> GetUUIDList()
        {
            List<string> uuids = new List<string>();
            foreach (iOSBucket bucket in iOSPhotoCommonData.I.Buckets)
            {
                if (!string.IsNullOrEmpty(bucket.uuid))
                {
                    uuids.Add(bucket.uuid);
                }
            }
            foreach (iPictures picture in iOSPhotoCommonData.I.LibraryList)
            {
                uuids.Add(picture.UUID.ToString().ToUpper());
            }
            foreach (iPictures picture in iOSPhotoCommonData.I.PicturesList)
            {
                uuids.Add(picture.UUID.ToString().ToUpper());
            }
            return uuids;
        }

        /// <summary>
        /// A new upper-case UUID not in the list.
        /// </summary>
        public string GetNewUUID(List<string> existUUID)
        {
            string uuid;
            do
            {
                uuid = Guid.NewGuid().ToString().ToUpper();
            }
            while (existUUID.Contains(uuid));
            return uuid;
        }

        /// <summary>
        /// The asset of a photo to add: its UUID, its path on the phone and its local file.
        /// </summary>
        public AssetManifest GetAssetManifestEx(iOSPhoto photo)
        {
            return new AssetManifest { AssetID = photo.uuid, AssetPath = photo.RemotePath, LocalPath = photo.LocalPath };
        }

        /// <summary>
        /// The asset of a photo to remove: its UUID and its path on the phone.
        /// </summary>
        public AssetManifest GetDelAssetManifestEx(iOSPhoto photo)
        {
            return new AssetManifest { AssetID = photo.uuid, AssetPath = photo.RemotePath };
        }

        /// <summary>
        /// An asset without a file, for a sync that changes only the library's data.
        /// </summary>
        public AssetManifest GetEmptyAssetManifestEx()
        {
            return new AssetManifest();
        }

        public PhotoErrors SyncAddPhoto(iOSPhoto photo, List<AssetManifest> manifests)
        {
            return SyncPhoto(manifests);
        }

        public PhotoErrors SyncDelPhoto(iOSBucket bucket, List<iOSPhoto> photos, List<AssetManifest> manifests)
        {
            return SyncPhoto(manifests);
        }

        public PhotoErrors SyncPhoto(List<AssetManifest> manifests)
        {
            Dictionary<object, object> metadata = new Dictionary<object, object>();
            metadata.Add("revision", 0);
            metadata.Add("timestamp", DateTime.Now);
            return SyncPhoto(metadata, manifests) == SyncResult.Success ? PhotoErrors.PhoneNoneError : PhotoErrors.SyncFailed;
        }

        /// <summary>
        /// Removes photos from the library; true when the sync went through.
        /// </summary>
        public bool RemovePhotos(iOSPhoto[] photos)
        {
            List<AssetManifest> manifests = new List<AssetManifest>();
            foreach (iOSPhoto photo in photos)
            {
                manifests.Add(GetDelAssetManifestEx(photo));
            }
            return SyncPhoto(manifests) == PhotoErrors.PhoneNoneError;
        }
    }
}
