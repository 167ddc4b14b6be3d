/*
 * Draws one colored circle for each alignment preview point from the model onto the shared canvas.
 * The constructor turns the point count into per-point size and color steps and builds one paint
 * per point. Draw walks the points in list order, draws each circle with its paint and then clips
 * the canvas to that circle, so every later circle only shows where it overlaps all earlier ones.
 * The Save and Restore around the loop remove those clips again.
 */
using Microsoft.Maui.Graphics;
using SkiaSharp;
using CyveLia.Extensions;
using CyveLia.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CyveLia.ViewModels.Pririzo.PositionView
{
    public class LayerAlignmentPreview : NavigationLayer
    {
        /// <summary>
        /// Reference scale that Draw divides the reciprocal X scale by, to get the factor applied
        /// to point positions.
        /// </summary>
        private readonly double m_standardScale = 0.00018907165815844207;
        private float m_scaleDelta;
        private double m_saturationDelta;
        private double m_brightnessDelta;

        //dto's
        private readonly IList<SimplePoint2D> m_alignmentPreviewPoints;
        /// <summary>
        /// One paint per preview point, indexed by the point's position in the list; it is only
        /// rebuilt from the constructor.
        /// </summary>
        private List<SKPaint> m_circleBrushes;
        private readonly NavigationGraphicModelDto m_navigationGraphicModelDto;
        private readonly SKCanvas m_canvas;

        public LayerAlignmentPreview(PositionViewPageVM parent, Graphics graphics, SKCanvas canvas, NavigationGraphicModelDto navigationGraphicModelDto) : base(parent, graphics)
        {
            m_navigationGraphicModelDto = navigationGraphicModelDto;
            m_alignmentPreviewPoints = m_navigationGraphicModelDto.AlignmentPreviewPoints;
            m_canvas = canvas;

            InitializeScaleData();
        }

        public override void Draw(float scale)
        {
            if (m_alignmentPreviewPoints == null)
                return;

            int visualBound = Math.Min(m_graphics.Size.Height, m_graphics.Size.Width);

            // Example: at scale 2 the inverse is 0.5, so positions are multiplied by 0.5 /
            // 0.000189..., which is about 2644.
            float positionScaleFactor = (float)m_graphics.ScaleInverse.ScaleX / (float)m_standardScale;

            m_canvas.Save();
            int circleCount = 0;
            foreach (SimplePoint2D location in m_alignmentPreviewPoints)
            {
                // The diameter shrinks by m_scaleDelta per circle and is multiplied by the
                // reciprocal scale so it keeps its on-screen size; for 3 points (delta 0.4) and a
                // 600-pixel bound this gives 540, 420 and 300 pixels.
                double circleDiameter = 0.5 * (1.8 - m_scaleDelta * circleCount) * visualBound * m_graphics.ScaleInverse.ScaleX;
               
                float circleRadius = (float)(0.5 * circleDiameter);

               
                SKPoint pointTransformed = TransPoint((float)(location.X * positionScaleFactor), (float)(location.Y * positionScaleFactor));
                m_canvas.DrawCircle(pointTransformed, circleRadius, m_circleBrushes[circleCount]);

                // Builds the same circle as a closed path of two clockwise half arcs, left to
                // right and back.
                using (SKPath clipPath = new SKPath())
                {
                    clipPath.MoveTo(-circleRadius + pointTransformed.X, pointTransformed.Y);
                    clipPath.ArcTo(new SKPoint(circleRadius, circleRadius), 0f, SKPathArcSize.Small, SKPathDirection.Clockwise, new SKPoint(pointTransformed.X + circleRadius, pointTransformed.Y));
                    clipPath.ArcTo(new SKPoint(circleRadius, circleRadius), 0f, SKPathArcSize.Small, SKPathDirection.Clockwise, new SKPoint(-circleRadius + pointTransformed.X, pointTransformed.Y));

                    // Intersecting the clip cuts each following circle to the area shared with all
                    // earlier circles; antialiasing of the clip is off.
                    m_canvas.ClipPath(clipPath, SKClipOperation.Intersect, false);
                }
                circleCount++;
            }
            // Drops the clips collected in the loop so layers drawn afterwards are unaffected.
            m_canvas.Restore();
        }

        private void InitializeScaleData()
        {
            if (m_alignmentPreviewPoints != null)
            {
                int numberOfPoints = m_alignmentPreviewPoints.Count();
                // For example, 4 points give 0.3, the amount Draw takes off each next circle's
                // size factor.
                m_scaleDelta = 1.2f / numberOfPoints;

                if (m_navigationGraphicModelDto.ToSteeringCurve)
                {
                    m_saturationDelta = 0.9 / numberOfPoints;
                    m_brightnessDelta = 0.5 / numberOfPoints;
                }
                else
                {
                    m_saturationDelta = 0.08 / numberOfPoints;
                    m_brightnessDelta = 0.6 / numberOfPoints;
                }
            }

            RebuildPen();
        }

        private void RebuildPen()
        {
            // Started fresh so the list matches the current points; it stays empty when there are
            // none.
            m_circleBrushes = new List<SKPaint>();

            if (m_alignmentPreviewPoints == null)
                return;

            // One paint per preview point, in the order Draw indexes them.
            for (int count = 0; count < m_alignmentPreviewPoints.Count(); count++)
            {
                byte alpha = 255;

                double hue;
                double saturation;
                double brightness;
                if (m_navigationGraphicModelDto.ToSteeringCurve)
                {
                    // Steering mode keeps hue 190 and brightness 0.5, with saturation falling from
                    // 0.9 by one step per point.
                    hue = 190;
                    saturation = 0.9 - m_saturationDelta * count;
                    brightness = 0.5;
                }
                else
                {
                    // Otherwise saturation rises from 0 and brightness falls from 1; for 3 points
                    // brightness is 1, 0.8 and 0.6.
                    hue = 102;
                    saturation = 0 + m_saturationDelta * count;
                    brightness = 1 - m_brightnessDelta * count;
                }
                SKPaint pen = new SKPaint()
                {
                    Color = ColorUtils.GetColorFromAhsb(alpha, (float)hue, (float)saturation, (float)brightness),
                };

                m_circleBrushes.Add(pen);
            }
        }
    }
}
