/*
 * Draws a gray coordinate cross centered on the origin, with evenly spaced ticks and a value label
 * at each of its four ends. All lengths come from the surface's smaller side times the reciprocal
 * scale, so the cross keeps its on-screen size at any zoom. The labels show ±AxisLength multiplied
 * by the model's AxisConversionRate. Each text is drawn under a temporary canvas scale by the
 * reciprocal factors around its anchor, so it is not enlarged with the view.
 */
using Microsoft.Maui.Graphics;
using SkiaSharp;
using CyveLia.Extensions;
using CyveLia.Extensions.PririzoDesktop;
using CyveLia.Models;
using System;

namespace CyveLia.ViewModels.Pririzo.PositionView
{
    public class LayerAxis : NavigationLayer
    {
        private readonly double m_defaultAxisLenght = 1;

        //Dtos
        private readonly NavigationGraphicModelDto m_navigationGraphicModelDto;
        private readonly SKCanvas m_canvas;
        private SKPaint m_brush;

        /// <summary>
        /// Taken from the parent page and multiplied by a default of 1.
        /// </summary>
        public double AxisLength => m_defaultAxisLenght * PositionPageParent.GetAxisLength();

        /// <summary>
        /// Fraction of the smaller surface side used for the text size and, times 10, for each
        /// half-axis.
        /// </summary>
        private readonly float m_scaleDelta = 0.045f;
        private readonly float m_labelPositionRate = 0.08f; // ## Rate of labels from the border of control

        public LayerAxis(PositionViewPageVM parent, Graphics graphics,SKCanvas canvas, NavigationGraphicModelDto navigationGraphicModelDto) : base(parent, graphics)
        {
            m_navigationGraphicModelDto = navigationGraphicModelDto;
            m_canvas = canvas;
        }

        public override void Draw(float scale)
        {
            m_canvas.Save();
                // The stroke width is the reciprocal X scale, so line width does not grow with the
                // zoom.
                m_brush = new SKPaint() { Color = new SKColor(100, 100, 100, 125), StrokeWidth = (float)m_graphics.ScaleInverse.ScaleX, Style = SKPaintStyle.Stroke };


            int stepCount = GetStepCount();
            int visualBound = Math.Min(m_graphics.Size.Height, m_graphics.Size.Width);
            double scaledVisualBound = visualBound * m_graphics.ScaleInverse.ScaleX;
            // Half-axis length is 0.45 of the smaller side in scaled units; for example, a
            // 400-pixel bound at scale 2 gives 0.45 × 400 × 0.5 = 90.
            float lenght = (float)(m_scaleDelta * scaledVisualBound) * 10;
            float textLabelPosition = lenght * m_labelPositionRate;
            // In that example the label offset is 7.2 and the text inset is 7.2 × 0.08 × 4 ≈ 2.3.
            float textPosition = textLabelPosition * m_labelPositionRate * 4;

            m_canvas.DrawLine(-lenght, 0, lenght, 0, m_brush);    // x Axes
            m_canvas.DrawLine(0, -lenght, 0, lenght, m_brush);    // y Axes

            float axisDescHalfLenght = lenght * 0.03f;
            // A metric format splits each half-axis into 4 steps and any other into 3; 90 / 4 =
            // 22.5 in the example.
            float stepLenght = lenght / stepCount;

            using SKPaint paint = new SKPaint() { Color = SKColors.Black, TextSize = m_scaleDelta * visualBound };

            for (int i = 1; i <= stepCount; i++)
            {
                float x = stepLenght * i;
                m_canvas.DrawLine(-axisDescHalfLenght, x, axisDescHalfLenght, x, m_brush);   //y Axes
                m_canvas.DrawLine(-axisDescHalfLenght, -x, axisDescHalfLenght, -x, m_brush); //y Axes
                m_canvas.DrawLine(x, -axisDescHalfLenght, x, axisDescHalfLenght, m_brush);   //x Axes
                m_canvas.DrawLine(-x, -axisDescHalfLenght, -x, axisDescHalfLenght, m_brush); //x Axes
            }
            // Matches the Save at the start of Draw, so the caller's saved state stays on the stack.
            m_canvas.Restore();
            m_brush.Dispose();

            var maxValue = AxisLength;
            var minValue = -1 * AxisLength;

            var maxValueStr = (maxValue * m_navigationGraphicModelDto.AxisConversionRate).ToInvariantString();
            var minValueStr = (minValue * m_navigationGraphicModelDto.AxisConversionRate).ToInvariantString();

            // The text width is measured in pixels and converted to scaled units, so the right
            // label ends its inset short of the axis end.
            float maxWidth = (float)(paint.MeasureText(maxValueStr) * m_graphics.ScaleInverse.ScaleY);

            var leftLabelPoint = new SKPoint(-lenght + textPosition, textLabelPosition + textPosition);
            m_canvas.Save();
            // Scaling around the anchor keeps the anchor in place while undoing the zoom for the
            // text itself.
            m_canvas.Scale((float)m_graphics.ScaleInverse.ScaleX, (float)m_graphics.ScaleInverse.ScaleY, leftLabelPoint.X, leftLabelPoint.Y);
            m_canvas.DrawText(minValueStr, leftLabelPoint, paint);
            m_canvas.Restore();

            // With Y growing downward, the negative-Y end carries the maximum value and the
            // positive-Y end the minimum.
            var topLabelPoint = new SKPoint(textPosition, -lenght + textLabelPosition + textPosition);
            m_canvas.Save();
            m_canvas.Scale((float)m_graphics.ScaleInverse.ScaleX, (float)m_graphics.ScaleInverse.ScaleY, topLabelPoint.X, topLabelPoint.Y);
            m_canvas.DrawText(maxValueStr, topLabelPoint, paint);
            m_canvas.Restore();

            var rightLabelPoint = new SKPoint(+lenght - maxWidth - textPosition, textLabelPosition + textPosition);
            m_canvas.Save();
            m_canvas.Scale((float)m_graphics.ScaleInverse.ScaleX, (float)m_graphics.ScaleInverse.ScaleY, rightLabelPoint.X, rightLabelPoint.Y);
            m_canvas.DrawText(maxValueStr, rightLabelPoint, paint);
            m_canvas.Restore();

            var bottomLabelPoint = new SKPoint(textPosition, +lenght);
            m_canvas.Save();
            m_canvas.Scale((float)m_graphics.ScaleInverse.ScaleX, (float)m_graphics.ScaleInverse.ScaleY, bottomLabelPoint.X, bottomLabelPoint.Y);
            m_canvas.DrawText(minValueStr, bottomLabelPoint, paint);
            m_canvas.Restore();
        }

        private int GetStepCount()
        {
            if (!m_navigationGraphicModelDto.IsNumberFormatMetric)
            {
                return 3;
            }

            return 4;
        }
    }
}
