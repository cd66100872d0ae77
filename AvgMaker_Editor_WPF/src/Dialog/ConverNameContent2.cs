/*
 * Shortens a string for display in a WPF binding. It calls GameMessageString.GetTextRealSize with
 * the text and 300. If that call reports the text was cut, the converter returns the first showpos
 * characters followed by "...". Otherwise, or if anything throws, the original string comes back.
 * ConvertBack always returns null.
 */
using System;
using System.Windows.Data;
using MELSAREL.AvgMaker.DataStructure;
using AvgMaker_Editor_WPF.Root;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using BrineLin;

namespace AvgMaker_Editor_WPF.Dialog
{
    /// <summary>
    /// 绑定名称
    /// </summary>
    public class ConverNameContent2 : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            try
            {
                bool issub = false;
                // issub is passed by ref so the call can report truncation, and showpos is the cut
                // position used by Substring.
                int showpos = GameMessageString.GetTextRealSize((string)value, 300, ref issub);
                if (issub)
                {
                    return ((string)value).Substring(0, showpos) + "...";
                }
                return ((string)value);
            }
            catch (Exception e)
            {
                return ((string)value);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
