using MELSAREL.AvgMaker.DataStructure;
using System;
using System.Windows.Data;


namespace AvgMaker_Editor_WPF.StaticResource.Converter
{
    /// <summary>
    /// 选择框是否选中了
    /// </summary>
    public class IsCheckOrNot : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Null gives Collapsed; any other text that is not "True" or "False" makes bool.Parse
        /// throw.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return System.Windows.Visibility.Collapsed;
            bool isChecked = bool.Parse(value.ToString());
            if (isChecked)
            {
                return System.Windows.Visibility.Visible;
            }
            return System.Windows.Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Always returns true; values[0] must still cast to EventID or this throws.
    /// </summary>
    public class IsNeedShowFold : IMultiValueConverter
    {
        public object Convert(object[] values, Type _targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            EventID nodeEvent = (EventID)values[0];
            return true;
        }
        public object[] ConvertBack(object value, Type[] _targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    public class CommandClass : IValueConverter
    {
        public object Convert(object value, Type _targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        public object ConvertBack(object value, Type _targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// The value must be a Root.EasyItem; any other type throws an invalid cast exception.
    /// </summary>
    public class UserNameConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type _targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            Root.EasyItem easyItem = (Root.EasyItem)value;

            return easyItem.Name;


        }

        public object ConvertBack(object value, Type _targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

    }
    public class ShowTextConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type _targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            try
            {
                Root.EasyItem easyItem = (Root.EasyItem)value;
                // Removes the literal two-character sequences backslash-n and backslash-r, not
                // real line breaks; a null item or Text ends in the catch and shows as empty.
                return easyItem.Text.Replace("\\n", "").Replace("\\r", "");
            }
            catch (Exception e)
            {
                return "";
            }
        }

        public object ConvertBack(object value, Type _targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

    }

    public class TextReplaceConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type _targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            try
            {
                if (value == null || string.IsNullOrEmpty(value.ToString()))
                {
                    return "";
                }

                string text = value?.ToString() ?? "";
                // Only the escaped text forms "\n" and "\r" are removed; real newline characters
                // pass through.
                return text.Replace("\\n", "").Replace("\\r", "");
            }
            catch (Exception e)
            {


                return "";
            }
        }

        public object ConvertBack(object value, Type _targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

    }

    public class TextSubConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type _targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                string text = value?.ToString() ?? "";
                // Any exception inside ReplaceShowString gives an empty string rather than
                // breaking the binding.
                return BrineLin.GameMessageString.ReplaceShowString(text, 4);
            }
            catch (Exception e)
            {
                return "";
            }
        }

        public object ConvertBack(object value, Type _targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    public class ConverterNameColor : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// On failure this returns a string, not a colour, so the target property has to tolerate a
        /// mismatched type.
        /// </summary>
        public object Convert(object value, Type _targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                string text = value?.ToString() ?? "";
                return BrineLin.ColorClass.StringToColorM(text);
            }
            catch (Exception e)
            {


                return "";
            }
        }

        public object ConvertBack(object value, Type _targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

    }

    /// <summary>
    /// Same rule as IsFoldOpenImage for the same event IDs.
    /// </summary>
    public class FoldOpenImageClass : IMultiValueConverter
    {
        public object Convert(object[] values, Type _targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            EventID nodeEvent = (EventID)values[0];
            int isFold = 0;
            int.TryParse(values[1].ToString(), out isFold);
            if ((int)nodeEvent == 204 || nodeEvent == (EventID)101 || (int)nodeEvent == 200 || (int)nodeEvent == 217 ||
                (int)nodeEvent == 1010 || (int)nodeEvent == 1011 || (int)nodeEvent == 202)
            {
                if (isFold <= 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        public object[] ConvertBack(object value, Type[] _targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// True only for the foldable event IDs when the fold value parses above zero.
    /// </summary>
    public class FoldCloseImageClass : IMultiValueConverter
    {
        public object Convert(object[] values, Type _targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            EventID nodeEvent = (EventID)values[0];
            int isFold = 0;
            int.TryParse(values[1].ToString(), out isFold);
            if ((int)nodeEvent == 204 || nodeEvent == (EventID)101 || (int)nodeEvent == 200 || (int)nodeEvent == 217 ||
                (int)nodeEvent == 1010 || (int)nodeEvent == 1011 || (int)nodeEvent == 202)
            {
                if (isFold > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        public object[] ConvertBack(object value, Type[] _targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class ShowEventCountClass : IMultiValueConverter
    {
        /// <summary>
        /// True when the three counts add up to more than zero; a non-numeric or null value throws
        /// instead of counting as zero.
        /// </summary>
        public object Convert(object[] values, Type _targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return int.Parse(values[0].ToString()) + int.Parse(values[1].ToString()) + int.Parse(values[2].ToString()) > 0;
        }

        public object[] ConvertBack(object value, Type[] _targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class ShowEventCountButtonClass : IMultiValueConverter
    {
        /// <summary>
        /// values[0] has to be numeric text; anything else throws.
        /// </summary>
        public object Convert(object[] values, Type _targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return int.Parse(values[0].ToString()) > 0;
        }

        public object[] ConvertBack(object value, Type[] _targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class CollapseNameGrid : IMultiValueConverter
    {
        /// <summary>
        /// True only when the name is exactly empty and the event is 101, 204, 102 or 205.
        /// </summary>
        public object Convert(object[] values, Type _targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            EventID nodeEvent = (EventID)values[0];
            string name = values[1].ToString();
            if (name == "")
            {
                if ((int)nodeEvent == 101 || (int)nodeEvent == 204 || nodeEvent == (EventID)102 || (int)nodeEvent == 205)
                {
                    return true;
                }
            }
            return false;
        }

        public object[] ConvertBack(object value, Type[] _targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class IsChoiceItem : IMultiValueConverter
    {
        public object Convert(object[] values, Type _targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null first value gives false before the cast, so an unset binding does not throw.
            return values[0] != null && ((EventID)values[0] == (EventID)108 || (int)((EventID)values[0]) == 212);
        }

        public object[] ConvertBack(object value, Type[] _targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Starting events 204, 101, 1010 and 1011; IsDifferEnd covers the closing ones, 102 and 205.
    /// </summary>
    public class IsDiffer : IMultiValueConverter
    {
        public object Convert(object[] values, Type _targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((int)((EventID)values[0]) == 204 || (EventID)values[0] == (EventID)101 ||
                (int)((EventID)values[0]) == 1010 || (int)((EventID)values[0]) == 1011)
            {
                return true;
            }

            return false;
        }

        public object[] ConvertBack(object value, Type[] _targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class IsDifferEnd : IMultiValueConverter
    {
        public object Convert(object[] values, Type _targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((EventID)values[0] == (EventID)102 || (int)((EventID)values[0]) == 205)
            {
                return true;
            }

            return false;
        }

        public object[] ConvertBack(object value, Type[] _targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// True for event IDs 252 and 253.
    /// </summary>
    public class IsLockEvent : IMultiValueConverter
    {
        public object Convert(object[] values, Type _targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((int)((EventID)values[0]) == 253 || (int)((EventID)values[0]) == 252)
            {
                return true;
            }

            return false;
        }

        public object[] ConvertBack(object value, Type[] _targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class IsAddItem : IMultiValueConverter
    {
        public object Convert(object[] values, Type _targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Event ID 0 marks the placeholder row used for adding an item.
            if ((EventID)values[0] == 0)
            {
                return true;
            }
            return false;
        }

        public object[] ConvertBack(object value, Type[] _targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
