/*
 * Holds process-wide settings as public static fields, together with helpers for request signing,
 * JSON parsing, version comparison, MD5 hex digests, recursive deletion and reading a network
 * adapter address. App.OnStartup overwrites the fields from the command line, and later readers
 * see those values, because the fields have no locking or other guard. GetSign chains
 * GetSortString and MD5FromString. It takes the query part of a URL, sorts and rejoins it, appends
 * the key, and returns the lowercase hex digest.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Management;
using System.Security.Cryptography;
using System.Text;

namespace UpdateSoft
{
    public class GlobalCache
    {
        /// <summary>
        /// These values last only until App.OnStartup replaces them with the parsed arguments.
        /// </summary>
        public static string MainToolName = "KC863S.exe";
        public static long MainToolProcessId = 0;
        public static string CurrentToolVersion = "2.1.2.0";
        public static string NewToolVersion = "";

        public static string WebSiteUrl = "http://192.168.11.7:8080/";

        public static string CGSiteUrl = "http://203.0.113.10:8080/unicat/";

        /// <summary>
        /// Only the text between the first and second '?' is signed, and a URL with no '?' throws
        /// IndexOutOfRangeException. For example, "x?b=2&amp;a=1" becomes "a=1&amp;b=2", the key is
        /// appended, and that string is hashed.
        /// </summary>
        public static string GetSign(string url, string key = "YOUR_SIGN_KEY")
        {
            return MD5FromString(GetSortString(url.Split('?')[1]) + key);
        }

        public static Hashtable JsonToHash(string json)
        {
            Hashtable hash = new Hashtable();
            if (json == null || json == "")
            {
                return hash;
            }
            try
            {
                // Characters after the last '}' are cut off, so "{\"a\":1}xyz" becomes
                // "{\"a\":1}". With no '}', endIndex is -1 and Substring(0, 0) leaves an empty
                // string.
                int endIndex = json.LastIndexOf("}");
                if (endIndex != json.Length - 1)
                {
                    json = json.Substring(0, endIndex + 1);
                }
                // The cast throws when the top-level JSON is an array or a plain value, so the
                // catch returns the table while it is still empty.
                JObject jobject = (JObject)JsonConvert.DeserializeObject(json);
                if (jobject == null)
                {
                    return hash;
                }
                foreach (var item in jobject.AsJEnumerable())
                {
                    var strLine = item as JProperty;
                    // Values are stored as JToken objects rather than strings, so callers must
                    // convert them.
                    hash[strLine.Name] = strLine.Value;
                }
            }
            catch (System.Exception)
            {
                Dictionary<string, string> dict = new Dictionary<string, string>();
            }
            return hash;
        }

        /// <summary>
        /// List.Sort uses the default culture-sensitive string comparison, so the order can differ
        /// from ordinal order. An empty input yields a single empty element and returns "".
        /// </summary>
        public static string GetSortString(string getContent)
        {
            string result = string.Empty;
            string[] contents = getContent.Split('&');    //将单个串条件放入数组中
            List<string> list = new List<string>();
            list.AddRange(contents);
            list.Sort();
            //排序
            for (int i = 0; i < contents.Length - 1; i++)
            {
                result += list[i] + "&";
            }
            // contents and list have the same count, always at least one, so this appends the last
            // element without a trailing '&'.
            result += list[list.Count - 1];
            return result;
        }

        /**
         * 生成MD5编码字符串
         * encryptot
         */
        public static string MD5FromString(string str)
        {
            try
            {
                MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
                // Encoding.Default depends on the system, so non-ASCII input can hash differently
                // on different machines.
                byte[] MDHash = md5.ComputeHash(System.Text.Encoding.Default.GetBytes(str));
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < MDHash.Length; i++)
                {
                    // Each byte becomes two lowercase hex digits, which gives 32 characters for
                    // the 16-byte MD5 hash.
                    sb.Append(MDHash[i].ToString("x2"));
                }
                return sb.ToString();
            }
            catch
            {
                return null;
            }
        }

        public static bool VersionCompare(string verNow, string verWeb)
        {
            string[] nowVer = verNow.Split('.');
            string[] webVer = verWeb.Split('.');
            for (int i = 0; i < nowVer.Length; i++)
            {
                try
                {
                    int nowVernum = Convert.ToInt32(nowVer[i]);
                    int webVernum = Convert.ToInt32(webVer[i]);
                    if (nowVernum < webVernum)
                    {
                        return true;
                    }
                    else if (nowVernum > webVernum)
                    {
                        return false;
                    }
                }
                catch
                {
                    return false; //字符串之间比较
                }
            }
            return false;
        }

        /**
       * 生成md5编码字符串
       * @param    要计算的字节数组
       * @return    生成的编码字符串
       */
        public static string MD5Encrypt(byte[] bytes)
        {
            try
            {

                MemoryStream fileStream = new MemoryStream(bytes);

                MD5CryptoServiceProvider m = new
                MD5CryptoServiceProvider();

                // Hashes the whole byte array and formats it like MD5FromString, returning null on
                // any failure.
                byte[] fsHash = m.ComputeHash(fileStream);

                fileStream.Close();

                StringBuilder sb = new StringBuilder();

                for (int i = 0; i < fsHash.Length; i++)
                {

                    sb.Append(fsHash[i].ToString("x2"));

                }

                return sb.ToString();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 递归删除文件夹目录及文件
        /// </summary>
        public static void DeleteDir(string dir)
        {
            // Does nothing when dir does not exist. Read-only flags are cleared because
            // File.Delete refuses read-only files, and subfolders are handled recursively first.
            // Other exceptions reach the caller.
            if (Directory.Exists(dir)) //如果存在这个文件夹删除之 
            {

                foreach (string d in Directory.GetFileSystemEntries(dir))
                {

                    if (File.Exists(d))
                    {
                        FileInfo fi = new FileInfo(d);
                        if (fi.IsReadOnly)
                            fi.IsReadOnly = false;
                        File.Delete(d);//直接删除其中的文件
                    }
                    else
                        DeleteDir(d);    //递归删除子文件夹
                }
                Directory.Delete(dir, true);  //删除已空文件夹


            }
        }

        /// <summary>
        /// 获得电脑已启用IP的网卡物理地址，多网卡的计算机,返回最后获取到的网卡物理地址
        /// </summary>
        public static string GetMACmsg()
        {
            string mac = "";
            try
            {
                ManagementClass mgr = new ManagementClass("Win32_NetworkAdapterConfiguration");
                ManagementObjectCollection objCol = mgr.GetInstances();
                foreach (ManagementObject obj in objCol)
                {
                    // Every IP-enabled adapter overwrites mac, so the last one enumerated wins.
                    // With none, the result is "", and colons become hyphens, as in "AA:BB" to
                    // "AA-BB".
                    if (Convert.ToBoolean(obj["IPEnabled"]) == true)
                    {
                        mac = obj["MacAddress"].ToString();
                        mac = mac.Replace(':', '-');
                    }
                    obj.Dispose();
                }
            }
            catch
            {
                // On any WMI failure a fixed message is returned in place of an address.
                mac = "没有获取到";
            }
            return mac;
        }
    }
}
