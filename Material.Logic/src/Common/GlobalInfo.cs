using System;
using System.Configuration;

namespace Material.Common
{
    /// <summary>
    /// The material library's global state: the web service's base addresses (from this library's settings,
    /// Material.Logic.dll.config, appSettings AppBaseUrl and BaseWebSiteUrl), the paths called on them, the
    /// library's version and the signed-in user.
    /// </summary>
    public class GlobalInfo
    {
        private static readonly KeyValueConfigurationCollection Settings = ConfigurationManager.OpenExeConfiguration(typeof(GlobalInfo).Assembly.Location).AppSettings.Settings;

        public static String AppBaseUrl = Settings["AppBaseUrl"]?.Value;
        public static String BaseWebSiteUrl = Settings["BaseWebSiteUrl"]?.Value;
        public static String Version = typeof(GlobalInfo).Assembly.GetName().Version.ToString();
        public static AppUrlInfo AppUrlInfo = new AppUrlInfo();
        public static UserInfo CurrentUserInfo = new UserInfo();
    }

    /// <summary>
    /// The paths of the web calls, appended to a base address; {n} are filled in by String.Format.
    /// </summary>
    public class AppUrlInfo
    {
        /// <summary>{0} gid</summary>
        public String ActivityLoveRoleDetail = "material/activity/love_role_detail?gid={0}";
        /// <summary>{0} gid</summary>
        public String ActivityDownloadExcel = "material/activity/download_excel?gid={0}";
        /// <summary>{0} keyword, {1} category, {2} type, {3} uid, {4} session id, {5} search type, {6} version</summary>
        public String SearchGoodsCount = "material/goods/count?keyword={0}&cid={1}&type={2}&uid={3}&sessionid={4}&stype={5}&ver={6}";
        /// <summary>{0} keyword, {1} category, {2} type, {3} page size, {4} page, {5} uid, {6} session id, {7} search type, {8} version</summary>
        public String SearchGoodsList = "material/goods/list?keyword={0}&cid={1}&type={2}&size={3}&page={4}&uid={5}&sessionid={6}&stype={7}&ver={8}";
        /// <summary>{0} keyword, {1} search type, {2} page, {3} session id, {4} page size, {5} category, {6} version</summary>
        public String SearchGoodStoreList = "material/goods/list?keyword={0}&stype={1}&page={2}&sessionid={3}&size={4}&cid={5}&ver={6}";
        public String ErrorLog = "material/log/error";
        public String DownPoint = "material/log/point";
    }

    public class UserInfo
    {
        public Int32 UID;
        public String SessionID;
    }
}
