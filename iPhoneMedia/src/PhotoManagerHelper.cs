using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace iPhoneMedia
{
    /// <summary>
    /// Helpers of the photo managers: the standing buckets, photo items from database rows,
    /// thumbnails, shooting times and backups.
    /// </summary>
    public static class PhotoManagerHelper
    {
        /// <summary>
        /// Makes a thumbnail of a photo's row.
        /// </summary>
        public delegate Image GenerateThumbHandle(iPictures pic);

        /// <summary>
        /// iOS 5 or later (the photo managers need it).
        /// </summary>
        public static bool IsDeviceViersionAbove500(Form1 device)
        {
            return device != null && device.VersionNumber >= 500;
        }

        /// <summary>
        /// The "all photos" bucket of the photo library, added to the buckets.
        /// </summary>
        public static iOSBucket CreateMasterBucket(LibDictionaryObservableCollection<string, IBucket> buckets, string name)
        {
            return AddBucket(buckets, BucketType.All, name ?? ResxManager.GetString(MCBizProviderImpResx.PhotoLibrary));
        }

        public static iOSBucket CreateCameraBucket(LibDictionaryObservableCollection<string, IBucket> buckets)
        {
            return AddBucket(buckets, BucketType.Camera, "Camera Roll");
        }

        public static iOSBucket CreateScreenshotBucket(LibDictionaryObservableCollection<string, IBucket> buckets)
        {
            return AddBucket(buckets, BucketType.Screenshot, "Screenshots");
        }

        public static iOSBucket CreateVideoBucket(LibDictionaryObservableCollection<string, IBucket> buckets)
        {
            return AddBucket(buckets, BucketType.Video, ResxManager.GetString(MCBizProviderImpResx.Video));
        }

        private static iOSBucket AddBucket(LibDictionaryObservableCollection<string, IBucket> buckets, BucketType type, string name)
        {
            iOSBucket bucket = new iOSBucket { Key = type.ToString(), Name = name, Type = type };
            buckets.Add(bucket);
            return bucket;
        }

        /// <summary>
        /// Buckets of the synced photo library (all photos and the albums made on the PC).
        /// </summary>
        public static bool IsGalleryBucket(IBucket bucket)
        {
            return bucket.Type == BucketType.All || bucket.Type == BucketType.Normal;
        }

        /// <summary>
        /// Fills a photo item from its database row.
        /// </summary>
        public static void iPictureToPhotoItem(iPictures pic, iOSPhoto photo)
        {
            iOSPhotoReader.iPictureToPhotoItem(pic, photo);
        }

        /// <summary>
        /// Whether a folder of the phone holds its most photos (999, IMG_xx001 to IMG_xx999).
        /// </summary>
        public static bool IsFull(List<iPictures> pictures, string folder)
        {
            int count = 0;
            foreach (iPictures picture in pictures)
            {
                if (picture.PiciPath != null && picture.PiciPath.StartsWith(folder, StringComparison.OrdinalIgnoreCase))
                {
                    count++;
                }
            }
            return count >= 999;
        }

        /// <summary>
        /// The ithmb thumbnail files the phone has in PhotoData/Thumbnails.
        /// </summary>
        public static List<iThmbDB.IthmbInfo> GetThumbInfos(Form1 device)
        {
            List<iThmbDB.IthmbInfo> infos = new List<iThmbDB.IthmbInfo>();
            foreach (iThmbDB.IthmbInfo info in new[] { iThmbDB.Ithmb3303, iThmbDB.Ithmb3309, iThmbDB.Ithmb3319, iThmbDB.Ithmb3315, iThmbDB.Ithmb3305, iThmbDB.Ithmb4031 })
            {
                if (device.FileTool.Exists(iOSPhotoCommonData.I.ThumbDirectory + info.FileName))
                {
                    infos.Add(info);
                }
            }
            return infos;
        }

        /// <summary>
        /// The shooting time of an image file (EXIF DateTimeOriginal), else its last write time.
        /// </summary>
        public static void GetShootTime(string file, ref DateTime shootTime)
        {
            using (Image image = ImageHelper.GetImageFormFile(file))
            {
                if (!GetShootTime(image, ref shootTime))
                {
                    shootTime = File.GetLastWriteTime(file);
                }
            }
        }

        /// <summary>
        /// The shooting time of an image (EXIF DateTimeOriginal); false when it has none.
        /// </summary>
        public static bool GetShootTime(Image image, ref DateTime shootTime)
        {
            GPSData data = ImageGPSInfoHelper.GetGPSData(image);
            if (data == null || data.DatetimeEx == DateTime.MinValue)
            {
                return false;
            }
            shootTime = data.DatetimeEx;
            return true;
        }

        /// <summary>
        /// Saves a photo as JPEG: a JPEG source file is copied as it is.
        /// </summary>
        public static bool SaveImage(Image image, string destFile, string sourceFile)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(destFile));
                if (image.RawFormat.Guid == ImageFormat.Jpeg.Guid && File.Exists(sourceFile))
                {
                    File.Copy(sourceFile, destFile, true);
                }
                else
                {
                    image.Save(destFile, ImageFormat.Jpeg);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Saves an edited photo and its thumbnail to their local files.
        /// </summary>
        public static void ReDrawImage(Image image, string thumbFile, string picFile)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(picFile));
            image.Save(picFile, ImageFormat.Jpeg);
            Directory.CreateDirectory(Path.GetDirectoryName(thumbFile));
            using (Image thumb = ImageHelper.MakeThumbnail(image, ProviderCommonHelper.PhotoSize.Width, ProviderCommonHelper.PhotoSize.Height))
            {
                thumb.Save(thumbFile, ImageFormat.Jpeg);
            }
        }

        /// <summary>
        /// A photo's thumbnail: its local file when there, else made by the handler.
        /// </summary>
        public static Image DownloadThumbnail(IPhoto photo, Form1 device, Size size, GenerateThumbHandle generate)
        {
            iPictures pic = ((iOSPhoto)photo).Tag as iPictures;
            if (pic == null)
            {
                return null;
            }
            if (File.Exists(pic.ThumbLocPath))
            {
                return ImageHelper.GetImageFormFile(pic.ThumbLocPath);
            }
            return generate(pic);
        }

        /// <summary>
        /// Makes a folder per bucket under the backup folder.
        /// </summary>
        public static void BackupPrepare(string destFolder, IBucket[] buckets)
        {
            foreach (IBucket bucket in buckets)
            {
                Directory.CreateDirectory(Path.Combine(destFolder, bucket.Name));
            }
        }

        /// <summary>
        /// The photos of the buckets, each once.
        /// </summary>
        public static List<IPhoto> GetBackupPhotos(IBucket[] buckets)
        {
            List<IPhoto> photos = new List<IPhoto>();
            foreach (IBucket bucket in buckets)
            {
                foreach (IPhoto photo in bucket.Photos)
                {
                    if (!photos.Contains(photo))
                    {
                        photos.Add(photo);
                    }
                }
            }
            return photos;
        }
    }
}
