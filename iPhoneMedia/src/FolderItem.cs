/*
 * A "mhia" entry carrying a folder Id, with trailing header bytes kept as padding so it is written
 * back at the size it was read.
 */
using System.IO;

namespace iPhoneMedia
{
    public class FolderItem : iPhotoDbBase
    {
        public int Id;
        private int unk1;

        public FolderItem(bool isbe)
            : this(isbe, 0)
        {
        }

        public FolderItem(bool isbe, int id)
            : base(isbe)
        {
            this.Name = "mhia";
            this.Id = id;
            this.recordPadding = 20;
        }

        public override void Read(BinaryReader reader)
        {
            base.Read(reader);
            // unk1 at offset 0 and Id at 4 follow the first 12 bytes and the rest is padding;
            // HeaderSize 40 gives padding 20, and Save writes 20 + 20 = 40 back.
            byte[] array = reader.ReadBytes(this.HeaderSize - 12);
            this.unk1 = base.ToInt32(array, 0);
            this.Id = base.ToInt32(array, 4);
            this.recordPadding = array.Length - 8;
        }

        public override void Save(BinaryWriter writer)
        {
            this.WriteName(writer);
            writer.Write((int)(20 + this.recordPadding));
            writer.Write((int)(20 + this.recordPadding));
            writer.Write(this.unk1);
            writer.Write(this.Id);
            this.WritePadding(writer);
        }
    }
}
