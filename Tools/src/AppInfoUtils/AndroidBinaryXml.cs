using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Tools.AppInfoUtils
{
    /// <summary>
    /// apk 中二进制 AndroidManifest.xml（AXML）的读取：按顺序给出各元素及其属性
    /// </summary>
    internal static class AndroidBinaryXml
    {
        private const int RES_STRING_POOL_TYPE = 0x0001;
        private const int RES_XML_TYPE = 0x0003;
        private const int RES_XML_RESOURCE_MAP_TYPE = 0x0180;
        private const int RES_XML_START_ELEMENT_TYPE = 0x0102;

        /// <summary>
        /// 属性值的类型：引用、字符串（其余类型按十进制或十六进制数给出）
        /// </summary>
        public const int TYPE_REFERENCE = 0x01;
        public const int TYPE_STRING = 0x03;
        private const int TYPE_INT_DEC = 0x10;
        private const int TYPE_INT_BOOLEAN = 0x12;

        /// <summary>
        /// 一个元素的开始标签
        /// </summary>
        public class Element
        {
            public string Name;
            public List<Attribute> Attributes = new List<Attribute>();

            /// <summary>
            /// 按系统属性资源号（如 android:label 为 0x01010001）或属性名找属性；没有时为 null
            /// </summary>
            public Attribute Find(uint resourceId, string name)
            {
                foreach (Attribute attribute in Attributes)
                {
                    if ((resourceId != 0 && attribute.ResourceId == resourceId) || attribute.Name == name)
                    {
                        return attribute;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// 一个属性：名称、系统属性资源号（没有时为 0）、值的类型和数据；字符串值在 StringValue
        /// </summary>
        public class Attribute
        {
            public string Name;
            public uint ResourceId;
            public int DataType;
            public uint Data;
            public string StringValue;

            /// <summary>
            /// 值的文字形式；引用给出 "@7f010000" 形式
            /// </summary>
            public override string ToString()
            {
                if (StringValue != null)
                {
                    return StringValue;
                }
                if (DataType == TYPE_REFERENCE)
                {
                    return "@" + Data.ToString("x8");
                }
                if (DataType == TYPE_INT_BOOLEAN)
                {
                    return Data != 0 ? "true" : "false";
                }
                if (DataType == TYPE_INT_DEC)
                {
                    return ((int)Data).ToString();
                }
                return "0x" + Data.ToString("x");
            }
        }

        /// <summary>
        /// 解析 AXML，给出全部开始标签；不是 AXML 时抛出 InvalidDataException
        /// </summary>
        public static List<Element> Parse(byte[] data)
        {
            if (data == null || data.Length < 8 || BitConverter.ToUInt16(data, 0) != RES_XML_TYPE)
            {
                throw new InvalidDataException("不是二进制 XML");
            }
            List<Element> elements = new List<Element>();
            string[] strings = new string[0];
            uint[] resourceMap = new uint[0];
            int position = BitConverter.ToUInt16(data, 2);
            while (position + 8 <= data.Length)
            {
                int type = BitConverter.ToUInt16(data, position);
                int headerSize = BitConverter.ToUInt16(data, position + 2);
                int size = BitConverter.ToInt32(data, position + 4);
                if (size < 8 || position + size > data.Length)
                {
                    throw new InvalidDataException("二进制 XML 块损坏");
                }
                if (type == RES_STRING_POOL_TYPE)
                {
                    strings = ReadStringPool(data, position);
                }
                else if (type == RES_XML_RESOURCE_MAP_TYPE)
                {
                    resourceMap = new uint[(size - headerSize) / 4];
                    for (int i = 0; i < resourceMap.Length; i++)
                    {
                        resourceMap[i] = BitConverter.ToUInt32(data, position + headerSize + i * 4);
                    }
                }
                else if (type == RES_XML_START_ELEMENT_TYPE)
                {
                    int ext = position + headerSize;
                    Element element = new Element();
                    element.Name = GetString(strings, BitConverter.ToUInt32(data, ext + 4));
                    int attributeStart = BitConverter.ToUInt16(data, ext + 8);
                    int attributeSize = BitConverter.ToUInt16(data, ext + 10);
                    int attributeCount = BitConverter.ToUInt16(data, ext + 12);
                    for (int i = 0; i < attributeCount; i++)
                    {
                        int a = ext + attributeStart + i * attributeSize;
                        uint nameIndex = BitConverter.ToUInt32(data, a + 4);
                        uint rawValue = BitConverter.ToUInt32(data, a + 8);
                        Attribute attribute = new Attribute();
                        attribute.Name = GetString(strings, nameIndex);
                        attribute.ResourceId = nameIndex < resourceMap.Length ? resourceMap[nameIndex] : 0;
                        attribute.DataType = data[a + 15];
                        attribute.Data = BitConverter.ToUInt32(data, a + 16);
                        if (rawValue != 0xFFFFFFFF)
                        {
                            attribute.StringValue = GetString(strings, rawValue);
                        }
                        else if (attribute.DataType == TYPE_STRING)
                        {
                            attribute.StringValue = GetString(strings, attribute.Data);
                        }
                        element.Attributes.Add(attribute);
                    }
                    elements.Add(element);
                }
                position += size;
            }
            return elements;
        }

        /// <summary>
        /// 读出一个字符串池块（UTF-8 或 UTF-16）
        /// </summary>
        public static string[] ReadStringPool(byte[] data, int chunk)
        {
            int count = BitConverter.ToInt32(data, chunk + 8);
            bool isUtf8 = (BitConverter.ToUInt32(data, chunk + 16) & 0x100) != 0;
            int stringsStart = chunk + BitConverter.ToInt32(data, chunk + 20);
            int offsets = chunk + BitConverter.ToUInt16(data, chunk + 2);
            string[] strings = new string[count];
            for (int i = 0; i < count; i++)
            {
                int p = stringsStart + BitConverter.ToInt32(data, offsets + i * 4);
                if (isUtf8)
                {
                    // 先是字符数，再是字节数，各占 1 或 2 字节
                    p += (data[p] & 0x80) != 0 ? 2 : 1;
                    int length = data[p];
                    if ((length & 0x80) != 0)
                    {
                        length = ((length & 0x7F) << 8) | data[p + 1];
                        p += 2;
                    }
                    else
                    {
                        p += 1;
                    }
                    strings[i] = Encoding.UTF8.GetString(data, p, length);
                }
                else
                {
                    int length = BitConverter.ToUInt16(data, p);
                    if ((length & 0x8000) != 0)
                    {
                        length = ((length & 0x7FFF) << 16) | BitConverter.ToUInt16(data, p + 2);
                        p += 4;
                    }
                    else
                    {
                        p += 2;
                    }
                    strings[i] = Encoding.Unicode.GetString(data, p, length * 2);
                }
            }
            return strings;
        }

        private static string GetString(string[] strings, uint index)
        {
            return index < strings.Length ? strings[index] : null;
        }
    }
}
