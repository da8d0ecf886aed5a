using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace Tools.AppInfoUtils
{
    /// <summary>
    /// 苹果属性表（Info.plist）的读取，XML 格式或二进制格式（bplist00）。
    /// 字典读作 Dictionary&lt;string, object&gt;，数组读作 List&lt;object&gt;，其余读作 string、long、double、bool、byte[]、DateTime
    /// </summary>
    internal static class PropertyList
    {
        public static object Parse(byte[] data)
        {
            if (data.Length >= 8 && Encoding.ASCII.GetString(data, 0, 8) == "bplist00")
            {
                return new BinaryPlist(data).Read();
            }
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            using (XmlReader reader = XmlReader.Create(new MemoryStream(data), new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }))
            {
                document.Load(reader);
            }
            XmlElement plist = document.DocumentElement;
            foreach (XmlNode node in plist.ChildNodes)
            {
                if (node is XmlElement)
                {
                    return readXml((XmlElement)node);
                }
            }
            return null;
        }

        private static object readXml(XmlElement element)
        {
            switch (element.Name)
            {
                case "dict":
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    string key = null;
                    foreach (XmlNode node in element.ChildNodes)
                    {
                        XmlElement child = node as XmlElement;
                        if (child == null)
                        {
                            continue;
                        }
                        if (child.Name == "key")
                        {
                            key = child.InnerText;
                        }
                        else if (key != null)
                        {
                            dict[key] = readXml(child);
                            key = null;
                        }
                    }
                    return dict;
                case "array":
                    List<object> list = new List<object>();
                    foreach (XmlNode node in element.ChildNodes)
                    {
                        if (node is XmlElement)
                        {
                            list.Add(readXml((XmlElement)node));
                        }
                    }
                    return list;
                case "integer":
                    return long.Parse(element.InnerText.Trim(), CultureInfo.InvariantCulture);
                case "real":
                    return double.Parse(element.InnerText.Trim(), CultureInfo.InvariantCulture);
                case "true":
                    return true;
                case "false":
                    return false;
                case "data":
                    return Convert.FromBase64String(element.InnerText.Trim());
                case "date":
                    return DateTime.Parse(element.InnerText.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
                default:
                    return element.InnerText;
            }
        }

        /// <summary>
        /// 二进制属性表：文件末尾 32 字节的尾部给出偏移表位置、对象号宽度和顶层对象
        /// </summary>
        private class BinaryPlist
        {
            private readonly byte[] mData;
            private readonly int mOffsetSize;
            private readonly int mRefSize;
            private readonly long mObjectCount;
            private readonly long mTopObject;
            private readonly long mOffsetTable;

            public BinaryPlist(byte[] data)
            {
                mData = data;
                int trailer = data.Length - 32;
                mOffsetSize = data[trailer + 6];
                mRefSize = data[trailer + 7];
                mObjectCount = (long)readUInt(trailer + 8, 8);
                mTopObject = (long)readUInt(trailer + 16, 8);
                mOffsetTable = (long)readUInt(trailer + 24, 8);
            }

            public object Read()
            {
                return readObject(mTopObject, 0);
            }

            private object readObject(long index, int depth)
            {
                if (index < 0 || index >= mObjectCount || depth > 64)
                {
                    throw new InvalidDataException("二进制属性表损坏");
                }
                int p = (int)readUInt((int)(mOffsetTable + index * mOffsetSize), mOffsetSize);
                int marker = mData[p];
                int kind = marker >> 4;
                int info = marker & 0x0F;
                switch (kind)
                {
                    case 0x0:
                        return info == 0x9 ? (object)true : info == 0x8 ? (object)false : null;
                    case 0x1:
                        return (long)readUInt(p + 1, 1 << info);
                    case 0x2:
                        byte[] real = new byte[1 << info];
                        Array.Copy(mData, p + 1, real, 0, real.Length);
                        Array.Reverse(real);
                        return real.Length == 4 ? BitConverter.ToSingle(real, 0) : BitConverter.ToDouble(real, 0);
                    case 0x3:
                        byte[] date = new byte[8];
                        Array.Copy(mData, p + 1, date, 0, 8);
                        Array.Reverse(date);
                        return new DateTime(2001, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(BitConverter.ToDouble(date, 0));
                }
                int count = readCount(ref p, info);
                switch (kind)
                {
                    case 0x4:
                        byte[] bytes = new byte[count];
                        Array.Copy(mData, p, bytes, 0, count);
                        return bytes;
                    case 0x5:
                        return Encoding.ASCII.GetString(mData, p, count);
                    case 0x6:
                        return Encoding.BigEndianUnicode.GetString(mData, p, count * 2);
                    case 0x7:
                        return Encoding.UTF8.GetString(mData, p, count);
                    case 0xA:
                    case 0xC:
                        List<object> list = new List<object>();
                        for (int i = 0; i < count; i++)
                        {
                            list.Add(readObject((long)readUInt(p + i * mRefSize, mRefSize), depth + 1));
                        }
                        return list;
                    case 0xD:
                        Dictionary<string, object> dict = new Dictionary<string, object>();
                        for (int i = 0; i < count; i++)
                        {
                            string key = Convert.ToString(readObject((long)readUInt(p + i * mRefSize, mRefSize), depth + 1));
                            dict[key] = readObject((long)readUInt(p + (count + i) * mRefSize, mRefSize), depth + 1);
                        }
                        return dict;
                    default:
                        // 0x8 UID 等用不到的类型
                        return null;
                }
            }

            /// <summary>
            /// 对象的元素个数：低 4 位，为 0xF 时后跟一个整数对象
            /// </summary>
            private int readCount(ref int p, int info)
            {
                p++;
                if (info != 0x0F)
                {
                    return info;
                }
                int size = 1 << (mData[p] & 0x0F);
                int count = (int)readUInt(p + 1, size);
                p += 1 + size;
                return count;
            }

            private ulong readUInt(int p, int size)
            {
                ulong value = 0;
                for (int i = 0; i < size; i++)
                {
                    value = (value << 8) | mData[p + i];
                }
                return value;
            }
        }
    }
}
