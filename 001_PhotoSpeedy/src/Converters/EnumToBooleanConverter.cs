/*
 * Binds an enum to a boolean, for example one toggle per value. Convert is true when the value
 * equals the parameter. ConvertBack writes the parameter only when checked and otherwise leaves
 * the source alone.
 */
using System.Globalization;
using System.Windows.Data;

namespace PhotoSpeedy.Converters;
public class EnumToBooleanConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value != null && value.Equals(parameter);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return (bool)value ? parameter : Binding.DoNothing;
    }
}
