// Stand-in for the RaptorDB embedded key-value store: a small working replacement holding only the
// members the code calls, plus Set to put data in. The store is one file at the path given to Open,
// a log of records, each written as <int32 key length><key, UTF-8><int32 value length><value>.
// A key stored again is served with its latest value.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace RaptorDB
{
    /// <summary>
    /// A key-value store kept in one file; keys are stored as their text in UTF-8, values as raw bytes.
    /// </summary>
    public class RaptorDB<T>
    {
        /// <summary>
        /// The store file.
        /// </summary>
        private readonly string mFileName;

        /// <summary>
        /// Position in the store file of the latest value of each key.
        /// </summary>
        private readonly Dictionary<string, long> mIndex = new Dictionary<string, long>();

        private readonly object mLock = new object();

        private RaptorDB(string fileName)
        {
            mFileName = fileName;
        }

        /// <summary>
        /// Opens the store kept in the file and reads its keys; a missing file is an empty store.
        /// Get always serves a key's latest value, so allowDuplicates changes nothing here.
        /// </summary>
        public static RaptorDB<T> Open(string fileName, bool allowDuplicates)
        {
            RaptorDB<T> db = new RaptorDB<T>(fileName);
            if (File.Exists(fileName))
            {
                using (BinaryReader reader = new BinaryReader(File.OpenRead(fileName)))
                {
                    Stream stream = reader.BaseStream;
                    while (stream.Position < stream.Length)
                    {
                        string key = Encoding.UTF8.GetString(reader.ReadBytes(reader.ReadInt32()));
                        long valuePosition = stream.Position;
                        stream.Seek(reader.ReadInt32(), SeekOrigin.Current);
                        db.mIndex[key] = valuePosition;
                    }
                }
            }
            return db;
        }

        /// <summary>
        /// Appends the value under the key to the store file.
        /// </summary>
        public void Set(T key, byte[] val)
        {
            string keyText = key.ToString();
            byte[] keyBytes = Encoding.UTF8.GetBytes(keyText);
            lock (mLock)
            {
                long valuePosition;
                using (FileStream stream = new FileStream(mFileName, FileMode.Append, FileAccess.Write))
                using (BinaryWriter writer = new BinaryWriter(stream))
                {
                    writer.Write(keyBytes.Length);
                    writer.Write(keyBytes);
                    valuePosition = stream.Position;
                    writer.Write(val.Length);
                    writer.Write(val);
                }
                mIndex[keyText] = valuePosition;
            }
        }

        /// <summary>
        /// Reads the latest value stored under the key from the store file; false, with a null value, when there is none.
        /// </summary>
        public bool Get(T key, out byte[] val)
        {
            val = null;
            lock (mLock)
            {
                long valuePosition;
                if (!mIndex.TryGetValue(key.ToString(), out valuePosition))
                {
                    return false;
                }
                using (BinaryReader reader = new BinaryReader(File.OpenRead(mFileName)))
                {
                    reader.BaseStream.Position = valuePosition;
                    val = reader.ReadBytes(reader.ReadInt32());
                }
            }
            return true;
        }

        /// <summary>
        /// Returns every record of the store file in the order written, replaced values included.
        /// </summary>
        public IEnumerable<KeyValuePair<byte[], byte[]>> EnumerateStorageFile()
        {
            List<KeyValuePair<byte[], byte[]>> records = new List<KeyValuePair<byte[], byte[]>>();
            lock (mLock)
            {
                if (File.Exists(mFileName))
                {
                    using (BinaryReader reader = new BinaryReader(File.OpenRead(mFileName)))
                    {
                        while (reader.BaseStream.Position < reader.BaseStream.Length)
                        {
                            byte[] key = reader.ReadBytes(reader.ReadInt32());
                            byte[] value = reader.ReadBytes(reader.ReadInt32());
                            records.Add(new KeyValuePair<byte[], byte[]>(key, value));
                        }
                    }
                }
            }
            return records;
        }
    }
}
