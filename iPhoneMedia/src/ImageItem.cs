using System.IO;

namespace iPhoneMedia
{
    /// <summary>
    /// An image record (mhii) of an ImageList. Its fields and child records are kept as read, so
    /// Save writes the record back unchanged.
    /// </summary>
    class ImageItem : iPhotoDbBase
    {
        private byte[] body = new byte[0];

        public ImageItem(bool isbe)
            : base(isbe)
        {
            this.Name = "mhii";
        }

        public override void Read(BinaryReader reader)
        {
            base.Read(reader);
            this.body = reader.ReadBytes(this.TotalSize - 12);
        }

        public override void Save(BinaryWriter writer)
        {
            this.WriteName(writer);
            writer.Write(this.HeaderSize);
            writer.Write(this.TotalSize);
            writer.Write(this.body);
        }
    }
}
