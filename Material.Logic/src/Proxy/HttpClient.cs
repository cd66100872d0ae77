using System;
using System.IO;
using System.Net;
using System.Text;

namespace Material.Proxy
{
    /// <summary>
    /// GET of a web address as text. A status other than 2xx comes back in statusCode with the body it carried;
    /// a failed connection throws WebException.
    /// </summary>
    public class HttpClient : IDisposable
    {
        private WebResponse response;

        public String GetHttpContent(String url, ref Int32 statusCode)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "GET";
            try
            {
                response = request.GetResponse();
            }
            catch (WebException e)
            {
                if (e.Status != WebExceptionStatus.ProtocolError || e.Response == null)
                    throw;
                response = e.Response;
            }
            statusCode = (Int32)((HttpWebResponse)response).StatusCode;
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        public void Dispose()
        {
            if (response != null)
                response.Close();
        }
    }
}
