using System.Globalization;
using Microsoft.Maui.Controls;
using CyveLia.Interactions.TbmManagement;

namespace CyveLia.Extensions
{
    /// <summary>
    /// The navigation button offers to stop a started or running navigation, else to start it.
    /// </summary>
    public class NavigationStateToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is NavigationState.NavigationStarted or NavigationState.NavigationRunning
                ? LanguageHelper.GetStringFromKey("CyveLia.Core.Views.TbmManagementMenu.StopNavigation")
                : LanguageHelper.GetStringFromKey("CyveLia.Core.Views.TbmManagementMenu.StartNavigation");

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotImplementedException();
    }
}
