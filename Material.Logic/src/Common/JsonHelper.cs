using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Material.Common
{
    /// <summary>
    /// JSON answers of the web service as Hashtables: a value is a string, number or bool, or a JToken for an
    /// object or a list, which GetKeyValueTable / GetKeyValueTableOfList take apart in turn.
    /// </summary>
    public class JsonHelper
    {
        /// <summary>The object's fields; null when the text is not a JSON object.</summary>
        public static Hashtable GetKeyValueTable(Object json)
        {
            JObject obj;
            try
            {
                obj = json as JObject ?? JObject.Parse(json.ToString());
            }
            catch (Exception)
            {
                return null;
            }
            Hashtable table = new Hashtable();
            foreach (JProperty property in obj.Properties())
            {
                JValue value = property.Value as JValue;
                table[property.Name] = value != null ? value.Value : property.Value;
            }
            return table;
        }

        /// <summary>The objects of a JSON list; null when the value is not a list.</summary>
        public static List<Hashtable> GetKeyValueTableOfList(Object json)
        {
            JArray array;
            try
            {
                array = json as JArray ?? JArray.Parse(json.ToString());
            }
            catch (Exception)
            {
                return null;
            }
            List<Hashtable> list = new List<Hashtable>();
            foreach (JToken item in array)
            {
                list.Add(GetKeyValueTable(item));
            }
            return list;
        }

        /// <summary>A field's value converted to the given type.</summary>
        public static Object GetJsonObject(Object value, Type type)
        {
            JToken token = value as JToken;
            return token != null ? token.ToObject(type) : Convert.ChangeType(value, type);
        }
    }
}
