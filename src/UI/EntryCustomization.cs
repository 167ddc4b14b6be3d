using Microsoft.Maui;
using Microsoft.Maui.Controls.Platform;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;
using Microsoft.Maui.Graphics;
using Android.Graphics.Drawables;


namespace CyveLia.UI
{
    public static class EntryCustomization
    {
        public static void Customize(IEntryHandler handler, IEntry entry)
        {
            // Only RoundedEntry is restyled. Replacing the background drops the platform's default
            // entry background.
            if (entry is UIControls.RoundedEntry)
            {
                // Create a background drawable for the entry
                GradientDrawable background = new GradientDrawable();
                // The radius is in pixels, so the visible rounding changes with screen density.
                background.SetCornerRadius(50);
                background.SetColor(Colors.Gainsboro.ToPlatform());

                // Set the background drawable for the entry
                handler.PlatformView.SetBackground(background);

                // You may need to adjust padding to ensure text doesn't touch the edges
                handler.PlatformView.SetPadding(handler.PlatformView.PaddingLeft + 3, handler.PlatformView.PaddingTop, handler.PlatformView.PaddingRight, 12);
            }
        }
    }
}
