using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Material.Common
{
    public class Utils
    {
        /// <summary>
        /// Download point: tells the web service (AppUrlInfo.DownPoint) that a download failed, with the user's
        /// session values. Never throws.
        /// </summary>
        public static void DonwPiont(Dictionary<String, String> userSessionKeyValues)
        {
            Dictionary<String, String> fields = new Dictionary<String, String>(userSessionKeyValues);
            fields["point"] = "download";
            fields["version"] = GlobalInfo.Version;
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                    client.UploadString(GlobalInfo.AppBaseUrl + GlobalInfo.AppUrlInfo.DownPoint, "POST", FormContent(fields));
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The web service answered that the session is no longer valid: the user is signed out, so the next
        /// opening of the material library asks for a sign-in again.
        /// </summary>
        public static void OnSessionInvalidNotify()
        {
            GlobalInfo.CurrentUserInfo.SessionID = null;
        }

        internal static String FormContent(Dictionary<String, String> fields)
        {
            return String.Join("&", fields.Select(f => f.Key + "=" + Uri.EscapeDataString(f.Value ?? "")));
        }
    }
}
