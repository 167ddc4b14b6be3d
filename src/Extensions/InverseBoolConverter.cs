/*
 * Negates a bool in both directions. As a markup extension, ProvideValue returns the converter
 * itself, so XAML can use it inline.
 */
using System.Globalization;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace CyveLia.Extensions
{
    [AcceptEmptyServiceProvider]
    public class InverseBoolConverter : IValueConverter, IMarkupExtension
    {
        /// <summary>
        /// A null value or a value that is not a bool throws when it is unboxed.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !(bool)value;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => !(bool)value;

        public object ProvideValue(IServiceProvider serviceProvider) => this;
    }
}
