// Stand-in for the Countly analytics SDK (see Countly.cs): an event's key-value details.
using System.Collections.Generic;
using System.Text;

namespace CountlySDK
{
    /// <summary>
    /// The details of one event, as key-value pairs in the order added.
    /// </summary>
    public class Segmentation
    {
        private readonly List<KeyValuePair<string, string>> mValues = new List<KeyValuePair<string, string>>();

        public void Add(string key, string value)
        {
            mValues.Add(new KeyValuePair<string, string>(key, value));
        }

        /// <summary>
        /// The pairs as "{key=value, ...}".
        /// </summary>
        public override string ToString()
        {
            StringBuilder text = new StringBuilder("{");
            foreach (KeyValuePair<string, string> value in mValues)
            {
                text.Append(text.Length > 1 ? ", " : "").Append(value.Key).Append("=").Append(value.Value);
            }
            return text.Append("}").ToString();
        }
    }
}
