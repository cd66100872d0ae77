using System.Collections;
using JalsaRia;
using RENVALOR;

namespace MELSAREL.User
{
    /// <summary>
    /// 用户账号的查询
    /// </summary>
    public class UserFunction
    {
        /// <summary>
        /// 用户是否已绑定手机：0已绑定，1未绑定，-1查询失败。result为HTTP状态码
        /// </summary>
        public static int HaveBindedPhone(string uid, string toolVersion, out int result)
        {
            string sessionId = GlobalStaticVar.userInfo == null ? "" : GlobalStaticVar.userInfo.SessionId;
            string url = WebClass.BASE_PASSPORT + "interapi/sso/v2/user/get_bind_phone?uid=" + uid + "&tool_ver=" + Utils.URLEncode(toolVersion)
                + "&sessionid=" + sessionId + "&sign=";
            Hashtable ht = WebClass.jsonToHash(WebClass.RequestURL(Utils.GetFinalInterface(url), out result));
            if (ht == null || ht["ret"] == null || ht["ret"].ToString() != "1" || ht["data"] == null)
            {
                return -1;
            }
            Hashtable data = WebClass.jsonToHash(ht["data"].ToString());
            if (data == null || data["is_bind"] == null)
            {
                return -1;
            }
            return data["is_bind"].ToString() == "1" ? 0 : 1;
        }
    }
}
