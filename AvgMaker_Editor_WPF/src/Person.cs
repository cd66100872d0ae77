
/*
 * A plain data holder for one dialogue role: its portrait path, its name, and a role number that
 * the comments tie to checkbox order.
 */
namespace AvgMaker_Editor_WPF
{
    public class Person
    {
        string name;
        string picPath;
        int rolenumber;
        /// <summary>
        /// 对话框头像路径
        /// </summary>
        public string PicPath { get => picPath; set => picPath = value; }
        /// <summary>
        /// 角色姓名
        /// </summary>
        public string Name { get => name; set => name = value; }
        /// <summary>
        /// 角色编号，即复选框顺序
        /// </summary>
        public int RoleNumber { get => rolenumber; set=>rolenumber=value; }
    }
}
