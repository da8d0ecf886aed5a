using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace iPhoneMedia
{
    /// <summary>
    /// A record of the iPod-style photo database: a 4-letter name, the header size and the total
    /// size, then the record's own fields and padding; numbers little-endian unless IsBE.
    /// </summary>
    public abstract class iPhotoDbBase
    {
        protected int recordPadding;

        protected iPhotoDbBase(bool isbe)
        {
            IsBE = isbe;
        }

        public bool IsBE { get; private set; }

        public string Name { get; set; }

        public int HeaderSize { get; protected set; }

        public int TotalSize { get; protected set; }

        /// <summary>
        /// Reads the record's name and sizes.
        /// </summary>
        public virtual void Read(BinaryReader reader)
        {
            Name = Encoding.ASCII.GetString(reader.ReadBytes(4));
            byte[] sizes = reader.ReadBytes(8);
            HeaderSize = ToInt32(sizes, 0);
            TotalSize = ToInt32(sizes, 4);
        }

        public virtual void Save(BinaryWriter writer)
        {
        }

        protected void WriteName(BinaryWriter writer)
        {
            writer.Write(Encoding.ASCII.GetBytes(Name));
        }

        protected void WritePadding(BinaryWriter writer)
        {
            writer.Write(new byte[recordPadding]);
        }

        /// <summary>
        /// Saves each child record, in order, into one buffer; size is the number of bytes used.
        /// </summary>
        protected void SaveChildren(IEnumerable<iPhotoDbBase> children, out byte[] buffer, out int size)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            foreach (iPhotoDbBase child in children)
            {
                child.Save(writer);
            }
            writer.Flush();
            buffer = stream.GetBuffer();
            size = (int)stream.Length;
        }

        protected int ToInt32(byte[] data, int offset)
        {
            if (IsBE)
            {
                byte[] bytes = new byte[4];
                Array.Copy(data, offset, bytes, 0, 4);
                Array.Reverse(bytes);
                return BitConverter.ToInt32(bytes, 0);
            }
            return BitConverter.ToInt32(data, offset);
        }
    }
}
