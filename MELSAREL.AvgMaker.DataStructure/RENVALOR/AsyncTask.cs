using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace RENVALOR.AsyncTask
{
    /// <summary>
    /// 异步网络请求，可用StopTask取消
    /// </summary>
    public class AsyncFetchurlTask
    {
        private HttpWebRequest request;
        private bool isStop = false;

        /// <summary>
        /// 后台发出请求，不等待结果；isPost为true时用POST（空内容）
        /// </summary>
        public void Load(string url, bool isPost)
        {
            Task.Run(() =>
            {
                try
                {
                    Fetch(url, isPost ? "POST" : "GET");
                }
                catch (Exception)
                {
                }
            });
        }

        /// <summary>
        /// GET请求返回文本，失败或取消时返回空串
        /// </summary>
        public Task<string> LoadJson(string url)
        {
            return Task.Run(() =>
            {
                try
                {
                    return Fetch(url, "GET");
                }
                catch (Exception)
                {
                    return "";
                }
            });
        }

        public void StopTask()
        {
            isStop = true;
            if (request != null)
            {
                request.Abort();
            }
        }

        private string Fetch(string url, string method)
        {
            if (isStop)
            {
                return "";
            }
            request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            if (method == "POST")
            {
                request.ContentLength = 0;
            }
            using (WebResponse response = request.GetResponse())
            using (StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return sr.ReadToEnd();
            }
        }
    }

    /// <summary>
    /// 异步上传任务：把文件PUT到Url，服务器返回ret为1时成功。
    /// UploadFileCount为已上传成功的任务数
    /// </summary>
    public class AsyncUploadTask
    {
        public static int UploadFileCount = 0;

        public string FilePath { get; private set; }
        public string Url { get; private set; }
        public bool IsRunning { get; private set; }

        public AsyncUploadTask(string filePath, string url)
        {
            FilePath = filePath;
            Url = url;
        }

        public Task<bool> Start()
        {
            IsRunning = true;
            return Task.Run(() =>
            {
                try
                {
                    byte[] ret = JalsaRia.WebClass.PutUrl(Url, File.ReadAllBytes(FilePath));
                    Hashtable ht = ret == null ? null : JalsaRia.WebClass.jsonToHash(Encoding.UTF8.GetString(ret));
                    bool ok = ht != null && ht["ret"] != null && ht["ret"].ToString() == "1";
                    if (ok)
                    {
                        Interlocked.Increment(ref UploadFileCount);
                    }
                    return ok;
                }
                catch (Exception)
                {
                    return false;
                }
                finally
                {
                    IsRunning = false;
                }
            });
        }
    }
}
