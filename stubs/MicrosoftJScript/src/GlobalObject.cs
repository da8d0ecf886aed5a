// Stand-in for the JScript .NET runtime (Microsoft.JScript.dll), which Mono lacks: only the global
// function escape() that the code calls, with the JavaScript escape() rules.
using System.Text;

namespace Microsoft.JScript
{
    /// <summary>
    /// The JScript global functions the code calls.
    /// </summary>
    public class GlobalObject
    {
        private const string UNESCAPED = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789@*_+-./";

        /// <summary>
        /// JavaScript escape(): letters, digits and @*_+-./ stay; other characters below 256 become
        /// %XX, the rest %uXXXX (upper-case hex). A null value is JScript's undefined.
        /// </summary>
        public static string escape(object @string)
        {
            string text = @string == null ? "undefined" : @string.ToString();
            StringBuilder result = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                if (UNESCAPED.IndexOf(c) >= 0)
                {
                    result.Append(c);
                }
                else if (c < 256)
                {
                    result.Append('%').Append(((int)c).ToString("X2"));
                }
                else
                {
                    result.Append("%u").Append(((int)c).ToString("X4"));
                }
            }
            return result.ToString();
        }
    }
}
