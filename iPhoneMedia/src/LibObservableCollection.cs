using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;

namespace iPhoneMedia
{
    /// <summary>
    /// An observable list of models.
    /// </summary>
    public class LibObservableCollection<T> : ObservableCollection<T>
    {
        public T[] ToArray()
        {
            T[] items = new T[Count];
            CopyTo(items, 0);
            return items;
        }

        /// <summary>
        /// Adds the items made from a source list; a source item the function makes null of is skipped.
        /// </summary>
        public void AddRangeGeneric<TSource>(IEnumerable<TSource> source, Func<TSource, T> create)
        {
            foreach (TSource item in source)
            {
                T made = create(item);
                if (made != null)
                {
                    Add(made);
                }
            }
        }
    }

    /// <summary>
    /// An observable list of models, each keyed by the property its type names in KeyName; the
    /// items can be reached by position or by key.
    /// </summary>
    public class LibDictionaryObservableCollection<TKey, TValue> : LibObservableCollection<TValue>
    {
        /// <summary>
        /// The item of a key, default when none has it.
        /// </summary>
        public TValue this[TKey key]
        {
            get
            {
                foreach (TValue item in this)
                {
                    if (Equals(KeyOf(item), key))
                    {
                        return item;
                    }
                }
                return default(TValue);
            }
        }

        private static object KeyOf(TValue item)
        {
            KeyNameAttribute keyName = (KeyNameAttribute)Attribute.GetCustomAttribute(typeof(TValue), typeof(KeyNameAttribute));
            PropertyInfo property = typeof(TValue).GetProperty(keyName.Description);
            return property.GetValue(item, null);
        }
    }
}
