using System;
using System.Text.RegularExpressions;

namespace BrineLin
{
    /// <summary>
    /// 游戏文本中的控制码：
    /// \C[r,g,b] 颜色，\| \. \&gt; \= 等待/立即显示，\W[n] 等待，\S[n] 速度，
    /// \V[n] 数值变量，\X[n] 变量，\T[n] 字符串变量；\n 为换行（保留）。
    /// 颜色字符串为"r,g,b"。
    /// </summary>
    public static class GameMessageString
    {
        private const string COLOR_CODE = @"\\[Cc]\[[0-9]+,[0-9]+,[0-9]+\]";
        private const string CONTROL_CODE = @"\\[\|\.\>\=]|\\[WwSs]\[[0-9]+\]";
        private const string VALUE_CODE = @"\\[VvXxTt]\[[0-9]+\]";

        /// <summary>
        /// 去除所有控制码，仅保留文本
        /// </summary>
        public static void TextAToNull(ref string text)
        {
            text = Regex.Replace(RemoveColors(text), CONTROL_CODE + "|" + VALUE_CODE, "");
        }

        /// <summary>
        /// 去除不显示文字的控制码（等待、速度），保留变量码
        /// </summary>
        public static void TextToNullEasy(ref string text)
        {
            text = Regex.Replace(text ?? "", CONTROL_CODE, "");
        }

        /// <summary>
        /// 去除颜色码
        /// </summary>
        public static string RemoveColors(string text)
        {
            return Regex.Replace(text ?? "", COLOR_CODE, "");
        }

        /// <summary>
        /// 显示用文本：去除控制码，\n换为换行，最多保留rows行
        /// </summary>
        public static string ReplaceShowString(string text, int rows)
        {
            TextAToNull(ref text);
            string[] lines = Regex.Split(text, @"\\n");
            return string.Join(Environment.NewLine, lines, 0, Math.Min(rows, lines.Length));
        }

        /// <summary>
        /// 文本的实际宽度（全角字符计2，半角计1）。超过limit时isLong为true，
        /// 返回不超过limit的字符数；否则返回总宽度。
        /// </summary>
        public static int GetTextRealSize(string text, int limit, ref bool isLong)
        {
            int size = 0;
            isLong = false;
            for (int i = 0; i < text.Length; i++)
            {
                size += text[i] > 0xFF ? 2 : 1;
                if (size > limit)
                {
                    isLong = true;
                    return i;
                }
            }
            return size;
        }

        /// <summary>
        /// "r,g,b"转颜色，格式不对时为黑色
        /// </summary>
        public static System.Drawing.Color StringToColor(this string color)
        {
            int[] rgb = ParseColor(color);
            return System.Drawing.Color.FromArgb(rgb[0], rgb[1], rgb[2]);
        }

        /// <summary>
        /// 颜色转"r,g,b"；rgb为false时后加透明度"r,g,b,a"
        /// </summary>
        public static string ColorToString(this System.Drawing.Color color, bool rgb)
        {
            return color.R + "," + color.G + "," + color.B + (rgb ? "" : "," + color.A);
        }

        public static System.Windows.Media.Color StringToColorNew(string color)
        {
            return StringToColorNew(color, 255);
        }

        /// <summary>
        /// "r,g,b"转WPF颜色，alpha为透明度
        /// </summary>
        public static System.Windows.Media.Color StringToColorNew(string color, int alpha)
        {
            int[] rgb = ParseColor(color);
            return System.Windows.Media.Color.FromArgb((byte)alpha, (byte)rgb[0], (byte)rgb[1], (byte)rgb[2]);
        }

        internal static int[] ParseColor(string color)
        {
            int[] rgb = new int[3];
            string[] parts = (color ?? "").Split(',');
            if (parts.Length != 3)
            {
                return rgb;
            }
            for (int i = 0; i < 3; i++)
            {
                int v;
                if (!int.TryParse(parts[i].Trim(), out v))
                {
                    return new int[3];
                }
                rgb[i] = Math.Max(0, Math.Min(255, v));
            }
            return rgb;
        }
    }
}
