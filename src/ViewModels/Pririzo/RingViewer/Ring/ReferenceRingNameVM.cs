/*
 * Draws the reference ring name as large black text centred on the canvas. The draw is skipped
 * when the control is hidden or the name is null or empty.
 */
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Graphics.Platform;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using CyveLia.ViewModels.Pririzo.RingViewer.Ring.Dto;

namespace CyveLia.ViewModels.Pririzo.RingViewer.Ring
{
  public class ReferenceRingNameVM : RingSubControlBase
  {
    #region Properties

    public string ReferenceRingName { get; set; }
    public bool   IsVisible         { get; set; }
    public float  RingNameTextSize  => TextSize * 3;

    #endregion

    #region Methods

    public void ProcessDto(ReferenceRingNameDto referenceRingNameDto)
    {
      ReferenceRingName = referenceRingNameDto.ReferenceRingName;
      IsVisible         = referenceRingNameDto.IsVisible;
    }

    protected override void DrawControl()
    {
      if (!IsVisible || string.IsNullOrEmpty(ReferenceRingName))
        return;

      using SKPaint paint = new SKPaint();

      paint.TextSize      = RingNameTextSize;
      paint.IsAntialias = true;
      paint.Color       = Colors.Black.ToSKColor();
      paint.IsStroke    = false;
      paint.TextAlign    = SKTextAlign.Center;

      // The baseline sits a quarter of the text size below the centre, so the middle of the text
      // lands near it. For a 650-pixel width the size is about 57.9 and the drop about 14.5.
      Canvas.DrawText(ReferenceRingName, ImageInfo.Width / 2.0F,
                      ImageInfo.Height / 2.0F + paint.TextSize / 4, paint);
    }

    #endregion
  }
}
