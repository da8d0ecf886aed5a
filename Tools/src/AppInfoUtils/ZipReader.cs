using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Tools.AppInfoUtils
{
    /// <summary>
    /// 只读的 zip 包读取：按中央目录列出条目，读出存储或 deflate 压缩的条目内容（apk、ipa 都是 zip 包）
    /// </summary>
    internal sealed class ZipReader : IDisposable
    {
        private const uint END_OF_CENTRAL_DIRECTORY = 0x06054b50;
        private const uint CENTRAL_DIRECTORY_ENTRY = 0x02014b50;
        private const uint LOCAL_FILE_HEADER = 0x04034b50;

        private readonly FileStream mStream;
        private readonly BinaryReader mReader;
        private readonly Dictionary<string, Entry> mEntries = new Dictionary<string, Entry>(StringComparer.Ordinal);
        private readonly List<string> mEntryNames = new List<string>();

        private class Entry
        {
            public ushort Method;
            public long CompressedSize;
            public long Size;
            public long LocalHeaderOffset;
        }

        /// <summary>
        /// 打开 zip 包并读出中央目录；不是 zip 包时抛出 InvalidDataException
        /// </summary>
        public ZipReader(string path)
        {
            mStream = File.OpenRead(path);
            mReader = new BinaryReader(mStream);
            try
            {
                readCentralDirectory();
            }
            catch
            {
                mStream.Dispose();
                throw;
            }
        }

        /// <summary>
        /// 包内全部条目的名称，按中央目录的顺序
        /// </summary>
        public IList<string> EntryNames
        {
            get { return mEntryNames; }
        }

        public bool Contains(string name)
        {
            return name != null && mEntries.ContainsKey(name);
        }

        /// <summary>
        /// 条目解压后的字节数；没有该条目时为 -1
        /// </summary>
        public long GetSize(string name)
        {
            Entry entry;
            return name != null && mEntries.TryGetValue(name, out entry) ? entry.Size : -1;
        }

        /// <summary>
        /// 读出条目的内容；没有该条目时返回 null
        /// </summary>
        public byte[] Read(string name)
        {
            Entry entry;
            if (name == null || !mEntries.TryGetValue(name, out entry))
            {
                return null;
            }
            mStream.Position = entry.LocalHeaderOffset;
            if (mReader.ReadUInt32() != LOCAL_FILE_HEADER)
            {
                throw new InvalidDataException("zip 条目头损坏：" + name);
            }
            mStream.Position = entry.LocalHeaderOffset + 26;
            int nameLength = mReader.ReadUInt16();
            int extraLength = mReader.ReadUInt16();
            mStream.Position = entry.LocalHeaderOffset + 30 + nameLength + extraLength;
            byte[] compressed = mReader.ReadBytes((int)entry.CompressedSize);
            if (entry.Method == 0)
            {
                return compressed;
            }
            if (entry.Method != 8)
            {
                throw new InvalidDataException("不支持的 zip 压缩方式 " + entry.Method + "：" + name);
            }
            byte[] data = new byte[entry.Size];
            using (DeflateStream inflater = new DeflateStream(new MemoryStream(compressed), CompressionMode.Decompress))
            {
                int read = 0;
                int count;
                while (read < data.Length && (count = inflater.Read(data, read, data.Length - read)) > 0)
                {
                    read += count;
                }
                if (read != data.Length)
                {
                    throw new InvalidDataException("zip 条目不完整：" + name);
                }
            }
            return data;
        }

        public void Dispose()
        {
            mStream.Dispose();
        }

        private void readCentralDirectory()
        {
            // 目录结尾记录在文件末尾，其后最多跟 65535 字节的注释
            long length = mStream.Length;
            int tailLength = (int)Math.Min(length, 22 + 65535);
            mStream.Position = length - tailLength;
            byte[] tail = mReader.ReadBytes(tailLength);
            int end = -1;
            for (int i = tail.Length - 22; i >= 0; i--)
            {
                if (BitConverter.ToUInt32(tail, i) == END_OF_CENTRAL_DIRECTORY)
                {
                    end = i;
                    break;
                }
            }
            if (end < 0)
            {
                throw new InvalidDataException("不是 zip 文件");
            }
            int count = BitConverter.ToUInt16(tail, end + 10);
            long offset = BitConverter.ToUInt32(tail, end + 16);
            mStream.Position = offset;
            for (int i = 0; i < count; i++)
            {
                if (mReader.ReadUInt32() != CENTRAL_DIRECTORY_ENTRY)
                {
                    throw new InvalidDataException("zip 中央目录损坏");
                }
                byte[] header = mReader.ReadBytes(42);
                Entry entry = new Entry();
                entry.Method = BitConverter.ToUInt16(header, 6);
                entry.CompressedSize = BitConverter.ToUInt32(header, 16);
                entry.Size = BitConverter.ToUInt32(header, 20);
                int nameLength = BitConverter.ToUInt16(header, 24);
                int extraLength = BitConverter.ToUInt16(header, 26);
                int commentLength = BitConverter.ToUInt16(header, 28);
                entry.LocalHeaderOffset = BitConverter.ToUInt32(header, 38);
                string name = Encoding.UTF8.GetString(mReader.ReadBytes(nameLength));
                mStream.Position += extraLength + commentLength;
                if (!mEntries.ContainsKey(name))
                {
                    mEntries.Add(name, entry);
                    mEntryNames.Add(name);
                }
            }
        }
    }
}
