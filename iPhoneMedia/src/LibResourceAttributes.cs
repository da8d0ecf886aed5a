using System;

namespace iPhoneMedia
{
    /// <summary>
    /// Marks an enum whose members carry their texts in LibResxValue attributes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum)]
    public class LibResourceAttribute : LibBaseAttribute
    {
    }

    /// <summary>
    /// The default text of a resource enum member.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class LibResxValueAttribute : LibBaseAttribute
    {
        public LibResxValueAttribute(string value) : base(value)
        {
        }
    }

    /// <summary>
    /// Names the property that keys a model in a keyed collection.
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Class)]
    public class KeyNameAttribute : LibBaseAttribute
    {
        public KeyNameAttribute(string keyName) : base(keyName)
        {
        }
    }
}
