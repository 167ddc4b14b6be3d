/*
 * Draws the label of one next ring, centred on the build-direction angle outside the ring. The
 * label is either the first name alone or both names joined by a slash. It is placed as one block,
 * then drawn piece by piece with left alignment, so each name can get its own colour and, when
 * selected, an orange background rectangle. All values come from the DTO stored by ProcessDto,
 * which must run before Draw.
 */
using SkiaSharp;
using CyveLia.Extensions;
using CyveLia.Resources.Styles;
using CyveLia.ViewModels.Pririzo.RingViewer.Ring.Dto;

namespace CyveLia.ViewModels.Pririzo.RingViewer.Ring
{
  public class NextRingVM : RingSubControlBase
  {
    #region Fields

    private NextRingDto m_nextRingDto;

    private const string TextSeparator     = "/";
    private const float  BackgroundMargin = 3;

    #endregion

    #region Properties

    public string Name1            => m_nextRingDto.Name1;
    public string Name2           => m_nextRingDto.Name2;
    public bool   Visible2        => m_nextRingDto.Visible2;
    public bool   Selected1        => m_nextRingDto.Selected1;
    public bool   Selected2        => m_nextRingDto.Selected2;

    private SKColor RingColor
    {
      get
      {
        // A missing DTO and a not-allowed ring both give the disabled colour; only the first name
        // is drawn in this colour.
        if (!(m_nextRingDto?.IsRingAllowed ?? false))
          return PririzoBrushesProvider.StandardFontDisabledLegacyColor;

        return PririzoBrushesProvider.StandardFontColor;
      }
    }

    #endregion

    #region Methods

    public void ProcessDto(NextRingDto nextRingDto)
    {
      m_nextRingDto = nextRingDto;
    }

    protected override void DrawControl()
    {
      using SKPaint paint = new SKPaint();

      paint.TextSize  = TextSize;
      paint.IsAntialias = true;
      paint.IsStroke    = false;
      paint.TextAlign = SKTextAlign.Left;
      
      paint.Color     = PririzoBrushesProvider.StandardFontColor;

      string text =  m_nextRingDto.Visible2 ? m_nextRingDto.Name1 + TextSeparator + m_nextRingDto.Name2 : m_nextRingDto.Name1;
      float  width = paint.MeasureText(text);
      // The label is pushed outward by its full measured width. Draw resets m_radius on each
      // paint, so this does not accumulate.
      m_radius += width;

      SKPoint skPoint = CalculateDrawPoint(m_nextRingDto.BuildDirectionAngle, m_radius,
                                           ImageInfo.Width / 2d, ImageInfo.Height / 2d, TextSize);
      // Shifting left by half the total width centres the whole label on the computed point, even
      // though the text is left-aligned.
      skPoint.X -= width / 2;

      float text1Width = paint.MeasureText(m_nextRingDto.Name1);

      if (m_nextRingDto.Selected1)
      {
        // The background anchor omits the quarter-text-size baseline shift used for the text.
        // DrawBackgroundRect then starts the rectangle half a text size above this anchor.
        SKPoint backgroundPoint = CalculateDrawPoint(m_nextRingDto.BuildDirectionAngle, m_radius,
                                          ImageInfo.Width / 2d, ImageInfo.Height / 2d);
        backgroundPoint.X -= width / 2;

        paint.Color = PririzoBrushesProvider.ColorElvinexLogoOrange;
        DrawBackgroundRect(paint, backgroundPoint, m_nextRingDto.Name1);
      }
      paint.Color = RingColor;
      Canvas.DrawText(m_nextRingDto.Name1, skPoint, paint);

      if (m_nextRingDto.Visible2)
      {
        paint.Color = PririzoBrushesProvider.StandardFontColor;
      
        // Each piece starts where the previous one ended. For example, if the first name measures
        // 40 and the slash 6, the second name starts 46 to the right of the label's left edge.
        skPoint.X += text1Width;
        Canvas.DrawText(TextSeparator, skPoint, paint);

        float separatorWidth = paint.MeasureText(TextSeparator);
        skPoint.X += separatorWidth;

        if (m_nextRingDto.Selected2)
        {
          SKPoint backgroundPoint = CalculateDrawPoint(m_nextRingDto.BuildDirectionAngle, m_radius,
                                            ImageInfo.Width / 2d, ImageInfo.Height / 2d);
          backgroundPoint.X -= width / 2;
          backgroundPoint.X += text1Width + separatorWidth;

          paint.Color = PririzoBrushesProvider.ColorElvinexLogoOrange;
          DrawBackgroundRect(paint, backgroundPoint, m_nextRingDto.Name2);
        }

        paint.Color = PririzoBrushesProvider.StandardFontColor;
        Canvas.DrawText(m_nextRingDto.Name2, skPoint, paint);
      }    
    }
    /// <summary>
    /// The rectangle uses the paint's current colour and fill style. Its size is the text's tight
    /// bounds plus 3 pixels of margin on every side.
    /// </summary>
    private void DrawBackgroundRect(SKPaint paint, SKPoint skPointRect, string text)
    {
      SKRect textBounds = default;
      paint.MeasureText(text, ref textBounds);
      Canvas.DrawRect(skPointRect.X - BackgroundMargin, skPointRect.Y - TextSize / 2 - BackgroundMargin,
                      textBounds.Width                + BackgroundMargin * 2,
                      textBounds.Height               + BackgroundMargin * 2, paint);
    }

    #endregion
  }
}
