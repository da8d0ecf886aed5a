/*
 * Reads and writes a single "mhif" entry holding CorrelationId and ImageSize, keeping any bytes
 * after those fields as padding for the round trip.
 */
using System.IO;

namespace iPhoneMedia
{
    class FileRecord : iPhotoDbBase
    {
        public int CorrelationId;
        public int ImageSize;
        private int unk1;

        public FileRecord(bool isbe)
            : base(isbe)
        {
            this.Name = "mhif";
            this.recordPadding = 100;
        }

        public override void Read(BinaryReader reader)
        {
            base.Read(reader);
            // After the first 12 bytes come unk1 at offset 0, CorrelationId at 4 and ImageSize at
            // 8; the rest is padding.
            byte[] array = reader.ReadBytes(this.HeaderSize - 12);
            this.unk1 = base.ToInt32(array, 0);
            this.CorrelationId = base.ToInt32(array, 4);
            this.ImageSize = base.ToInt32(array, 8);
            this.recordPadding = array.Length - 12;
        }

        public override void Save(BinaryWriter writer)
        {
            this.WriteName(writer);
            // The same length is written twice; 24 covers the 12 leading bytes plus three 4-byte
            // fields, so a record read with HeaderSize 124 (padding 100) is written back as 124.
            writer.Write((int)(24 + this.recordPadding));
            writer.Write((int)(24 + this.recordPadding));
            writer.Write(this.unk1);
            writer.Write(this.CorrelationId);
            writer.Write(this.ImageSize);
            this.WritePadding(writer);
        }
    }
}
