using SkiaSharp;

namespace CyveLia.Extensions
{
    /// <summary>
    /// Colour helpers for the SkiaSharp drawings.
    /// </summary>
    public static class ColorUtils
    {
        /// <summary>
        /// Builds a colour from alpha, hue (degrees), saturation and brightness (both 0..1); the
        /// brightness is taken as HSL lightness.
        /// </summary>
        public static SKColor GetColorFromAhsb(byte alpha, float hue, float saturation, float brightness)
        {
            return SKColor.FromHsl(hue, saturation * 100, brightness * 100, alpha);
        }
    }
}
