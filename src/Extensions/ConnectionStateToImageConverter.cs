/*
 * Picks an image name for a connection state: "on" for Connected and "off" for everything else,
 * including null, non-state values and states with no case.
 */
using CyveLia.Models;
using System;
using System.Globalization;

namespace CyveLia.Extensions
{
    public class ConnectionStateToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ConnectionState connectionState)
            {
                switch (connectionState)
                {
                    case ConnectionState.Connecting:
                        return "off";
                    case ConnectionState.Connected:
                        return "on";
                    case ConnectionState.Disconnected:
                        return "off";
                }
            }
            // Catches null, non-state values and unlisted states such as Unknown.
            return "off";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Hands the name back unchanged instead of mapping it to a state.
            return value;
        }
    }
}
