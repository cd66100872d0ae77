namespace BrineLin
{
    /// <summary>
    /// 颜色转换
    /// </summary>
    public class ColorClass
    {
        public static System.Windows.Media.Color DrawColorToMediaColor(System.Drawing.Color color)
        {
            return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        /// <summary>
        /// 反色（用于文字阴影、描边）
        /// </summary>
        public static System.Drawing.Color ReColor(System.Drawing.Color color)
        {
            return System.Drawing.Color.FromArgb(color.A, 255 - color.R, 255 - color.G, 255 - color.B);
        }

        /// <summary>
        /// "r,g,b"转WPF颜色
        /// </summary>
        public static System.Windows.Media.Color StringToColorM(string color)
        {
            return GameMessageString.StringToColorNew(color);
        }
    }
}
