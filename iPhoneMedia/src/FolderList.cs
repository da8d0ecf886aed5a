/*
 * Holds the "mhla" list of PhotoFolder entries, reading them after the header padding and writing
 * a header with padding and count before the serialized children. Unlike FileList it keeps a plain
 * list, so order is preserved and duplicates are allowed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace iPhoneMedia
{
    class FolderList : iPhotoDbBase
    {
        private List<PhotoFolder> folders;

        public FolderList(bool isbe)
            : base(isbe)
        {
            this.folders = new List<PhotoFolder>();
            this.Name = "mhla";
            this.recordPadding = 80;
        }

        public void AddFolder(PhotoFolder Folder)
        {
            this.folders.Add(Folder);
        }

        public override void Read(BinaryReader reader)
        {
            base.Read(reader);
            if (HeaderSize - 12 > 0)
            {
                byte[] array = reader.ReadBytes(HeaderSize - 12);
                this.recordPadding = array.Length;
            }
            // Read replaces any folders already held rather than adding to them.
            this.folders.Clear();
            int num = this.TotalSize;
            for (int i = 0; i < num; ++i)
            {
                PhotoFolder item = new PhotoFolder(this.IsBE);
                item.Read(reader);
                this.folders.Add(item);
            }
        }

        /// <summary>
        /// Removes only the first matching entry; nothing happens if the folder is absent.
        /// </summary>
        public void RemoveFolder(PhotoFolder Folder)
        {
            this.folders.Remove(Folder);
        }

        public override void Save(BinaryWriter writer)
        {
            byte[] buffer;
            int num;
            this.SaveChildren(this.folders, out buffer, out num);
            this.WriteName(writer);
            writer.Write((int)(12 + this.recordPadding));
            writer.Write(this.folders.Count);
            this.WritePadding(writer);
            writer.Write(buffer, 0, num);
        }

        public IList<PhotoFolder> Folders
        {
            get
            {
                // The read-only wrapper views the live list, so later AddFolder and RemoveFolder
                // calls show through it.
                return new ReadOnlyCollection<PhotoFolder>(this.folders);
            }
        }
    }

}
