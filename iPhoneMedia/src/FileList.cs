/*
 * Holds the "mhlf" list of FileRecord entries keyed by CorrelationId and reads and writes it
 * through the iPhotoDbBase helpers. Read takes the header padding and then as many records as
 * TotalSize holds. Save serializes the children into a buffer first, then writes the header with
 * padding and record count, then the child bytes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace iPhoneMedia
{
    class FileList : iPhotoDbBase
    {
        /// <summary>
        /// Keyed by CorrelationId, so a record with an id already present replaces the earlier one,
        /// both in AddFile and in Read.
        /// </summary>
        private Dictionary<int, FileRecord> files;

        public FileList(bool isbe)
            : base(isbe)
        {
            this.files = new Dictionary<int, FileRecord>();
            this.Name = "mhlf";
            this.recordPadding = 80;
        }

        public void AddFile(FileRecord file)
        {
            this.files[file.CorrelationId] = file;
        }

        /// <summary>
        /// Returns null when no record has that id.
        /// </summary>
        public FileRecord LookupFile(int correlationId)
        {
            FileRecord record;
            try
            {
                record = this.files[correlationId];
            }
            catch (KeyNotFoundException)
            {
                record = null;
            }
            return record;
        }

        public override void Read(BinaryReader reader)
        {
            base.Read(reader);
            // Header bytes past the first 12 are kept only as a padding length, so Save writes the
            // same header size back.
            if (HeaderSize - 12 > 0)
            {
                byte[] array = reader.ReadBytes(HeaderSize - 12);
                this.recordPadding = array.Length;
            }
            int num = this.TotalSize;
            for (int i = 0; i < num; ++i)
            {
                FileRecord record = new FileRecord(this.IsBE);
                record.Read(reader);
                this.files[record.CorrelationId] = record;
            }
        }

        public void RemoveFile(FileRecord file)
        {
            this.RemoveFile(file.CorrelationId);
        }

        public void RemoveFile(int correlationId)
        {
            this.files.Remove(correlationId);
        }

        public override void Save(BinaryWriter writer)
        {
            byte[] buffer;
            int num;
            // Only the first num bytes of buffer hold the serialized children and are written
            // after the header.
            this.SaveChildren(this.files.Values, out buffer, out num);
            this.WriteName(writer);
            writer.Write((int)(12 + this.recordPadding));
            writer.Write(this.files.Values.Count);
            this.WritePadding(writer);
            writer.Write(buffer, 0, num);
        }

        public IList<FileRecord> Files
        {
            get
            {
                // Returns a read-only snapshot; later changes to the records do not show in it.
                return new ReadOnlyCollection<FileRecord>(new List<FileRecord>(this.files.Values));
            }
        }
    }
}
