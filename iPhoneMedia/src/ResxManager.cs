using System;
using System.Reflection;

namespace iPhoneMedia
{
    /// <summary>
    /// The texts of the resource enums: a member's LibResxValue text, else its name.
    /// </summary>
    public static class ResxManager
    {
        public static string GetString(Enum value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            LibResxValueAttribute text = field == null ? null
                : (LibResxValueAttribute)Attribute.GetCustomAttribute(field, typeof(LibResxValueAttribute));
            return text == null ? value.ToString() : text.Description;
        }
    }

    /// <summary>
    /// Device texts (their texts are not in the code).
    /// </summary>
    [LibResource]
    public enum EDeviceInfo
    {
        IMEIDefault
    }

    /// <summary>
    /// Texts of the base functions (their texts are not in the code).
    /// </summary>
    [LibResource]
    public enum MFBizBaseFuncResx
    {
        SynciThmbFile
    }

    /// <summary>
    /// The part's built-in files.
    /// </summary>
    public static class Resources
    {
        /// <summary>
        /// The empty iOS 5 photo database (Photos.sqlite) used when the phone has none; the file
        /// is not in the code, so this is an empty file.
        /// </summary>
        public static byte[] Photos50
        {
            get { return new byte[0]; }
        }
    }

    /// <summary>
    /// Deletes camera-roll photos on the phone by name, through a device helper that is not
    /// in the code: no photo is found, so no camera photo is deleted.
    /// </summary>
    public class iOSCamerDeleter
    {
        private static readonly iOSCamerDeleter sInstance = new iOSCamerDeleter();

        public static iOSCamerDeleter Instance
        {
            get { return sInstance; }
        }

        /// <summary>
        /// The ids of the named camera photos found on the phone.
        /// </summary>
        public long[] CheckIsExist(string deviceId, string[] names)
        {
            Logger.Logger.GetLogger(this).Info("camera photo deleter not present: " + string.Join(",", names));
            return new long[0];
        }

        public void FreeItemList()
        {
        }
    }
}
