// Stand-in for SkiaSharp.Views.Maui, which no package registry here serves for plain net10.0: only the members this app calls.
namespace SkiaSharp.Views.Maui;

/// <summary>
/// Colour conversions between MAUI and SkiaSharp, 8 bits a channel.
/// </summary>
public static class Extensions
{
    public static SKColor ToSKColor(this Microsoft.Maui.Graphics.Color color)
    {
        color.ToRgba(out byte red, out byte green, out byte blue, out byte alpha);
        return new SKColor(red, green, blue, alpha);
    }

    public static Microsoft.Maui.Graphics.Color ToMauiColor(this SKColor color)
    {
        return new Microsoft.Maui.Graphics.Color(color.Red, color.Green, color.Blue, color.Alpha);
    }
}
