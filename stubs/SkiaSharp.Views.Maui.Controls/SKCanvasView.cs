// Stand-in for SkiaSharp.Views.Maui.Controls, which no package registry here serves for plain net10.0: only the members this app calls.
using SkiaSharp.Views.Maui;

namespace SkiaSharp.Views.Maui.Controls;

/// <summary>
/// A view drawn with SkiaSharp. With no platform to draw on, <see cref="InvalidateSurface"/> paints at once on a
/// real raster surface of the view's size (at least 1x1) and raises <see cref="PaintSurface"/>; it does so too
/// when the view gets a size.
/// </summary>
public class SKCanvasView : View
{
    public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

    /// <summary>
    /// Draws the view anew: a fresh surface, then <see cref="PaintSurface"/>.
    /// </summary>
    public void InvalidateSurface()
    {
        var info = new SKImageInfo(ToPixels(Width), ToPixels(Height));
        using var surface = SKSurface.Create(info);
        PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(surface, info));
    }

    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);
        if (width > 0 && height > 0)
        {
            InvalidateSurface();
        }
    }

    private static int ToPixels(double size) => double.IsFinite(size) && size >= 1 ? (int)Math.Ceiling(size) : 1;
}
