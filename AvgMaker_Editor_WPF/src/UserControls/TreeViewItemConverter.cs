using MELSAREL.AvgMaker.DataStructure;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;

namespace AvgMaker_Editor_WPF.UserControls
{
    /// <summary>
    /// Returns true when the bound MapNode collection is empty, so a tree item can switch its look
    /// for nodes without children.
    /// </summary>
    class ChildCount : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be an ObservableCollection of MapNode; any other type makes the cast
            // yield null and the Count call throws.
            if ((value as ObservableCollection<MapNode>).Count <= 0)
                return true;
            else
                return false;    
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return false;
        }

    }


    /// <summary>
    /// Tells whether a TreeViewItem is the last child of its parent, so the connecting line can
    /// stop there.
    /// </summary>
    internal class TreeViewLineConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var item = (TreeViewItem)value;
            var itemsControl = ItemsControl.ItemsControlFromItemContainer(item);
            // The value must be a TreeViewItem that already has a parent ItemsControl, otherwise
            // the lookup returns null and this throws.
            return itemsControl.ItemContainerGenerator.IndexFromContainer(item) == itemsControl.Items.Count - 1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return false;
        }
    }
}
