/*
 * Holds the "mhli" list of image records in a binary photo database. Read parses the header
 * through the base class, keeps its padding length, and then reads one ImageItem for each unit of
 * TotalSize. Save serialises the children, then writes the name, the header size, the item count,
 * the padding and the child bytes. Removed items are tracked separately, and both lists are
 * exposed read-only.
 */
using System.Collections.Generic;
using System.IO;

namespace iPhoneMedia
{
    class ImageList : iPhotoDbBase
    {
        private List<ImageItem> items;
        private List<ImageItem> removedItems;

        public ImageList(bool isbe)
            : base(isbe)
        {
            items = new List<ImageItem>();
            removedItems = new List<ImageItem>();
            Name = "mhli";
            // The default padding, used until Read replaces it with the length found in the file.
            recordPadding = 80;
        }

        public void AddItem(ImageItem item)
        {
            items.Add(item);
            // Re-adding an item takes it back off the removed list.
            removedItems.Remove(item);
        }

        public override void Read(BinaryReader reader)
        {
            base.Read(reader);
            // Save writes 12 + recordPadding as the header size, so reading HeaderSize − 12 bytes
            // here preserves the padding length on a round trip.
            var padding = reader.ReadBytes(HeaderSize - 12);
            recordPadding = padding.Length;

            for (int i = 0; i < TotalSize; i++)
            {
                ImageItem item = new ImageItem(IsBE);
                item.Read(reader);
                items.Add(item);
            }
        }

        public void RemoveItem(ImageItem item)
        {
            items.Remove(item);
            removedItems.Add(item);
        }

        public override void Save(BinaryWriter writer)
        {
            byte[] data;
            int dataSize;
            SaveChildren(items, out data, out dataSize);

            WriteName(writer);
            writer.Write(12 + recordPadding);
            writer.Write(items.Count);
            WritePadding(writer);
            writer.Write(data, 0, dataSize);
        }

        public IList<ImageItem> Items
        {
            get
            {
                // Wraps the live list, so later AddItem or RemoveItem calls show through this
                // view.
                return new System.Collections.ObjectModel.ReadOnlyCollection<ImageItem>(items);
            }
        }

        public IList<ImageItem> RemovedItems
        {
            get
            {
                return new System.Collections.ObjectModel.ReadOnlyCollection<ImageItem>(removedItems);
            }
        }
    }
}
