using System;
using System.Collections.Generic;
using System.Xml;
using MELSAREL.User.Cloud;

namespace MELSAREL.User
{
    /// <summary>
    /// 用户相关的全局数据
    /// </summary>
    public class GlobalStaticVar
    {
        /// <summary>
        /// 用户习惯设置
        /// </summary>
        public static UserTR UserTR = new UserTR();

        /// <summary>
        /// 登录用户，未登录时为null
        /// </summary>
        public static UserInfo userInfo = null;

        /// <summary>
        /// 上传、云端文件
        /// </summary>
        public static NetFiles Files = new NetFiles();

        /// <summary>
        /// 云端工程列表（已读取的页）及工程总数
        /// </summary>
        public static List<ProjectItem> ProjectList = new List<ProjectItem>();
        public static int projectCount = 0;

        /// <summary>
        /// 合作方编号（配置文件的configuration/Coopertion）
        /// </summary>
        public static int cooperativeInfo = 0;

        /// <summary>
        /// 工具配置文件（根节点configuration）
        /// </summary>
        public static string configPath = AppDomain.CurrentDomain.BaseDirectory + "config.xml";
        public static XmlDocument settingconfig = new XmlDocument();
    }
}
