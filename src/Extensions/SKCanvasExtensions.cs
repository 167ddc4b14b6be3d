using System;
using SkiaSharp;

namespace CyveLia.Extensions
{
    /// <summary>
    /// Drawing helpers for SkiaSharp canvases.
    /// </summary>
    public static class SKCanvasExtensions
    {
        /// <summary>
        /// Draws a line from <paramref name="from"/> to the base of a triangular head whose tip is
        /// <paramref name="to"/>. The head sizes are given in stroke widths (a stroke below 1 counts
        /// as 1), so the head stays visible under a wide stroke. The head is drawn as a closed path
        /// with the same paint: a StrokeAndFill paint fills it, a Stroke paint outlines it.
        /// </summary>
        public static void DrawArrow(this SKCanvas canvas, SKPaint paint, SKPoint from, SKPoint to,
                                     double headWidth, double headHeight)
        {
            double scale = Math.Max(1, paint.StrokeWidth);
            double w     = headWidth  * scale;
            double h     = headHeight * scale;
            double angle = Math.Atan2(from.Y - to.Y, from.X - to.X);
            double cos   = Math.Cos(angle);
            double sin   = Math.Sin(angle);

            SKPoint p1 = new SKPoint((float)(to.X + w * cos - h * sin), (float)(to.Y + w * sin + h * cos));
            SKPoint p2 = new SKPoint((float)(to.X + w * cos + h * sin), (float)(to.Y + w * sin - h * cos));

            // The shaft ends at the middle of the head's base, so it does not poke through the tip.
            canvas.DrawLine(from, new SKPoint((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2), paint);

            using SKPath head = new SKPath();
            head.MoveTo(p1);
            head.LineTo(to);
            head.LineTo(p2);
            head.Close();
            canvas.DrawPath(head, paint);
        }
    }
}
