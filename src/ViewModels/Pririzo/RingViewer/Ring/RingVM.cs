/*
 * Draws one ring circle in one of two styles chosen by the DTO's kind: a filled disc with a
 * coloured band, or just two thin black outlines at the band's edges. Nothing is drawn until
 * ProcessDto sets IsVisible.
 */
using System.ComponentModel;
using Microsoft.Maui.Graphics;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using CyveLia.Resources.Styles;
using CyveLia.ViewModels.Pririzo.RingViewer.Ring.Dto;

namespace CyveLia.ViewModels.Pririzo.RingViewer.Ring
{
  public class RingVM : RingSubControlBase
  {
    #region Properties

    public bool IsVisible { get; private set; }

    private static SKColor DrawingInnerBackground => PririzoBrushesProvider.RingBuildDrawingBackground;

    public SKColor RingColor { get; set; } = PririzoBrushesProvider.RingBuildSegmentBackgroundNormal;
    public RingKinds Kind { get; private set; }

    #endregion

    #region Methods

    public void ProcessDto(RingDto ringDto)
    {
      IsVisible = ringDto.IsVisible;      
      // The integer kind is cast without a check. A value other than the two handled kinds only
      // fails at draw time, with InvalidEnumArgumentException.
      Kind      = (RingKinds)ringDto.Kind;
    }

    protected override void DrawControl()
    {
      if (!IsVisible)
        return;
      
      switch (Kind)
      {
        case RingKinds.OnlyBackground:
          DrawBackground();
          break;
        case RingKinds.OnlyBorders:
          DrawBorders();
          break;
        default:
          throw new InvalidEnumArgumentException(nameof(Kind), (int)Kind, Kind.GetType());
      }
    }

    private void DrawBackground()
    {
      using SKPaint paint = new SKPaint();

      paint.Style = SKPaintStyle.StrokeAndFill;

      paint.Color = DrawingInnerBackground;
      // The disc is filled with the inner background out to the ring's centre line, then the band
      // is stroked over it.
      Canvas.DrawCircle(ImageInfo.Width / 2.0F, ImageInfo.Height / 2.0F, m_radius, paint);

      paint.Style = SKPaintStyle.Stroke;
      
      paint.Color       = RingColor;
      // A stroke is centred on its circle, so the band spans the radius ± half the stroke width,
      // e.g. 185 to 215 for a 200-pixel radius.
      paint.StrokeWidth = RingStrokeWidth;

      Canvas.DrawCircle(ImageInfo.Width / 2.0F, ImageInfo.Height / 2.0F, m_radius,
                        paint);
    }

    private void DrawBorders()
    {
      using SKPaint paint = new SKPaint();

      paint.Color       = Colors.Black.ToSKColor();
      paint.Style       = SKPaintStyle.Stroke;
      paint.StrokeWidth = 4;
      paint.IsAntialias = true;

      // These two radii match the band edges drawn by DrawBackground, so a bordered ring outlines
      // a background ring of the same size.
      Canvas.DrawCircle(ImageInfo.Width / 2.0F, ImageInfo.Height / 2.0F,
                        m_radius            + RingStrokeWidth / 2,
                        paint);
      Canvas.DrawCircle(ImageInfo.Width / 2.0F, ImageInfo.Height / 2.0F,
                        m_radius            - RingStrokeWidth / 2,
                        paint);
    }

    #endregion
  }
}
