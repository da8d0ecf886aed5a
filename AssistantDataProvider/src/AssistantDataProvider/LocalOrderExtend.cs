/*
 * Holds extra data for a local order: a silent-order flag plus three strings stored under
 * MD5-named keys for successful, failed and repeated apps. The class serializes itself by hand
 * through ISerializable. GetObjectData writes four named entries, and the protected constructor
 * reads the same four names back through getValue. A missing or unconvertible entry is logged and
 * leaves that field at its default instead of failing the whole deserialization.
 */
using System;
using System.Runtime.Serialization;
using Logger;
using System.Runtime.CompilerServices;

namespace AssistantDataProvider
{
    [Serializable]
    public class LocalOrderExtend : ISerializable
    {
        private bool isSilentOrder;

        private string successAppsMd5;

        private string failAppsMd5;

        private string repeatAppsMd5;

        public bool IsSilentOrder
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return isSilentOrder; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { isSilentOrder = value; }
        }

        public string SUCCEE_APPS_MD5
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return successAppsMd5; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { successAppsMd5 = value; }
        }

        public string FAIL_APPS_MD5
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return failAppsMd5; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { failAppsMd5 = value; }
        }

        public string REPEAT_APPS_MD5
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return repeatAppsMd5; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { repeatAppsMd5 = value; }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public LocalOrderExtend()
            : base()
        {
            IsSilentOrder = false;
        }
        /// <summary>
        /// Chains to the parameterless constructor first, so IsSilentOrder starts as false. The
        /// keys read here must match those written in GetObjectData exactly, including the
        /// lowercase "isSilentOrder".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected LocalOrderExtend(SerializationInfo info, StreamingContext context) : this()
        {
            IsSilentOrder = getValue<bool>(info, "isSilentOrder");
            SUCCEE_APPS_MD5 = getValue<string>(info, "SUCCEE_APPS_MD5");
            FAIL_APPS_MD5 = getValue<string>(info, "FAIL_APPS_MD5");
            REPEAT_APPS_MD5 = getValue<string>(info, "REPEAT_APPS_MD5");
        }
        /// <summary>
        /// These key names and types define the serialized format. Renaming one here without
        /// changing the constructor leaves that field at its default when the stream is read back.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("isSilentOrder", IsSilentOrder, typeof(bool));
            info.AddValue("SUCCEE_APPS_MD5", SUCCEE_APPS_MD5, typeof(string));
            info.AddValue("FAIL_APPS_MD5", FAIL_APPS_MD5, typeof(string));
            info.AddValue("REPEAT_APPS_MD5", REPEAT_APPS_MD5, typeof(string));
        }
        /// <summary>
        /// Reads one entry as T. If the key is absent or its value cannot be converted, the
        /// exception is logged with the key name and default(T) is returned: false for bool, null
        /// for string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private T getValue<T>(SerializationInfo info, string str)
        {
            try
            {
                return (T)info.GetValue(str, typeof(T));
            }
            catch (Exception ex)
            {
                Logger.Logger.GetLogger(this).Error("getValue error by " + str, ex);
                return default(T);
            }
        }
    }
}
