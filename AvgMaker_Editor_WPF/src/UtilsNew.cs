/*
 * Walks up the visual tree from obj, including obj itself, and returns the first element of type
 * T, or null.
 */
using System.Windows;
using System.Windows.Media;

internal static class UtilsNew
{
    public static T FindVisualParent<T>(DependencyObject obj) where T : class
    {
        while (obj != null)
        {
            if (obj is T)
                return obj as T;

            obj = VisualTreeHelper.GetParent(obj);
        }
        return null;
    }
}
