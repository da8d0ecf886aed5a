using System.IO;
using System.Xml.Serialization;

namespace Tools
{
    /// <summary>
    /// 对象的文本序列化（XML），任务数据库改存 JSON 之前的格式
    /// </summary>
    public static class ObjectSerializer
    {
        /// <summary>
        /// 由 XML 文本还原对象；文本不是该类型的 XML 时抛出 InvalidOperationException
        /// </summary>
        public static T DeserializeObject<T>(string text)
        {
            using (StringReader reader = new StringReader(text))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}
