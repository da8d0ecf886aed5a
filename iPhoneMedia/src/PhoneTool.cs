using System;
using System.Collections;
using System.Collections.Generic;
using Claunia.PropertyList;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace iPhoneMedia
{
    /// <summary>
    /// Helpers of the device form for the device library's calls.
    /// </summary>
    public class PhoneTool
    {
        /// <summary>
        /// Whether the installed iTunes is an old one, whose AFC info call is AFCGetFileInfo.
        /// </summary>
        public bool itunesTypeOld;

        /// <summary>
        /// A string copied to unmanaged memory in the given encoding, ending in a zero.
        /// </summary>
        public IntPtr StringToHeap(string value, Encoding encoding)
        {
            byte[] bytes = encoding.GetBytes(value);
            IntPtr heap = Marshal.AllocHGlobal(bytes.Length + 1);
            Marshal.Copy(bytes, 0, heap, bytes.Length);
            Marshal.WriteByte(heap, bytes.Length, 0);
            return heap;
        }

        /// <summary>
        /// A phone file name with the characters Windows does not allow in names replaced by '_'.
        /// </summary>
        public string ReplaceWinIllegalName(string name)
        {
            foreach (char c in "\\/:*?\"<>|")
            {
                name = name.Replace(c, '_');
            }
            return name;
        }

        /// <summary>
        /// Writes a property list (XML) to a file; false when it cannot.
        /// </summary>
        public bool CreatePlistString(Dictionary<object, object> dict, string file)
        {
            try
            {
                PropertyListParser.SaveAsXml(ToPlist(dict), new FileInfo(file));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// A property list in Apple's binary format.
        /// </summary>
        public byte[] GetBinaryFormatPropertyListBytes(object value)
        {
            return BinaryPropertyListWriter.WriteToArray(ToPlist(value));
        }

        /// <summary>
        /// Signs a sync plist for the session (its .cig file): the signature is made by Apple's
        /// AirTrafficHost library, which is not there.
        /// </summary>
        public void CreateCigPlist(uint sessionId, string plistFile, string cigFile)
        {
            throw new NotSupportedException("the .cig signature needs Apple's AirTrafficHost library");
        }

        private static NSObject ToPlist(object value)
        {
            IDictionary dict = value as IDictionary;
            if (dict != null)
            {
                NSDictionary result = new NSDictionary();
                foreach (DictionaryEntry entry in dict)
                {
                    result.Add(entry.Key.ToString(), ToPlist(entry.Value));
                }
                return result;
            }
            if (value is IList && !(value is byte[]))
            {
                NSArray result = new NSArray();
                foreach (object item in (IList)value)
                {
                    result.Add(ToPlist(item));
                }
                return result;
            }
            if (value is ulong)
            {
                return new NSNumber((long)(ulong)value);
            }
            return NSObject.Wrap(value);
        }
    }
}
