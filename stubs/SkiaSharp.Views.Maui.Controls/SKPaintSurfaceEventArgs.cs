// Stand-in for SkiaSharp.Views.Maui, which no package registry here serves for plain net10.0: only the members this app calls.
namespace SkiaSharp.Views.Maui;

/// <summary>
/// The surface to draw on and its size, handed to PaintSurface handlers. The surface lives only while the
/// event runs.
/// </summary>
public class SKPaintSurfaceEventArgs : EventArgs
{
    public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
    {
        Surface = surface;
        Info = info;
    }

    public SKSurface Surface { get; }

    public SKImageInfo Info { get; }
}
