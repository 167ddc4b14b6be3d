/*
 * Draws up to three arrows from the canvas centre toward the inner edge of the ring: a TSC arrow
 * and a lead arrow, each with a text label, and a thicker weight arrow without one. ProcessDto
 * stores the DTO and its visibility flag. On every paint, DrawControl reads the per-arrow flags
 * and angles from that stored DTO, so ProcessDto has to run before a visible draw. Arrows are
 * drawn in TSC, lead, weight order, so the weight arrow ends up on top where they overlap.
 */
using SkiaSharp;
using CyveLia.Extensions;
using CyveLia.Resources.Styles;
using CyveLia.ViewModels.Pririzo.RingViewer.Ring.Dto;

namespace CyveLia.ViewModels.Pririzo.RingViewer.Ring
{
  public class LeadTscVM : RingSubControlBase
  {
    #region Fields

    private LeadTscDto m_leadTscDto;

    private const double HeadWidth  = 10;
    private const double HeadHeight = 5;

    private static readonly string Res100TSC =
      LanguageHelper.GetStringFromKey("CyveLia.Modules.RingBuild.View.RingViewer.Arrows.100TSC");
    private static readonly string Res100Lead =
      LanguageHelper.GetStringFromKey("CyveLia.Modules.RingBuild.View.RingViewer.Arrows.100Lead");

    #endregion

    #region Properties

    public bool IsVisible { get; set; }
    /// <summary>
    /// Widths scale with the ring. For a 200-pixel radius the ring stroke is 30, the weight arrow
    /// 9.9, and the TSC and lead arrows 4.95 each.
    /// </summary>
    private float TscStrokeWidth    => WeightStrokeWidth / 2;
    private float LeadStrokeWidth   => WeightStrokeWidth / 2;
    private float WeightStrokeWidth => RingStrokeWidth   * 0.33F;

    #endregion

    #region Methods

    public void ProcessDto(LeadTscDto leadTscDto)
    {
      IsVisible    = leadTscDto.IsVisible;
      m_leadTscDto = leadTscDto;
    }

    protected override void DrawControl()
    {
      if (!IsVisible)
        return;

      SKPoint centerPoint = new SKPoint(ImageInfo.Width / 2.0F, ImageInfo.Height / 2.0F);

      DrawTsc(centerPoint);
      DrawLead(centerPoint);
      DrawWeight(centerPoint);
    }

    private void DrawTsc(SKPoint centerPoint)
    {
      if (!m_leadTscDto.IsTscVisible)
        return;

      // Arrow tips stop one weight-stroke width inside the inner ring edge, e.g. 185 − 9.9 = 175.1
      // for a 200-pixel radius. The angle is in radians, with zero pointing up.
      SKPoint targetPoint =
        CalculateDrawPoint(m_leadTscDto.TscAngle, InnerRingRadius - WeightStrokeWidth,
                           centerPoint.X, centerPoint.Y);

      using SKPaint tscPaint = new SKPaint();

      tscPaint.Color       = PririzoBrushesProvider.RingBuild100PercentArrow;
      tscPaint.IsAntialias = true;
      tscPaint.Style       = SKPaintStyle.StrokeAndFill;

      tscPaint.StrokeWidth = TscStrokeWidth;
      
      Canvas.DrawArrow(tscPaint, centerPoint, targetPoint, HeadWidth, HeadHeight);

      DrawText(Res100TSC, centerPoint, targetPoint, PririzoBrushesProvider.RingBuild100PercentArrow);
    }

    private void DrawLead(SKPoint centerPoint)
    {
      if (!m_leadTscDto.IsLeadVisible)
        return;

      SKPoint targetPoint =
        CalculateDrawPoint(m_leadTscDto.LeadAngle, InnerRingRadius - WeightStrokeWidth,
                           centerPoint.X, centerPoint.Y);
      using SKPaint leadPaint = new SKPaint();

      leadPaint.Color       = PririzoBrushesProvider.RingBuild100PercentArrow;
      leadPaint.IsAntialias = true;
      leadPaint.Style       = SKPaintStyle.StrokeAndFill;
      leadPaint.StrokeWidth = LeadStrokeWidth;
      
      Canvas.DrawArrow(leadPaint, centerPoint, targetPoint, HeadWidth, HeadHeight);

      DrawText(Res100Lead, centerPoint, targetPoint, PririzoBrushesProvider.RingBuild100PercentArrow);
    }

    private void DrawWeight(SKPoint centerPoint)
    {
      if (!m_leadTscDto.IsWeightVisible)
        return;

      SKPoint targetPoint =
        CalculateDrawPoint(m_leadTscDto.WeightAngle, InnerRingRadius - WeightStrokeWidth,
                           centerPoint.X, centerPoint.Y);
      using SKPaint weightPaint = new SKPaint();

      weightPaint.Color       = PririzoBrushesProvider.RingBuildWeightArrow;
      weightPaint.IsAntialias = true;
      weightPaint.Style       = SKPaintStyle.StrokeAndFill;
      weightPaint.StrokeWidth = WeightStrokeWidth;
      
      Canvas.DrawArrow(weightPaint, centerPoint, targetPoint, HeadWidth, HeadHeight);
    }

    /// <summary>
    /// Labels run along the arrow's own line from centre to tip, so they rotate with the arrow.
    /// </summary>
    private void DrawText(string text, SKPoint centerPoint, SKPoint targetPoint, SKColor color)
    {
      using SKPaint paint = new SKPaint();

      paint.TextSize  = TextSize;
      paint.IsAntialias = true;
      paint.IsStroke    = false;
      paint.TextAlign = SKTextAlign.Center;
      paint.Color     = color;

      // The Y offset moves the text off the line by one text size plus half the weight stroke, so
      // it sits beside the arrow shaft rather than on it.
      SKPoint offset = new SKPoint(0, TextSize + WeightStrokeWidth / 2);
      using SKPath path = GetTextPath(centerPoint, targetPoint);

      Canvas.DrawTextOnPath(text, path, offset, paint);
    }

    /// <summary>
    /// The caller owns the returned path and must dispose it, as DrawText does with using.
    /// </summary>
    private SKPath GetTextPath(SKPoint fromPoint, SKPoint toPoint)
    {
      SKPath skPath = new SKPath();
      skPath.MoveTo(fromPoint);
      skPath.LineTo(toPoint);

      return skPath;
    }

    #endregion
  }
}
