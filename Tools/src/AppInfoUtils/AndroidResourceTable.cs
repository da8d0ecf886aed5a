using System;
using System.Collections.Generic;
using System.IO;

namespace Tools.AppInfoUtils
{
    /// <summary>
    /// apk 中资源表 resources.arsc 的读取：把清单里的资源引用（如 @7f0b0000）解析为字符串或文件路径
    /// </summary>
    internal class AndroidResourceTable
    {
        private const int RES_STRING_POOL_TYPE = 0x0001;
        private const int RES_TABLE_TYPE = 0x0002;
        private const int RES_TABLE_PACKAGE_TYPE = 0x0200;
        private const int RES_TABLE_TYPE_TYPE = 0x0201;

        private const int FLAG_COMPLEX = 0x0001;
        private const int FLAG_COMPACT = 0x0008;
        private const int TYPE_FLAG_SPARSE = 0x01;
        private const int TYPE_FLAG_OFFSET16 = 0x02;

        private const int DENSITY_ANY = 0xFFFE;
        private const int DENSITY_NONE = 0xFFFF;

        private readonly byte[] mData;
        private string[] mGlobalStrings = new string[0];

        /// <summary>
        /// 各个资源类型块的位置，按 (包号 &lt;&lt; 8 | 类型号) 分组
        /// </summary>
        private readonly Dictionary<int, List<int>> mTypeChunks = new Dictionary<int, List<int>>();

        /// <summary>
        /// 资源的一个取值（某一配置下）：值的类型、数据、语言是否为默认、屏幕密度
        /// </summary>
        private class Candidate
        {
            public int DataType;
            public uint Data;
            public bool IsDefaultLocale;
            public int Density;
        }

        public AndroidResourceTable(byte[] data)
        {
            mData = data;
            if (data == null || data.Length < 12 || BitConverter.ToUInt16(data, 0) != RES_TABLE_TYPE)
            {
                throw new InvalidDataException("不是资源表");
            }
            int position = BitConverter.ToUInt16(data, 2);
            while (position + 8 <= data.Length)
            {
                int type = BitConverter.ToUInt16(data, position);
                int size = BitConverter.ToInt32(data, position + 4);
                if (size < 8)
                {
                    break;
                }
                if (type == RES_STRING_POOL_TYPE)
                {
                    mGlobalStrings = AndroidBinaryXml.ReadStringPool(data, position);
                }
                else if (type == RES_TABLE_PACKAGE_TYPE)
                {
                    readPackage(position, size);
                }
                position += size;
            }
        }

        /// <summary>
        /// 资源的字符串值：取默认语言下的值，没有时取第一个；找不到时返回 null
        /// </summary>
        public string ResolveString(uint resourceId)
        {
            Candidate best = null;
            foreach (Candidate candidate in resolve(resourceId, 0))
            {
                if (candidate.DataType == AndroidBinaryXml.TYPE_STRING && (best == null || (!best.IsDefaultLocale && candidate.IsDefaultLocale)))
                {
                    best = candidate;
                }
            }
            return best == null ? null : getGlobalString(best.Data);
        }

        /// <summary>
        /// 资源的文件路径（如图标）：优先位图（非 xml），其中取屏幕密度最高的；找不到时返回 null
        /// </summary>
        public string ResolveFile(uint resourceId)
        {
            string bestPath = null;
            int bestRank = int.MinValue;
            foreach (Candidate candidate in resolve(resourceId, 0))
            {
                string path = candidate.DataType == AndroidBinaryXml.TYPE_STRING ? getGlobalString(candidate.Data) : null;
                if (string.IsNullOrEmpty(path))
                {
                    continue;
                }
                int density = candidate.Density == 0 ? 160 : candidate.Density == DENSITY_NONE ? 0 : candidate.Density == DENSITY_ANY ? -1 : candidate.Density;
                int rank = (path.EndsWith(".xml", StringComparison.OrdinalIgnoreCase) ? 0 : 0x10000) + density;
                if (rank > bestRank)
                {
                    bestRank = rank;
                    bestPath = path;
                }
            }
            return bestPath;
        }

        /// <summary>
        /// 资源在各配置下的取值；值本身又是引用时继续解析（最多 8 层）
        /// </summary>
        private List<Candidate> resolve(uint resourceId, int depth)
        {
            List<Candidate> result = new List<Candidate>();
            List<int> chunks;
            if (depth > 8 || !mTypeChunks.TryGetValue((int)(resourceId >> 16), out chunks))
            {
                return result;
            }
            int entryIndex = (int)(resourceId & 0xFFFF);
            foreach (int chunk in chunks)
            {
                Candidate candidate = readEntry(chunk, entryIndex);
                if (candidate == null)
                {
                    continue;
                }
                if (candidate.DataType == AndroidBinaryXml.TYPE_REFERENCE && candidate.Data != 0 && candidate.Data != resourceId)
                {
                    result.AddRange(resolve(candidate.Data, depth + 1));
                }
                else
                {
                    result.Add(candidate);
                }
            }
            return result;
        }

        private void readPackage(int package, int packageSize)
        {
            int packageId = BitConverter.ToInt32(mData, package + 8);
            int position = package + BitConverter.ToUInt16(mData, package + 2);
            int end = package + packageSize;
            while (position + 8 <= end)
            {
                int type = BitConverter.ToUInt16(mData, position);
                int size = BitConverter.ToInt32(mData, position + 4);
                if (size < 8)
                {
                    break;
                }
                if (type == RES_TABLE_TYPE_TYPE)
                {
                    int key = (packageId << 8) | mData[position + 8];
                    List<int> chunks;
                    if (!mTypeChunks.TryGetValue(key, out chunks))
                    {
                        chunks = new List<int>();
                        mTypeChunks.Add(key, chunks);
                    }
                    chunks.Add(position);
                }
                position += size;
            }
        }

        /// <summary>
        /// 在一个类型块（一种配置）中读出某条目的值；该配置下没有此条目或是复合值时返回 null
        /// </summary>
        private Candidate readEntry(int chunk, int entryIndex)
        {
            int headerSize = BitConverter.ToUInt16(mData, chunk + 2);
            int flags = mData[chunk + 9];
            int entryCount = BitConverter.ToInt32(mData, chunk + 12);
            int entriesStart = chunk + BitConverter.ToInt32(mData, chunk + 16);
            int config = chunk + 20;
            int offsets = chunk + headerSize;
            long offset = -1;
            if ((flags & TYPE_FLAG_SPARSE) != 0)
            {
                // 稀疏表：按条目号排序的 (条目号, 偏移/4) 对
                for (int i = 0; i < entryCount; i++)
                {
                    if (BitConverter.ToUInt16(mData, offsets + i * 4) == entryIndex)
                    {
                        offset = BitConverter.ToUInt16(mData, offsets + i * 4 + 2) * 4L;
                        break;
                    }
                }
            }
            else if (entryIndex < entryCount)
            {
                if ((flags & TYPE_FLAG_OFFSET16) != 0)
                {
                    int offset16 = BitConverter.ToUInt16(mData, offsets + entryIndex * 2);
                    offset = offset16 == 0xFFFF ? -1 : offset16 * 4L;
                }
                else
                {
                    uint offset32 = BitConverter.ToUInt32(mData, offsets + entryIndex * 4);
                    offset = offset32 == 0xFFFFFFFF ? -1 : offset32;
                }
            }
            if (offset < 0)
            {
                return null;
            }
            int entry = entriesStart + (int)offset;
            int entryFlags = BitConverter.ToUInt16(mData, entry + 2);
            Candidate candidate = new Candidate();
            if ((entryFlags & FLAG_COMPACT) != 0)
            {
                candidate.DataType = entryFlags >> 8;
                candidate.Data = BitConverter.ToUInt32(mData, entry + 4);
            }
            else if ((entryFlags & FLAG_COMPLEX) != 0)
            {
                return null;
            }
            else
            {
                int value = entry + BitConverter.ToUInt16(mData, entry);
                candidate.DataType = mData[value + 3];
                candidate.Data = BitConverter.ToUInt32(mData, value + 4);
            }
            int configSize = BitConverter.ToInt32(mData, config);
            candidate.IsDefaultLocale = configSize < 12 || BitConverter.ToUInt16(mData, config + 8) == 0;
            candidate.Density = configSize < 16 ? 0 : BitConverter.ToUInt16(mData, config + 14);
            return candidate;
        }

        private string getGlobalString(uint index)
        {
            return index < mGlobalStrings.Length ? mGlobalStrings[index] : null;
        }
    }
}
