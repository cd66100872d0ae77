/*
 * Holds a name, URL and id in both Role and ActivityRole. ActivityRoleSelector returns whatever
 * the base template selector picks. ActivityRole.jsonToHash turns a JSON object string into a
 * Hashtable that maps each top-level property name to its JToken value.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AvgMaker_Editor_WPF.Dialog.ReleaseGameWinControl
{
    public class Role
    {
        private string m_Name;

        private string m_Url;

        private int m_Rid;


        public string Name
        {
            get => m_Name;
            set => m_Name = value;
        }

        public string Url
        {
            get => m_Url;
            set => m_Url = value;
        }

        public int Rid
        {
            get => m_Rid;
            set => m_Rid = value;
        }
    }
    public class ActivityRoleSelector : DataTemplateSelector
    {
        public DataTemplate SingleTemplate { get; set; }
        public DataTemplate DoubleTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            return base.SelectTemplate(item, container);
        }
    }
    public class ActivityRole
    {
        private string m_Name;

        private string m_Url;

        private int m_Rid;

        public string Name
        {
            get => m_Name;
            set => m_Name = value;
        }

        public string Url
        {
            get => m_Url;
            set => m_Url = value;
        }

        public int Rid
        {
            get => m_Rid;
            set => m_Rid = value;
        }

        /// <summary>
        /// 将待返回数据转换为jsonobject
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public static Hashtable jsonToHash(string json)
        {
            Hashtable rlt = new Hashtable();
            // Null or empty input yields an empty table without parsing.
            if (json == null || json == "")
            {
                return rlt;
            }
            try
            {
                // Cuts off anything after the last closing brace, so "{\"a\":1}\r\n" becomes
                // "{\"a\":1}"; with no brace at all, index is -1 and the text becomes empty.
                int index = json.LastIndexOf("}");
                if (index != json.Length - 1)
                {
                    json = json.Substring(0, index + 1);
                }

                var parsedObject = JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(json);
                if (parsedObject == null)
                {
                    return rlt;
                }

                foreach (var obj in parsedObject.AsJEnumerable())
                {
                    // Enumerating a JObject yields its properties, so this cast holds for each
                    // item.
                    var property = (Newtonsoft.Json.Linq.JProperty)obj;
                    // Values stay as JToken objects, so callers must convert them to numbers or
                    // strings themselves.
                    rlt[property.Name] = property.Value;
                }
            }
            catch (Exception ex)
            {
                // A parse error is only written to the console, and the method still returns the
                // table as filled so far.
                Console.WriteLine(ex.Message);
            }
            return rlt;
        }
    }
}
