/*
 * Only for BorderlessPicker, replaces the native picker's padding with 20 pixels on the left and
 * zero on the other sides, discarding any earlier padding.
 */
using Microsoft.Maui.Handlers;
using Microsoft.Maui;
using Microsoft.Maui.Platform;
using Microsoft.Maui.Graphics;
using Android.Graphics.Drawables;
using Microsoft.Maui.Controls.Platform;

namespace CyveLia.UI
{
    public static class PickerCustomization
    {
        public static void Customize(IPickerHandler handler, IPicker picker)
        {
            if (picker is UIControls.BorderlessPicker)
            {
                handler.PlatformView.SetPadding(20, 0, 0, 0);
            }
        }
    }
}
