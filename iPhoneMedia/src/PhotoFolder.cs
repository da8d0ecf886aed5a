using System.Collections.Generic;

namespace iPhoneMedia
{
    /// <summary>
    /// An album of the phone's photo database (mhba record) with the ids of its photos.
    /// </summary>
    public class PhotoFolder : iPhotoDbBase
    {
        private readonly List<FolderItem> mItems = new List<FolderItem>();

        public PhotoFolder(bool isbe) : base(isbe)
        {
            Name = "mhba";
        }

        public string FolderName { get; set; }

        public string UUID { get; set; }

        public int PlaylistId { get; set; }

        public bool IsMaster { get; set; }

        public bool IsAlbum { get; set; }

        public IEnumerable<FolderItem> Items
        {
            get { return mItems; }
        }

        public void AddItem(FolderItem item)
        {
            mItems.Add(item);
        }

        /// <summary>
        /// Removes the album's entries of a photo.
        /// </summary>
        public void RemoveItem(int primaryKey)
        {
            mItems.RemoveAll(item => item.Id == primaryKey);
        }
    }
}
