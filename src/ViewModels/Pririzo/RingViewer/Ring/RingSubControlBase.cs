/*
 * Shared base for the ring drawing parts. Draw stores the paint-surface arguments, recomputes the
 * ring radius from the canvas width, then calls the subclass's DrawControl, so every size below
 * comes from the current canvas on each paint.
 */
using System;
using Microsoft.Maui.Graphics;
using SkiaSharp;
using SkiaSharp.Views.Maui;

namespace CyveLia.ViewModels.Pririzo.RingViewer.Ring
{
  public abstract class RingSubControlBase
  {
    #region Fields

    protected SKPaintSurfaceEventArgs m_args;
    protected float                   m_radius;
    
    #endregion

    #region Properties

    protected SKCanvas    Canvas    => m_args.Surface.Canvas;
    protected SKImageInfo ImageInfo => m_args.Info;

    /// <summary>
    /// Sizes follow the canvas width. At 650 pixels the radius is 200, the text size about 19.3,
    /// the ring stroke 30 and the inner radius 185.
    /// </summary>
    protected float TextSize        => ImageInfo.Width * 0.0297F;
    protected float RingStrokeWidth => m_radius * 0.15F;

    protected float InnerRingRadius => m_radius - (RingStrokeWidth / 2);

    #endregion

    #region Methods

    public void Draw(SKPaintSurfaceEventArgs args)
    {
      m_args = args;

      CalculateRadius();
      DrawControl();
    }

    protected void CalculateRadius()
    {
      m_radius = ImageInfo.Width / 3.25F;
    }

    protected abstract void DrawControl();

    protected SKPoint CalculateDrawPoint(double angle, float radius, double centerX, double centerY, float textSize)
    {
      // Subtracting a quarter turn makes angle zero point straight up. Because screen Y grows
      // downward, angles in radians then increase clockwise.
      Point p = CalculateCoordinate(angle - Math.PI / 2.0F, radius, centerX, centerY);

      return new SKPoint((float)p.X, (float)p.Y + textSize / 4);
    }
    
    protected SKPoint CalculateDrawPoint(double angle, float radius, double centerX, double centerY)
    {
      Point p = CalculateCoordinate(angle - Math.PI / 2.0F, radius, centerX, centerY);

      return new SKPoint((float)p.X, (float)p.Y);
    }

    private Point CalculateCoordinate(double angle, float radius, double centerX, double centerY)
    {
      double x = radius * Math.Cos(angle);
      double y = radius * Math.Sin(angle);

      return new Point(x + centerX, y + centerY);
    }

    #endregion
  }
}
