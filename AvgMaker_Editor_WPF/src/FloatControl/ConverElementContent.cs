/*
 * Binding converter that shortens display text. BrineLin.GameMessageString.GetTextRealSize reports
 * whether the text is too long, and if so returns how many characters to keep, and ". . ." is
 * appended. Any exception shows the full text instead. ConvertBack returns null, so the binding
 * works only one way.
 */
using System;
using System.Windows.Data;

namespace AvgMaker_Editor_WPF.FloatControl
{
    public class ConverElementContent : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                bool isLong = false;
                // The returned count is used directly as the number of leading characters to keep.
                int count = BrineLin.GameMessageString.GetTextRealSize(value.ToString(), 100,ref isLong);
                if (isLong)
                {
                    return value.ToString().Substring(0, count) + ". . .";
                }
                else
                {
                    return value.ToString();
                }
            }
            catch (Exception)
            {
                // Any failure during measuring or cutting falls back to the whole text.
                return value.ToString();
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        } 
    }
}
