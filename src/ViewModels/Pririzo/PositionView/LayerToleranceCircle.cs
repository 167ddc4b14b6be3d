/*
 * Draws the tolerance circle as an orange outline of stroke width 1 in a locally rescaled canvas.
 * It is centered on the canvas origin, which OnPainting has moved to the middle of the surface.
 */
using SkiaSharp;

namespace CyveLia.ViewModels.Pririzo.PositionView
{
    public class LayerToleranceCircle : NavigationLayer
    {
        private readonly NavigationGraphicModelDto m_navigationGraphicModelDto;
        private readonly SKCanvas m_canvas;

        public LayerToleranceCircle(PositionViewPageVM parent, Graphics graphics, SKCanvas canvas, NavigationGraphicModelDto navigationGraphicModelDto) : base(parent, graphics)
        {
            m_navigationGraphicModelDto = navigationGraphicModelDto;
            m_canvas = canvas;
        }

        public override void Draw(float scale)
        {
            int toleranceLineWidth = 1;
            SKPaint paint = new()
            {
                Color = NavigationStyles.ColorVmtlogoOrange,
                StrokeWidth = toleranceLineWidth,
                Style = SKPaintStyle.Stroke
            };

            // Halving and then doubling leaves the radius times ScaleX: a radius of 0.5 at ScaleX
            // 129 gives 64.5. This value is used after the canvas is rescaled by ScaleInverse
            // below.
            double halfRadius = 0.5 * m_navigationGraphicModelDto.ToleranceCircleRadius * m_graphics.Scales.ScaleX;
            float circleRadius = (float)(2.0 * halfRadius);

            m_canvas.Save();
            m_canvas.Scale((float)(m_graphics.ScaleInverse.ScaleX), (float)(m_graphics.ScaleInverse.ScaleY));
            m_canvas.DrawCircle(new SKPoint(0, 0), circleRadius, paint);
            m_canvas.Restore();
        }
    }
}
