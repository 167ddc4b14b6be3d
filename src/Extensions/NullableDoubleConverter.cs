using System.Globalization;
using Microsoft.Maui.Controls;
using CyveLia.Extensions.PririzoDesktop;

namespace CyveLia.Extensions
{
    /// <summary>
    /// Shows a nullable double as text: a blank text gives null, text that is no number is ignored.
    /// </summary>
    public class NullableDoubleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is double number ? number.ToString(culture) : string.Empty;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value as string;
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }
            return text.TryParseToDoubleFromSystem(out var number) ? number : Binding.DoNothing;
        }
    }
}
