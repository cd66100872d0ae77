using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RENVALOR
{
    /// <summary>
    /// 通用工具：json转Hashtable、MD5、十六进制、签名串
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// 工具版本（启动时由InitLoadingWindow写入）
        /// </summary>
        public static string VERSION = "";

        /// <summary>
        /// 签名密钥（占位，不是真实密钥）
        /// </summary>
        private const string SIGN_KEY = "YOUR_API_SIGN_KEY";

        /// <summary>
        /// json对象转Hashtable；值为JToken（嵌套的对象ToString后仍是json）。
        /// 空串或无法解析时返回空表，不返回null。
        /// </summary>
        public static Hashtable JsonToHash(string json)
        {
            Hashtable rlt = new Hashtable();
            if (string.IsNullOrEmpty(json))
            {
                return rlt;
            }
            try
            {
                //去掉最后一个}之后的内容
                int index = json.LastIndexOf("}");
                if (index != -1 && index != json.Length - 1)
                {
                    json = json.Substring(0, index + 1);
                }
                JObject parsedObject = Parse(json) as JObject;
                if (parsedObject == null)
                {
                    return rlt;
                }
                foreach (JProperty property in parsedObject.Properties())
                {
                    rlt[property.Name] = property.Value;
                }
            }
            catch (Exception)
            {
            }
            return rlt;
        }

        /// <summary>
        /// json数组转为每项一个Hashtable的列表。
        /// skipError为true时解析失败返回空列表，为false时返回null。
        /// </summary>
        public static List<Hashtable> JsonItemToHash(string json, bool skipError)
        {
            try
            {
                JArray array = (JArray)Parse(json);
                List<Hashtable> list = new List<Hashtable>();
                foreach (JToken item in array)
                {
                    list.Add(JsonToHash(item.ToString(Formatting.None)));
                }
                return list;
            }
            catch (Exception)
            {
                return skipError ? new List<Hashtable>() : null;
            }
        }

        /// <summary>
        /// Hashtable中的json值转为指定类型
        /// </summary>
        public static object JPropertyToObj(this object value, Type type)
        {
            if (value is JToken token)
            {
                return token.ToObject(type);
            }
            return Convert.ChangeType(value, type);
        }

        /// <summary>
        /// 文件的MD5（小写十六进制）
        /// </summary>
        public static string MD5(string fileName)
        {
            return FileClass.GetMD5HashFromFile(fileName);
        }

        /// <summary>
        /// 字符串按UTF-8转十六进制（小写）
        /// </summary>
        public static string StrToHex(string str)
        {
            return BytesToHex(Encoding.UTF8.GetBytes(str ?? ""));
        }

        /// <summary>
        /// 将参数串以&amp;为分隔符排序
        /// </summary>
        public static string GetSortString(string getContent)
        {
            List<string> pathList = new List<string>(getContent.Split('&'));
            pathList.Sort(StringComparer.Ordinal);
            return string.Join("&", pathList);
        }

        /// <summary>
        /// 给接口地址加上签名：地址以"sign="结尾时填入签名，否则在末尾追加sign参数。
        /// 签名为MD5(排序后的参数 + 密钥)。
        /// </summary>
        public static string GetFinalInterface(string url, string key = SIGN_KEY)
        {
            string head = url.EndsWith("sign=") ? url.Substring(0, url.Length - "sign=".Length) : url;
            string sign = JalsaRia.WebClass.GetSign(head.TrimEnd('&', '?'), key);
            if (!head.EndsWith("?") && !head.EndsWith("&"))
            {
                head += head.IndexOf('?') == -1 ? "?" : "&";
            }
            return head + "sign=" + sign;
        }

        /// <summary>
        /// 参数串（a=1&amp;b=2）转json对象，带时间戳ts
        /// </summary>
        public static string InterfaceStringToJson(string content, string timeStamp)
        {
            JObject obj = new JObject();
            foreach (string pair in content.Split('&'))
            {
                if (pair == "")
                {
                    continue;
                }
                int index = pair.IndexOf('=');
                if (index == -1)
                {
                    obj[pair] = "";
                }
                else
                {
                    obj[pair.Substring(0, index)] = pair.Substring(index + 1);
                }
            }
            if (!string.IsNullOrEmpty(timeStamp))
            {
                obj["ts"] = timeStamp;
            }
            return obj.ToString(Formatting.None);
        }

        /// <summary>
        /// 字符串按UTF-8转Base64
        /// </summary>
        public static string StringToBase64(string str)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(str ?? ""));
        }

        /// <summary>
        /// URL编码（UTF-8）
        /// </summary>
        public static string URLEncode(string str)
        {
            return Uri.EscapeDataString(str ?? "");
        }

        internal static string BytesToHex(byte[] data)
        {
            StringBuilder sBuilder = new StringBuilder();
            for (int i = 0; i < data.Length; i++)
            {
                sBuilder.Append(data[i].ToString("x2"));
            }
            return sBuilder.ToString();
        }

        internal static JToken Parse(string json)
        {
            //日期保持原文，不转为DateTime
            using (JsonTextReader reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
            {
                return JToken.ReadFrom(reader);
            }
        }
    }
}
