/*
 * Customizes Android buttons of type MenuButton: the native text color follows the button's stroke
 * color while the button is enabled and turns gray when it is disabled.
 */
using Microsoft.Maui.Handlers;
using Microsoft.Maui;
using Microsoft.Maui.Platform;
using Microsoft.Maui.Graphics;
using Android.Graphics.Drawables;
using Microsoft.Maui.Controls.Platform;
using Android.Widget;
using Android.Graphics;

namespace CyveLia.UI
{
    public static class ButtonCustomization
    {
        public static void Customize(IButtonHandler handler, IButton button)
        {
            if (button is UIControls.MenuButton)
            {
                // With no stroke color, the default Android Color value is used; the color is
                // chosen once, when Customize runs.
                global::Android.Graphics.Color borderColor = button.StrokeColor?.ToPlatform() ?? new global::Android.Graphics.Color();
                ((TextView)handler.PlatformView).SetTextColor(button.IsEnabled ? borderColor : global::Android.Graphics.Color.Gray);
            }
        }
    }
}
