/*
 * Abstract base for attributes that can go on any target, repeat and be inherited, each carrying
 * an optional settable description text.
 */
using System;

namespace iPhoneMedia
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true), Serializable]
    public abstract class LibBaseAttribute : Attribute
    {
        public LibBaseAttribute() : this("")
        {
        }

        public LibBaseAttribute(string description)
        {
            this.Description = description;
        }

        public string Description { get; set; }
    }
}
