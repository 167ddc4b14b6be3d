/*
 * Converts a bool binding value to an opacity: true dims to 0.5 and false gives full 1. It also
 * implements IMarkupExtension and returns itself, so XAML can create it inline as the converter.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using System;
using System.Globalization;

namespace CyveLia.Extensions
{
    public class BoolToOpacityConverter : IValueConverter, IMarkupExtension
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The bound value must be a boxed bool, because the cast does not check the type.
            if((bool)value)
            {
                return 0.5;
            }
            else
            {
                return 1;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Passes the value straight back and does no reverse mapping from opacity to bool.
            return value;
        }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
