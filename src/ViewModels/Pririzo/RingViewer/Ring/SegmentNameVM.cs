/*
 * Draws one segment name as text on the ring canvas. ProcessDto copies the name and position from
 * a SegmentNameDto. DrawControl later draws that name, centered, at the point CalculateDrawPoint
 * derives from the position, the radius, the canvas center and the text size.
 */
using SkiaSharp;
using SkiaSharp.Views.Maui;
using CyveLia.ViewModels.Pririzo.RingViewer.Ring.Dto;

namespace CyveLia.ViewModels.Pririzo.RingViewer.Ring;

public class SegmentNameVM : RingSubControlBase
{
    private string m_segmentName;
    private double m_position;

    /// <summary>
    /// Text scales with the ring radius; a radius of 200 gives a text size of 25.
    /// </summary>
    private float TextSize => m_radius * 0.125f;

    public void ProcessDto(SegmentNameDto segmentNameDto)
    {
        m_segmentName = segmentNameDto.SegmentName;
        m_position = segmentNameDto.Position;
    }

    protected override void DrawControl()
    {
        // The paint is created and disposed on every draw.
        using (var paint = new SKPaint())
        {
            paint.TextSize = TextSize;
            paint.IsAntialias = true;
            paint.Color = Microsoft.Maui.Graphics.Colors.Black.ToSKColor();
            paint.IsStroke = false;
            paint.TextAlign = SKTextAlign.Center;
            
            // The canvas center is half the image width and height, for example (400, 300) for an
            // 800 by 600 image.
            var drawPoint = CalculateDrawPoint(m_position, m_radius, ImageInfo.Width / 2d, ImageInfo.Height / 2d, TextSize);
            
            Canvas.DrawText(m_segmentName, drawPoint, paint);
        }
    }
}
