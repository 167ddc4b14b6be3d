/*
 * Draws the roll indicator: a gray outlined band from -45° to +45° above the axis, just outside
 * the axis length, plus an orange sector filled from the top of the band to the current roll
 * angle. Draw reads the angle and its limit from the DTO, clamps the angle, maps it onto the
 * band's ±45° and hands it to DrawRollBar. DrawRollBar builds both shapes as SkiaSharp paths on
 * the centered, scaled canvas.
 */
using System;
using SkiaSharp;

namespace CyveLia.ViewModels.Pririzo.PositionView
{
    public class LayerRollBar : NavigationLayer
    {
        private readonly NavigationGraphicModelDto m_navigationGraphicModelDto;
        private readonly double m_defaultAxisLenght;
        private double m_maxRotationAngle = 1.0;

        /// <summary>
        /// Half-width of the band in radians (45°); the DTO's MaxRotationAngle is mapped onto this
        /// value.
        /// </summary>
        private readonly double m_rotationAngleMax = Math.PI / 4.0;
        private double m_rotationAngle;
        private readonly SKCanvas m_canvas;
        private float m_scalefactor;
        public double AxisLength => m_defaultAxisLenght * PositionPageParent.GetAxisLength();

        public LayerRollBar(PositionViewPageVM parent, Graphics graphics, SKCanvas canvas, NavigationGraphicModelDto navigationGraphicModelDto) : base(parent, graphics)
        {
            m_navigationGraphicModelDto = navigationGraphicModelDto;
            m_defaultAxisLenght = 1.0;
            m_canvas = canvas;
        }

        public override void Draw(float scale)
        {
            m_maxRotationAngle = m_navigationGraphicModelDto.MaxRotationAngle;
            m_rotationAngle = m_navigationGraphicModelDto.RotationAngle;
            m_scalefactor = scale;

            double angle = m_rotationAngle;
            if (Math.Abs(angle) > m_maxRotationAngle) angle = m_maxRotationAngle * Math.Sign(angle);

            // Maps the clamped angle linearly: with limit 10, angle 15 clamps to 10 and gives π/4,
            // while angle -5 gives -π/8.
            DrawRollBar(m_canvas, angle / m_maxRotationAngle * m_rotationAngleMax);
        }


        /// <summary>
        /// Double overload of the base TransPoint; it negates y so that positive model y points up
        /// on the canvas.
        /// </summary>
        public SKPoint TransPoint(double x, double y)
        {
            return new SKPoint((float)x, -(float)y);
        }

        protected void DrawRollBar(SKCanvas canvas, double angle)
        {
            using SKPaint gray = new()
            {
                Color = new SKColor(100, 100, 100, 125),
                StrokeWidth = (float)(m_graphics.ScaleInverse.ScaleX),
                Style = SKPaintStyle.Stroke
            };

            int diameterSize = Math.Min(m_graphics.Size.Height, m_graphics.Size.Width);

            using SKPaint orange = new()
            {
                Color = NavigationStyles.ColorVmtlogoOrange,
                Style = SKPaintStyle.Fill
            };

            // Gap and offset are divided by the paint scale so that, after the canvas scale, the
            // band width is 5.55% of the shorter side in pixels. With a 600-pixel side and scale
            // 129, the gap is about 0.258 model units.
            double gap = 0.0555 * diameterSize / m_scalefactor;
            double minDistanceToAxis = 0.00001 * diameterSize / m_scalefactor;
            float rInner = (float)(AxisLength + minDistanceToAxis);
            float rOutter = (float)(AxisLength + gap);
            // sqrt(0.5) is both the sine and the cosine of 45°, so the b-values place p, q, a and
            // b at ±45° from vertical on the outer and inner radii.
            double w = Math.Sqrt(0.5);
            // Satz des Pytagoras
            double bInner = w * rInner;
            double bOutter = w * rOutter;

            SKPoint p = TransPoint(-bOutter, bOutter);
            SKPoint q = TransPoint(bOutter, bOutter);
            SKPoint b = TransPoint(bInner, bInner);
            SKPoint a = TransPoint(-bInner, bInner);

            SKPoint zeroOuter = TransPoint(0, rOutter);
            SKPoint zeroInner = TransPoint(0, rInner);

            // Angles are measured from straight up: sine gives x and cosine gives y, so a positive
            // angle moves the sector's end to the right.
            SKPoint angleInner = TransPoint(Math.Sin(angle) * rInner, Math.Cos(angle) * rInner);
            SKPoint angleOuter = TransPoint(Math.Sin(angle) * rOutter, Math.Cos(angle) * rOutter);

            // Positive angles sweep clockwise from the top along the outer arc and come back
            // counter-clockwise on the inner arc. The else branch mirrors these directions, and an
            // angle of 0 gives a sector of no width.
            if (angle > 0)
            {
                using (var path = new SKPath())
                {
                    path.MoveTo(zeroOuter);
                    path.ArcTo(new SKPoint(rOutter, rOutter), 0, SKPathArcSize.Small, SKPathDirection.Clockwise, angleOuter);

                    path.LineTo(angleInner);
                    path.ArcTo(new SKPoint(rInner, rInner), 0, SKPathArcSize.Small, SKPathDirection.CounterClockwise, zeroInner);
                    canvas.DrawPath(path, orange);
                }
            }
            else
            {
                using (var path = new SKPath())
                {
                    path.MoveTo(zeroOuter);
                    path.ArcTo(new SKPoint(rOutter, rOutter), 0, SKPathArcSize.Small, SKPathDirection.CounterClockwise, angleOuter);
                    path.LineTo(angleInner);
                    path.ArcTo(new SKPoint(rInner, rInner), 0, SKPathArcSize.Small, SKPathDirection.Clockwise, zeroInner);
                    path.Close();
                    canvas.DrawPath(path, orange);
                }
            }

            // The gray outline is drawn after the fill so it stays visible on top of the orange
            // sector.
            using (var path = new SKPath())
            {
                path.MoveTo(p);
                path.ArcTo(new SKPoint(rOutter, rOutter), 0, SKPathArcSize.Small, SKPathDirection.Clockwise, q);
                path.LineTo(b);
                path.ArcTo(new SKPoint(rInner, rInner), 0, SKPathArcSize.Small, SKPathDirection.CounterClockwise, a);
                path.Close();
                canvas.DrawPath(path, gray);
            }
        }
    }
}
