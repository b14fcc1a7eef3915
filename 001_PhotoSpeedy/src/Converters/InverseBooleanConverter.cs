/*
 * Negates booleans in both directions. Any other value, including null, is passed through
 * unchanged, so a non-bool source does not cause an exception here.
 */
using System.Globalization;
using System.Windows.Data;

namespace PhotoSpeedy.Converters;
public class InverseBooleanConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is bool boolValue)
        {
            return !boolValue;
        }
        return value;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is bool boolValue)
        {
            return !boolValue;
        }
        return value;
    }
}
