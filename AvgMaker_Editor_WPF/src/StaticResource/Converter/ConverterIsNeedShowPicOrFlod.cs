using MELSAREL.AvgMaker.DataStructure;
using System;
using System.Windows.Data;

namespace AvgMaker_Editor_WPF.StaticResource.Converter
{
    /// <summary>
    /// True only for event IDs 212 and 108, the same pair that IsChoiceItem accepts.
    /// </summary>
    public class ConverterIsLoadPic : IMultiValueConverter
    {
        public object Convert(object[] values, Type _targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            EventID nodeEvent = (EventID)values[0];
            if ((int)nodeEvent == 212|| nodeEvent == (EventID)108)
            {
                return true;
            }
            return false;
        }

        public object[] ConvertBack(object value, Type[] _targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// The open-fold icon shows for the foldable event IDs (204, 101, 200, 217, 1010, 1011, 202)
    /// when the fold value is zero, negative or not a number.
    /// </summary>
    public class IsFoldOpenImage : IMultiValueConverter
    {
        public object Convert(object[] values, Type _targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            EventID nodeEvent = (EventID)values[0];
            int isFold = 0;
            // A value that does not parse leaves isFold at 0, which counts as unfolded; a null
            // values[1] throws here.
            int.TryParse(values[1].ToString(), out isFold);
            if ((int)nodeEvent == 204 || nodeEvent == (EventID)101 || (int)nodeEvent == 200 || (int)nodeEvent == 217 ||
                (int)nodeEvent == 1010 || (int)nodeEvent == 1011 || (int)nodeEvent == 202)
            {
                if (isFold <= 0)
                {
                    return true;
                }    
            }
            return false;
        }

        public object[] ConvertBack(object value, Type[] _targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// The exact opposite of IsFoldOpenImage for the same event IDs: true only when the fold value
    /// parses to more than zero.
    /// </summary>
    public class IsFlodCloseImage : IMultiValueConverter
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
            } 
            return false;
        }

        public object[] ConvertBack(object value, Type[] _targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// True when the fold value is zero, negative or unparsable, meaning the item is not folded.
    /// </summary>
    public class IsLoadFoldItem : IMultiValueConverter
    {
        public object Convert(object[] values, Type _targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int isFold = 0;
            int.TryParse(values[0].ToString(), out isFold);
            if (isFold<=0)
            {
                return true;
            }
            return false;
        }

        public object[] ConvertBack(object value, Type[] _targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Always returns 12 whatever is bound.
    /// </summary>
    public class ReturnPicWith : IMultiValueConverter
    {
        public object Convert(object[] values, Type _targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return 12;
        }

        public object[] ConvertBack(object value, Type[] _targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
