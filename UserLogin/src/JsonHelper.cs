using Newtonsoft.Json;

namespace UserLogin
{
    /// <summary>
    /// JSON text handed to the page
    /// </summary>
    public static class JsonHelper
    {
        /// <summary>
        /// Serializes the object (anonymous object, array, dictionary, ...) to JSON text.
        /// </summary>
        public static string ConvertJsonString(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }
    }
}
