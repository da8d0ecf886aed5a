using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MobileUtil2
{
    /// <summary>
    /// 页面给的联系人JSON转成 ContactItem：字段名不分大小写；电话和邮箱的每一项可以是字符串，
    /// 也可以是带 number/value/address 的对象（如 {"type":"mobile","number":"138..."}）
    /// </summary>
    public class ContactItemConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(ContactItem);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }
            JObject json = JObject.Load(reader);
            ContactItem item = new ContactItem();
            item.DisplayName = Text(json, "DisplayName");
            item.GivenName = Text(json, "GivenName");
            item.MiddleName = Text(json, "MiddleName");
            item.FamilyName = Text(json, "FamilyName");
            item.Nickname = Text(json, "Nickname");
            item.Enterprise = Text(json, "Enterprise");
            item.Title = Text(json, "Title");
            item.Note = Text(json, "Note");
            item.PhoneItems.AddRange(Values(json, "PhoneItems", "number"));
            item.EmailItems.AddRange(Values(json, "EmailItems", "address"));
            return item;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            JObject.FromObject(value).WriteTo(writer);
        }

        private static string Text(JObject json, string name)
        {
            JToken token = json.GetValue(name, StringComparison.OrdinalIgnoreCase);
            return token == null || token.Type == JTokenType.Null ? null : token.ToString();
        }

        /// <summary>
        /// 数组中每一项的文本：字符串本身，或对象的 field / value 字段；空的项不要
        /// </summary>
        private static List<string> Values(JObject json, string name, string field)
        {
            List<string> values = new List<string>();
            JArray array = json.GetValue(name, StringComparison.OrdinalIgnoreCase) as JArray;
            if (array == null)
            {
                return values;
            }
            foreach (JToken token in array)
            {
                string value = null;
                JObject item = token as JObject;
                if (item != null)
                {
                    value = Text(item, field) ?? Text(item, "value");
                }
                else if (token.Type != JTokenType.Null)
                {
                    value = token.ToString();
                }
                if (!string.IsNullOrEmpty(value))
                {
                    values.Add(value);
                }
            }
            return values;
        }
    }
}
