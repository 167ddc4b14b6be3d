using System.Globalization;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace CyveLia.Extensions
{
    /// <summary>
    /// A prism's check status as a colour: 1 passed (green), 2 failed (red), otherwise none.
    /// </summary>
    public class DataGridTableStatusColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value switch
            {
                1 => Colors.Green,
                2 => Colors.Red,
                _ => Colors.Transparent
            };

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotImplementedException();
    }
}
