namespace MELSAREL.User
{
    /// <summary>
    /// 登录用户（未登录时GlobalStaticVar.userInfo为null）
    /// </summary>
    public class UserInfo
    {
        public int UID { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string SessionId { get; set; }
    }
}
