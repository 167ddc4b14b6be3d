/*
 * Shrinks AdjustedSizeLabel text horizontally to fit the label's width on Android. On each size
 * change, the label width is converted to scaled-density units and passed to SetScaleFactor.
 * SetScaleFactor measures the text with the paint of a throwaway TextView, then sets TextScaleX
 * and ScaleY on the label's native text view.
 */
using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls.Platform;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;
using Microsoft.Maui.Graphics;
using Android.Widget;
using Android.App;
using Android.Graphics;
using Android.Util;
using Microsoft.Maui.ApplicationModel;

namespace CyveLia.UI
{
    public static class LabelCustomization
    {
        public static void Customize(ILabelHandler handler, ILabel label)
        {
            if (label is UIControls.AdjustedSizeLabel adjustedSizeLabel)
            {
                adjustedSizeLabel.SizeChanged += (sender, args) =>
                {
                    var activity = Platform.CurrentActivity;
                    var metrics = activity.ApplicationContext.Resources.DisplayMetrics;

                    // Dividing by ScaledDensity puts the width in the same units that
                    // MeasureTextSize returns, so their ratio is a plain fit factor.
                    SetScaleFactor(label, activity, label.Width / metrics.ScaledDensity);
                };
            }
        }


        static void SetScaleFactor(ILabel control, Activity activity, double viewWidth)
        {
            // The cross-platform label is drawn by its handler's native text view.
            var label = control.Handler?.PlatformView as global::Android.Widget.TextView;

            if (label != null)
            {
                // set a minimum scale factor
                double minimumScaleFactor = 0.5f;

                // measure the text size :)
                MeasureTextSize(activity, label.Text, out double textWidth);

                // find the biggest scale factor that we can, no smaller than our minimum scale factor
                double scaleFactor = Math.Min(viewWidth / textWidth, label.ScaleX);
                // Example: a width of 100, a text width of 250 and ScaleX of 1 give min(0.4, 1) =
                // 0.4, which the floor raises to 0.5. Empty text measures 0, the ratio becomes
                // infinite, and the result is ScaleX.
                scaleFactor = Math.Max(scaleFactor, minimumScaleFactor);

                // The 0.8 factor is applied after the floor, so the 0.5 in the example ends up as
                // 0.4.
                label.ScaleY = label.TextScaleX = ((float)scaleFactor) * 0.8f;
            }
        }

        static void MeasureTextSize(Activity activity, string text, out double width)
        {
            // A fresh TextView supplies default paint settings, so the measurement uses its text
            // size rather than the label's own font.
            TextView dummyLabel = new(activity);
            global::Android.Graphics.Paint paint = dummyLabel.Paint;
            global::Android.Graphics.Rect bounds = new global::Android.Graphics.Rect();

            paint.GetTextBounds(text, 0, text.Length, bounds);

            // GetTextBounds gives pixel bounds; dividing by ScaledDensity matches the units of
            // viewWidth.
            width = bounds.Width() / activity.ApplicationContext.Resources.DisplayMetrics.ScaledDensity;
        }
    }
}
