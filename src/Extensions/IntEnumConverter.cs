using System.Globalization;
using Microsoft.Maui.Controls;

namespace CyveLia.Extensions
{
    /// <summary>
    /// Binds an enum to an index: -1 (nothing chosen) leaves the source unchanged.
    /// </summary>
    public class IntEnumConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is Enum ? System.Convert.ToInt32(value) : 0;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => value is int index && index != -1 ? Enum.ToObject(targetType, index) : Binding.DoNothing;
    }
}
