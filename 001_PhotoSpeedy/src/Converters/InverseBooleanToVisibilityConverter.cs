/*
 * Maps true to Hidden, which keeps layout space, and false, null or non-bool input to Visible.
 * ConvertBack returns true for Hidden or Collapsed, false for Visible, and false for anything
 * else.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PhotoSpeedy.Converters;
public class InverseBooleanToVisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if ((value is bool boolean) && boolean)
        {
            return Visibility.Hidden;
        }
        return Visibility.Visible;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is Visibility visibility)
        {
            return visibility != Visibility.Visible;
        }
        return false;
    }
}
