using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;
using System.Windows.Media;

namespace BrineLin
{
    /// <summary>
    /// 通用方法
    /// </summary>
    public static class CommonClass
    {
        /// <summary>
        /// 深拷贝（二进制序列化，对象须可序列化）
        /// </summary>
        public static object DeepCopy(this object obj)
        {
            if (obj == null)
            {
                return null;
            }
            using (MemoryStream ms = new MemoryStream())
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(ms, obj);
                ms.Position = 0;
                return formatter.Deserialize(ms);
            }
        }

        /// <summary>
        /// 从obj的父级开始沿可视树向上找第一个T，找不到返回null
        /// </summary>
        public static T GetParentObject<T>(DependencyObject obj) where T : FrameworkElement
        {
            DependencyObject parentObject = VisualTreeHelper.GetParent(obj);
            if (parentObject == null) return null;
            if (parentObject is T)
            {
                return (T)parentObject;
            }
            return GetParentObject<T>(parentObject);
        }
    }
}
