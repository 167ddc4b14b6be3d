/*
 * Draws one jack-shoe name as centred black text at its angle, a little outside the ring.
 */
using Microsoft.Maui.Graphics;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using CyveLia.ViewModels.Pririzo.RingViewer.Ring.Dto;

namespace CyveLia.ViewModels.Pririzo.RingViewer.Ring
{
  public class JackShoeVM : RingSubControlBase
  {
    #region Fields

    private string m_name;
    private double m_position;
    
    #endregion

    #region Methods

    public void ProcessDto(JackShoeDto jackShoeDto)
    {
      m_name     = jackShoeDto.Name;
      m_position = jackShoeDto.Position;
    }

    protected override void DrawControl()
    {
      // Draw resets m_radius before calling DrawControl, so this outward push does not build up
      // between paints. For a 650-pixel-wide canvas the label sits at 200 + 2 × 19.3 ≈ 238.6 from
      // the centre.
      m_radius += TextSize * 2;

      using SKPaint paint = new SKPaint();

      paint.TextSize  = TextSize;
      paint.IsAntialias = true;
      paint.Color       = Colors.Black.ToSKColor();
      paint.IsStroke    = false;
      paint.TextAlign = SKTextAlign.Center;

      SKPoint skPoint = CalculateDrawPoint(m_position, m_radius, ImageInfo.Width / 2d,
                                           ImageInfo.Height / 2d, TextSize);
      Canvas.DrawText(m_name, skPoint, paint);
    }

    #endregion
  }
}
