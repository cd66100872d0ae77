using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using RENVALOR;

namespace JalsaRia
{
    /// <summary>
    /// 网络访问：接口地址、签名、请求、错误上报、打开网页
    /// 地址由Setting.xml的WebConfig覆盖（InitLoadingWindow.InitWebUrlConfig），默认指向本机。
    /// </summary>
    public static class WebClass
    {
        #region 接口地址
        public static string BASE_WEBSITE = "http://127.0.0.1:8090/";
        public static string BASE_CG = "http://127.0.0.1:8090/";
        public static string BASE_API = BASE_WEBSITE + "api/";
        public static string BASE_CGAPI = BASE_CG + "api/";
        public static string BASE_CDN = "http://127.0.0.1:8090";
        public static string BASE_CDN2 = "http://127.0.0.1:8090";
        public static string BASE_OSS = "http://127.0.0.1:8090/";
        public static string BASE_SUPPORT = "http://127.0.0.1:8090/";
        public static string BASE_PASSPORT = "http://127.0.0.1:8090/";
        public static string BASE_REPORT = "http://127.0.0.1:8090/";
        public static string BASE_SENWORD = "http://127.0.0.1:8090/";
        public static string BASE_SENBADWORDS = "http://127.0.0.1:8090/";
        #endregion

        /// <summary>
        /// 签名密钥（占位，不是真实密钥）
        /// </summary>
        private const string SIGN_KEY = "YOUR_API_SIGN_KEY";

        private const int TIME_OUT = 30 * 1000;

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr ShellExecute(IntPtr hwnd, string lpOperation, string lpFile, string lpParameters, string lpDirectory, int nShowCmd);

        #region json
        /// <summary>
        /// json转Hashtable，空串或无法解析时返回null
        /// </summary>
        public static Hashtable jsonToHash(string json)
        {
            Hashtable ht = Utils.JsonToHash(json);
            return ht.Count == 0 ? null : ht;
        }

        public static List<Hashtable> JsonItemToHash(string json)
        {
            return Utils.JsonItemToHash(json, true);
        }

        public static List<Hashtable> JsonItemToHash(string json, bool skipError)
        {
            return Utils.JsonItemToHash(json, skipError);
        }

        public static string StrToHex(string str)
        {
            return Utils.StrToHex(str);
        }
        #endregion

        #region 签名
        /// <summary>
        /// 签名：MD5(按&amp;排序后的参数 + 密钥)，参数为url中?之后的部分（没有?时为整个串）
        /// </summary>
        public static string GetSign(string url, string key)
        {
            int index = url.IndexOf('?');
            string query = index == -1 ? url : url.Substring(index + 1);
            byte[] data = System.Security.Cryptography.MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(Utils.GetSortString(query) + key));
            return Utils.BytesToHex(data);
        }

        /// <summary>
        /// 参数串的签名（默认密钥）
        /// </summary>
        public static string MakeSignMd5(string query)
        {
            return GetSign(query, SIGN_KEY);
        }
        #endregion

        #region 请求
        /// <summary>
        /// GET请求，返回文本；失败返回null。code为HTTP状态码（无响应时为0）
        /// </summary>
        public static string RequestURL(string url, out int code)
        {
            byte[] data = RequestURLByte(url, out code);
            return data == null ? null : Encoding.UTF8.GetString(data);
        }

        public static string FetchUrl(string url, out int code)
        {
            return RequestURL(url, out code);
        }

        public static Hashtable FetchUrlAsHash(string url)
        {
            return jsonToHash(FetchUrl(url, out _));
        }

        /// <summary>
        /// GET请求，返回字节；失败返回null。code为HTTP状态码（无响应时为0）
        /// </summary>
        public static byte[] RequestURLByte(string url, out int code)
        {
            code = 0;
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "GET";
                request.Timeout = TIME_OUT;
                request.Credentials = CredentialCache.DefaultCredentials;
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (Stream stream = response.GetResponseStream())
                using (MemoryStream ms = new MemoryStream())
                {
                    code = (int)response.StatusCode;
                    stream.CopyTo(ms);
                    return ms.ToArray();
                }
            }
            catch (WebException ex)
            {
                if (ex.Response is HttpWebResponse response)
                {
                    code = (int)response.StatusCode;
                    response.Close();
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static byte[] GetURLResponseByte(string url, out int code)
        {
            return RequestURLByte(url, out code);
        }

        /// <summary>
        /// put访问http，返回响应文本的字节；失败返回null
        /// </summary>
        public static byte[] PutUrl(string url, byte[] data)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "PUT";
                request.Timeout = TIME_OUT;
                request.Credentials = CredentialCache.DefaultCredentials;
                request.ContentLength = data.Length;
                request.ContentType = "application/octet-stream";
                using (Stream requestStream = request.GetRequestStream())
                {
                    requestStream.Write(data, 0, data.Length);
                }
                using (WebResponse res = request.GetResponse())
                using (StreamReader sr = new StreamReader(res.GetResponseStream(), Encoding.UTF8))
                {
                    return Encoding.UTF8.GetBytes(sr.ReadToEnd());
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
        #endregion

        #region 上报
        /// <summary>
        /// 上传错误信息（出错不再抛出）
        /// </summary>
        public static void UpErrorMsgNew(string message, string version)
        {
            string data = "version=" + StrToHex(version) + "&msg=" + StrToHex(message);
            PutUrl(BASE_REPORT + "api/report/error_log", Encoding.UTF8.GetBytes(data));
        }

        /// <summary>
        /// 上传异常（消息和堆栈）
        /// </summary>
        public static void UpErrorMsg(Exception e, string version)
        {
            if (e == null)
            {
                return;
            }
            UpErrorMsgNew(e.GetType().FullName + ": " + e.Message + "\r\n" + e.StackTrace, version);
        }

        /// <summary>
        /// 提交意见反馈，服务器返回ret为1时成功
        /// </summary>
        public static bool UpFeedBack(string title, string content, string qq, string tel, string version, DateTime time, string picPath)
        {
            string data = "title=" + StrToHex(title) + "&content=" + StrToHex(content) + "&qq=" + StrToHex(qq) + "&tel=" + StrToHex(tel) +
                "&version=" + StrToHex(version) + "&time=" + StrToHex(time.ToString("yyyy-MM-dd HH:mm:ss"));
            if (!string.IsNullOrEmpty(picPath) && File.Exists(picPath))
            {
                data += "&pic=" + Convert.ToBase64String(File.ReadAllBytes(picPath));
            }
            byte[] ret = PutUrl(BASE_SUPPORT + "api/feedback/add", Encoding.UTF8.GetBytes(data));
            if (ret == null)
            {
                return false;
            }
            Hashtable ht = jsonToHash(Encoding.UTF8.GetString(ret));
            return ht != null && ht["ret"] != null && ht["ret"].ToString() == "1";
        }
        #endregion

        #region 地址
        /// <summary>
        /// 旧版php接口地址
        /// </summary>
        public static string GetBaseUrl()
        {
            return BASE_CG;
        }

        public static string GetFontDownUrl(string fontName)
        {
            return BASE_CG + "interapi/project/v1/file/get_font_down?font_name=" + Utils.URLEncode(fontName);
        }

        public static string GetRoleListForLove()
        {
            return BASE_WEBSITE + "api/activity/get_role_list";
        }

        public static string SubmitRoleSetting()
        {
            return BASE_WEBSITE + "api/activity/submit_role_setting";
        }
        #endregion

        #region 打开网页或文件夹
        /// <summary>
        /// 用系统默认程序打开网址、文件或文件夹
        /// </summary>
        public static void OpenNetwork(string path)
        {
            OpenNetwork(path, IntPtr.Zero);
        }

        public static void OpenNetwork(string path, IntPtr hwnd)
        {
            ShellExecute(hwnd, "open", path, null, null, 1);
        }

        /// <summary>
        /// 打开网站上编号为id的帮助页
        /// </summary>
        public static void JumpTo6RWeb(int id)
        {
            JumpTo6RWeb(id, IntPtr.Zero, "");
        }

        public static void JumpTo6RWeb(int id, IntPtr hwnd, string param)
        {
            OpenNetwork(BASE_WEBSITE + "jump?id=" + id + (string.IsNullOrEmpty(param) ? "" : "&" + param), hwnd);
        }
        #endregion

        /// <summary>
        /// 版本比较：newVer比oldVer新时返回true（按.分段的数字比较）
        /// </summary>
        public static bool VersionCompare(string oldVer, string newVer)
        {
            string[] olds = (oldVer ?? "").Split('.');
            string[] news = (newVer ?? "").Split('.');
            for (int i = 0; i < Math.Max(olds.Length, news.Length); i++)
            {
                long o = 0, n = 0;
                if (i < olds.Length) long.TryParse(olds[i], out o);
                if (i < news.Length) long.TryParse(news[i], out n);
                if (n != o)
                {
                    return n > o;
                }
            }
            return false;
        }
    }
}
