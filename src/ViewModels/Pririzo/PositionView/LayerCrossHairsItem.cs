/*
 * Holds one cross-hair position with a size. GetPoint converts it to an SKPoint for drawing and
 * falls back to the origin when Point is null or fails IsValidNumberNotNull.
 */
using Microsoft.Maui.Controls;
using SkiaSharp;
using CyveLia.Extensions;
using CyveLia.Models;

namespace CyveLia.ViewModels.Pririzo.PositionView
{
    public class LayerCrossHairsItem(SimplePoint2D point, double size)
    {
        public SimplePoint2D Point { get; } = point;
        public double Size { get; } = size;
        public bool IsValid => (Point != null && Point.IsValidNumberNotNull());
        public SKPoint GetPoint()
        {
            if (IsValid)
                return new SKPoint((float)Point.X, (float)Point.Y);
            return new SKPoint(0.0f, 0.0f);
        }
    }
}
