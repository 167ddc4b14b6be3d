/*
 * Turns a connection state into an enabled flag for bindings. Only Connected gives true.
 * Connecting, Disconnected, any other state and any non-state value all give false.
 */
using CyveLia.Models;
using System;
using System.Globalization;

namespace CyveLia.Extensions
{
    public class ConnectionStateToEnableConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ConnectionState connectionState)
            {
                switch (connectionState)
                {
                    case ConnectionState.Connecting:
                        return false;
                    case ConnectionState.Connected:
                        return true;
                    case ConnectionState.Disconnected:
                        return false;
                }
            }
            // Reached for null, for values that are not a ConnectionState, and for states with no
            // case above, such as Unknown.
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only: binding from target back to source throws.
            throw new NotImplementedException();
        }
    }
}
