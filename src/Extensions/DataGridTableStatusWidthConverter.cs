using System.Globalization;
using Microsoft.Maui.Controls;

namespace CyveLia.Extensions
{
    /// <summary>
    /// The status dot is shown only for a known check status (1 or 2).
    /// </summary>
    public class DataGridTableStatusWidthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is 1 or 2 ? 31.0 : 0.0;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotImplementedException();
    }
}
