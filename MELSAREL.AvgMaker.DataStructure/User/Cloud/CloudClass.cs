using System;
using System.Net;
using JalsaRia;

namespace MELSAREL.User.Cloud
{
    /// <summary>
    /// 云存储（地址为WebClass.BASE_OSS + 存储桶 + "/" + 文件名）
    /// </summary>
    public class CloudClass
    {
        /// <summary>
        /// 下载文件，失败返回null
        /// </summary>
        public byte[] Down_file(string key, string bucket)
        {
            return WebClass.RequestURLByte(WebClass.BASE_OSS + bucket + "/" + key, out _);
        }

        /// <summary>
        /// 文件的修改时间，返回 { DateTime }；取不到时为DateTime.MinValue
        /// </summary>
        public object[] Get_file_date(string bucket, string key)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(WebClass.BASE_OSS + bucket + "/" + key);
                request.Method = "HEAD";
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    return new object[] { response.LastModified };
                }
            }
            catch (Exception)
            {
                return new object[] { DateTime.MinValue };
            }
        }
    }
}
