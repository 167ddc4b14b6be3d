/*
 * Draws the axis unit label at the upper-left corner of the axis square. The label text comes from
 * NumberFormattingAxis, and its text height is 4.5% of the shorter canvas side. The label's
 * position follows the axis length that the page chooses for each paint.
 */
using System;
using SkiaSharp;

namespace CyveLia.ViewModels.Pririzo.PositionView
{
    public class LayerAxisUnit : NavigationLayer
    {
        private readonly NavigationGraphicModelDto m_navigationGraphicModelDto;
        private readonly double m_defaultAxisLenght = 1.0;
        private readonly float m_scaleDelta = 0.045f;
        /// <summary>
        /// Follows the stepped axis length chosen in PositionViewPageVM.GetScale, so it is only
        /// current once GetScale has run for this paint.
        /// </summary>
        public double AxisLength => m_defaultAxisLenght * PositionPageParent.GetAxisLength();
        private readonly SKCanvas m_canvas;

        public LayerAxisUnit(PositionViewPageVM parent, Graphics graphics, SKCanvas canvas, NavigationGraphicModelDto navigationGraphicModelDto) : base(parent, graphics)
        {
            m_navigationGraphicModelDto = navigationGraphicModelDto;
            m_canvas = canvas;
        }

        public override void Draw(float scale)
        {
            if (m_graphics == null) return;

            int diameterSize = Math.Min(m_graphics.Size.Height, m_graphics.Size.Width);
            string text = m_navigationGraphicModelDto.NumberFormattingAxis;
            // The corner sits at (-AxisLength, AxisLength) in model units, Y-flipped onto the
            // canvas, so the label moves outward when the axis length grows.
            SKPoint point = TransPoint((float)-AxisLength, (float)AxisLength);
            // Text size scales with the shorter pixel side of the canvas: for a 600-pixel shorter
            // side it is 0.045 × 600 = 27.
            using var paint = new SKPaint { Color = SKColors.Black, TextSize = m_scaleDelta * diameterSize };

            m_canvas.Save();
            // Scales about the label's anchor point, so the anchor stays in place while
            // Graphics.ScaleInverse changes the drawn size of the text. Save and Restore keep this
            // extra scale from reaching later layers.
            m_canvas.Scale((float)m_graphics.ScaleInverse.ScaleX, (float)m_graphics.ScaleInverse.ScaleY, point.X, point.Y);
            m_canvas.DrawText(text, point, paint);
            m_canvas.Restore();
        }
    }
}
