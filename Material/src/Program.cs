using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Material.Common;

namespace Material
{
    /// <summary>
    /// The material library's process-wide pieces: the user32 calls that let a borderless window be dragged by
    /// its title bar (Windows only) and the signed-in user's session values.
    /// </summary>
    public static class Program
    {
        [DllImport("user32.dll")]
        public static extern bool ReleaseCapture();

        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);

        /// <summary>uid and sessionid of the user signed in to the material library (GlobalInfo.CurrentUserInfo).</summary>
        public static Dictionary<string, string> _userSessionKeyValues
        {
            get
            {
                return new Dictionary<string, string>
                {
                    { "uid", GlobalInfo.CurrentUserInfo.UID.ToString() },
                    { "sessionid", GlobalInfo.CurrentUserInfo.SessionID },
                };
            }
        }
    }
}
