using System;
using System.Collections.Generic;
using System.Net;

namespace Material.Common
{
    /// <summary>
    /// Error log of the material library, sent to the web service (AppUrlInfo.ErrorLog). Sending never throws:
    /// a log that cannot be sent is dropped.
    /// </summary>
    public class SysLogs : IDisposable
    {
        private WebClient client;

        public void SendErrorLog(String version, String message, Int32 level, String url, String code, String module, Int32 type)
        {
            Dictionary<String, String> fields = new Dictionary<String, String>
            {
                { "version", version },
                { "msg", message },
                { "level", level.ToString() },
                { "url", url },
                { "code", code },
                { "module", module },
                { "type", type.ToString() },
                { "uid", GlobalInfo.CurrentUserInfo.UID.ToString() },
            };
            try
            {
                client = new WebClient();
                client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                client.UploadString(GlobalInfo.AppBaseUrl + GlobalInfo.AppUrlInfo.ErrorLog, "POST", Utils.FormContent(fields));
            }
            catch (Exception)
            {
            }
        }

        public void Dispose()
        {
            if (client != null)
                client.Dispose();
        }
    }
}
