/*
 * Draws the direction arrow between the model's reference points: front and rear for every machine
 * type except three-point, which adds a middle point. Each arrow section is made of four polygons
 * whose fin tips sit up, down, left and right of the section's end and are rotated about it by the
 * roll angle. The polygons are filled with a linear gradient, sorted with PolygonPointListSorter,
 * outlined in black and finished with a center line. Geometry is worked out with Y pointing up and
 * flipped by Trans only when handed to the canvas. Draw stores the scale the fin sizes depend on
 * before any geometry is built, and GetMaxXY reports the reference points with margins for the
 * view's scaling.
 */
using SkiaSharp;
using CyveLia.Extensions;
using CyveLia.Models;
using CyveLia.Resources.Styles;
using System;
using System.Collections.Generic;

namespace CyveLia.ViewModels.Pririzo.PositionView
{
    public class LayerArrow : NavigationLayer
    {
        /// <summary>
        /// Fin length as a share of the surface's smaller side, before the 0.4 factor in
        /// GetArrowHeight.
        /// </summary>
        private readonly double m_arrowSize = 0.35;
        /// <summary>
        /// Limit for the rotation angle in radians, just under π.
        /// </summary>
        private readonly double m_rotationAngleMax = 3.14;
        private readonly NavigationGraphicModelDto m_navigationGraphicModelDto;
        private readonly SKCanvas m_canvas;
        private SKPaint m_pen;
        /// <summary>
        /// Scale passed to the latest Draw; fin sizes and outline widths divide by it.
        /// </summary>
        private float m_scalefactor;
        private NavigationUiMachineType m_machineType;
        private LayerCrossHairsItem m_frontReferencePoint;
        private LayerCrossHairsItem m_rearReferencePoint;
        private LayerCrossHairsItem m_middleReferencePoint;
        /// <summary>
        /// Multiplier from the model that Rotate applies to the roll angle.
        /// </summary>
        private readonly double m_rotationAngleSuperelevation;
        private double m_rotationAngle;

        public LayerArrow(PositionViewPageVM parent, Graphics graphics, SKCanvas canvas, NavigationGraphicModelDto navigationGraphicModelDto) : base(parent, graphics)
        {
            m_canvas = canvas;
            m_navigationGraphicModelDto = navigationGraphicModelDto;
            m_machineType = (NavigationUiMachineType)navigationGraphicModelDto.MachineType;
            m_rotationAngleSuperelevation = navigationGraphicModelDto.MaxRotationAngle;
            // With ShowArrowWithoutRoll the roll is pinned to 0, so Rotate leaves every point in
            // place; UpdateRotationAngle follows the same rule.
            m_rotationAngle = navigationGraphicModelDto.ShowArrowWithoutRoll ? 0 : navigationGraphicModelDto.RotationAngle;
            // Builds two or three cross-hair items depending on the machine type.
            CreateCrossHairItems();
        }

        public void RebuildPen()
        {
            // The previous paint is disposed before it is replaced, because Draw calls this on
            // every call.
            m_pen?.Dispose();
            m_pen = new SKPaint() { Color = SKColors.Black };
        }

        public override void Draw(float scale)
        {
            // Stored before any geometry is built, because GetArrowHeight and DrawPolygon divide
            // by it.
            m_scalefactor = scale;
            RebuildPen();

            // Two-point drawing is used for every type but three-point, as in GetMaxXY; every type
            // has at least the front and rear cross-hair items.
            if (m_machineType != NavigationUiMachineType.ThreePoint)
            {
                if (m_frontReferencePoint.IsValid && m_rearReferencePoint.IsValid)
                {
                    Draw2PtArrow();
                }
            }
            else
            { //3-pt
                // DoubleShield owns a middle item but takes the two-point branch above, so only
                // ThreePoint draws a middle section.
                if (m_frontReferencePoint.IsValid && m_middleReferencePoint.IsValid && m_rearReferencePoint.IsValid)
                {
                    Draw3PtArrow();
                }
            }
        }

        public override void UpdateRotationAngle(double rotationAngle)
        {
            // Takes effect at the next Draw.
            m_rotationAngle = m_navigationGraphicModelDto.ShowArrowWithoutRoll ? 0 : rotationAngle;
        }

        public SKPoint Trans(SKPoint x)
        {
            // Mirrors Y so geometry built with Y up appears the right way round on a canvas whose
            // Y grows downward.
            return new SKPoint(x.X, -x.Y);
        }

        public override IList<MaxValueContainer> GetMaxXY()
        {
            // DoubleShield also takes this branch, so its middle item adds no extent.
            if (m_machineType != NavigationUiMachineType.ThreePoint)  //TBM || DoubleShield || Others
            {
                return GetMaxXYTwoPoints();
            }

            return GetMaxXYThreePoints();
        }

        public override bool UsedForScaling()
        {
            return true;
        }

        /// <summary>
        /// Fills the polygon with the gradient, then reuses the same paint without the shader to
        /// stroke a black outline over it.
        /// </summary>
        private void DrawPolygon(SKShader brush, PolygonPointList points)
        {
            using SKPaint paint = new SKPaint() { Style = SKPaintStyle.StrokeAndFill, Shader = brush };
            using SKPath path = GetPath(points.Points);
            m_canvas.DrawPath(path, paint);
            paint.Shader = null;
            paint.Color = SKColors.Black;
            paint.IsStroke = true;
            paint.Style = SKPaintStyle.Stroke;
            // For example, 0.5 units at scale 2, so the line is 1 wide once that scale is applied.
            paint.StrokeWidth = 1f / m_scalefactor;
            m_canvas.DrawPath(path, paint);
        }

        /// <summary>
        /// Needs at least one point; every list built here has three or four. Each point is
        /// Y-flipped, and the path is closed back to the first point.
        /// </summary>
        private SKPath GetPath(IList<SKPoint> points)
        {
            SKPath path = new SKPath();
            path.MoveTo(Trans(points[0]));
            for (int i = 1; i < points.Count; i++)
            {
                path.LineTo(Trans(points[i]));
            }
            path.Close();
            return path;
        }

        private SKShader CreateGradientBrush(SKColor color1, SKColor color2, SKPoint point1, SKPoint point2)
        {
            SKColor[] colors = new SKColor[2] { color1, color2 };
            // Two stops spread from point1 to point2; Clamp keeps the end colors beyond them.
            return SKShader.CreateLinearGradient(point1, point2, colors, null, SKShaderTileMode.Clamp);
        }

        /// <summary>
        /// Two-point arrow: a single section from front to rear, with full-height fins at the rear
        /// point.
        /// </summary>
        protected void Draw2PtArrow()
        {
            PolygonPointList frontUpControlPoints = new PolygonPointList();
            PolygonPointList frontDownControlPoints = new PolygonPointList();
            PolygonPointList frontLeftControlPoints = new PolygonPointList();
            PolygonPointList frontRightControlPoints = new PolygonPointList();

            if (!m_frontReferencePoint.IsValid || !m_rearReferencePoint.IsValid)
                return;
            // Factor 1 gives the two-point arrow full-size fins.
            AddVerticalPoints(frontUpControlPoints, frontDownControlPoints, m_frontReferencePoint.GetPoint(), m_rearReferencePoint.GetPoint(), 1);
            AddHorizontalPoints(frontLeftControlPoints, frontRightControlPoints, m_frontReferencePoint.GetPoint(), m_rearReferencePoint.GetPoint(), 1);

            SKColor color1;
            SKColor color2;
            // Drift-free colors take precedence over steering-curve colors; the default uses
            // palette entries 0 and 2.
            if (m_navigationGraphicModelDto.WithoutDrift)
            {
                color1 = PririzoBrushesProvider.NavigationWithoutDrift[0];
                color2 = PririzoBrushesProvider.NavigationWithoutDrift[1];
            }
            else if (m_navigationGraphicModelDto.ToSteeringCurve)
            {
                color1 = PririzoBrushesProvider.ColorElvinexLogoOrange;
                color2 = PririzoBrushesProvider.ColorElvinexLogoOrangeDarkForGradients;
            }
            else
            {
                color1 = PririzoBrushesProvider.NavigationViewArrow2D[0];
                color2 = PririzoBrushesProvider.NavigationViewArrow2D[2];
            }
            // The gradient runs from the front point to the rear point, Y-flipped like the paths.
            using SKShader brush = CreateGradientBrush(color1, color2, Trans(m_frontReferencePoint.GetPoint()), Trans(m_rearReferencePoint.GetPoint()));

            List<PolygonPointList> pointsToDraw = new List<PolygonPointList>()
            {
                frontDownControlPoints, frontLeftControlPoints, frontUpControlPoints, frontRightControlPoints
            };
            // Sorting fixes the painting order, so polygons later in the list cover earlier ones
            // where they overlap.
            pointsToDraw.Sort(new PolygonPointList.PolygonPointListSorter(m_rearReferencePoint.GetPoint(), m_frontReferencePoint.GetPoint()));

            foreach (PolygonPointList polygon in pointsToDraw)
            {
                DrawPolygon(brush, polygon);
            }

            // The center line is drawn after the fins so it stays on top of them.
            m_canvas.DrawLine(Trans(m_frontReferencePoint.GetPoint()), Trans(m_rearReferencePoint.GetPoint()), m_pen);


        }

        /// <summary>
        /// Three-point arrow: a front section from front to middle with fins at the middle scaled
        /// by GetArrowFactor, then a back section from middle to rear.
        /// </summary>
        protected void Draw3PtArrow()
        {
            PolygonPointList frontUpControlPoints = new PolygonPointList();
            PolygonPointList backUpControlPoints = new PolygonPointList();
            PolygonPointList frontDownControlPoints = new PolygonPointList();
            PolygonPointList backDownControlPoints = new PolygonPointList();
            PolygonPointList frontLeftControlPoints = new PolygonPointList();
            PolygonPointList backLeftControlPoints = new PolygonPointList();
            PolygonPointList frontRightControlPoints = new PolygonPointList();
            PolygonPointList backRightControlPoints = new PolygonPointList();

            if (m_frontReferencePoint.IsValid && m_middleReferencePoint.IsValid && m_rearReferencePoint.IsValid)
            {
                // Only the fins at the middle use this factor; the rear fins always use the full
                // height.
                double arrowFactor = GetArrowFactor();
                AddVerticalPoints(frontUpControlPoints, frontDownControlPoints, m_frontReferencePoint.GetPoint(), m_middleReferencePoint.GetPoint(), arrowFactor);
                AddHorizontalPoints(frontLeftControlPoints, frontRightControlPoints, m_frontReferencePoint.GetPoint(), m_middleReferencePoint.GetPoint(), arrowFactor);

                // The back section uses four-point polygons that join the middle fins to full-size
                // rear fins.
                AddVerticalBackPoints(backUpControlPoints, backDownControlPoints, m_middleReferencePoint.GetPoint(), m_rearReferencePoint.GetPoint());
                AddHorizontalBackPoints(backLeftControlPoints, backRightControlPoints, m_middleReferencePoint.GetPoint(), m_rearReferencePoint.GetPoint());

                SKColor color1;
                SKColor color2;
                SKColor color3;
                SKColor color4;
                if (m_navigationGraphicModelDto.WithoutDrift)
                {
                    color1 = PririzoBrushesProvider.NavigationWithoutDrift[0];
                    color2 = PririzoBrushesProvider.NavigationWithoutDrift[0];
                    color3 = PririzoBrushesProvider.NavigationWithoutDrift[1];
                    color4 = PririzoBrushesProvider.NavigationWithoutDrift[0];
                }
                else if (m_navigationGraphicModelDto.ToSteeringCurve)
                {
                    color1 = PririzoBrushesProvider.ColorElvinexLogoOrange;
                    color2 = PririzoBrushesProvider.ColorElvinexLogoOrange;
                    color3 = PririzoBrushesProvider.ColorElvinexLogoOrangeDarkForGradients;
                    color4 = PririzoBrushesProvider.ColorElvinexLogoOrange;
                }
                else
                {
                    color1 = PririzoBrushesProvider.NavigationViewArrow2D[1];
                    color2 = PririzoBrushesProvider.NavigationViewArrow2D[0];
                    color3 = PririzoBrushesProvider.NavigationViewArrow2D[2];
                    color4 = PririzoBrushesProvider.NavigationViewArrow2D[0];
                }
                using SKShader frontBrush = CreateGradientBrush(color1, color2, Trans(m_middleReferencePoint.GetPoint()), Trans(m_frontReferencePoint.GetPoint()));

                using SKShader backBrush = CreateGradientBrush(color3, color4, Trans(m_rearReferencePoint.GetPoint()), Trans(m_middleReferencePoint.GetPoint()));

                List<PolygonPointList> pointsToDraw = new List<PolygonPointList>()
                {
                    frontUpControlPoints, frontLeftControlPoints, frontRightControlPoints, frontDownControlPoints
                };

                pointsToDraw.Sort(new PolygonPointList.PolygonPointListSorter(m_middleReferencePoint.GetPoint(), m_frontReferencePoint.GetPoint()));

                foreach (PolygonPointList polygon in pointsToDraw)
                {
                    DrawPolygon(frontBrush, polygon);
                }

                // The front section, including its center line, is finished before the back
                // section, so back polygons paint over it where they overlap.
                m_canvas.DrawLine(Trans(m_frontReferencePoint.GetPoint()), Trans(m_middleReferencePoint.GetPoint()), m_pen);

                List<PolygonPointList> pointsToDrawBack = new List<PolygonPointList>()
                {
                    backUpControlPoints, backLeftControlPoints, backRightControlPoints, backDownControlPoints
                };

                // Back polygons are sorted against the rear and middle points, as the front ones
                // were against the middle and front points.
                pointsToDrawBack.Sort(new PolygonPointList.PolygonPointListSorter(m_rearReferencePoint.GetPoint(), m_middleReferencePoint.GetPoint()));
                foreach (PolygonPointList polygon in pointsToDrawBack)
                {
                    DrawPolygon(backBrush, polygon);
                }
                m_canvas.DrawLine(Trans(m_middleReferencePoint.GetPoint()), Trans(m_rearReferencePoint.GetPoint()), m_pen);

            }
        }

        /// <summary>
        /// Ratio of the front-to-middle distance to the front-to-back distance; for example, front
        /// 10, middle 4 and back 2 give 6 / 8 = 0.75. A missing distance, a value IsValidNumber
        /// rejects, or a ratio above 1 yields 0.5.
        /// </summary>
        private double GetArrowFactor()
        {
            if (m_navigationGraphicModelDto.DistanceToCuttingEdgeBackPoint.HasValue)
            {
                if (m_navigationGraphicModelDto.DistanceToCuttingEdgeMiddlePoint.HasValue)
                {
                    if (m_navigationGraphicModelDto.DistanceToCuttingEdgeFrontPoint.HasValue)
                    {
                        // the circle point is placed on the middle point, there is a border between this one
                        double arrowFactor = Math.Abs(m_navigationGraphicModelDto.DistanceToCuttingEdgeFrontPoint!.Value - m_navigationGraphicModelDto.DistanceToCuttingEdgeMiddlePoint!.Value) /
                                             Math.Abs(m_navigationGraphicModelDto.DistanceToCuttingEdgeFrontPoint!.Value - m_navigationGraphicModelDto.DistanceToCuttingEdgeBackPoint!.Value);
                        if (!arrowFactor.IsValidNumber() || arrowFactor > 1)
                        {
                            return 0.5;
                        }
                        else
                        {
                            return arrowFactor;
                        }
                    }
                }
            }
            return 0.5;
        }

        /// <summary>
        /// Builds two triangles, start, fin tip, end, with one tip above end and one below before
        /// rotation. Each fin is arrowHeight × arrowFactorEnd long and rotated about end;
        /// RepresentingPoint is set to the fin tip.
        /// </summary>
        private void AddVerticalPoints(PolygonPointList upperPoints, PolygonPointList lowerPoints, SKPoint start, SKPoint end, double arrowFactorEnd)
        {
            double arrowHeight = GetArrowHeight();

            SKPoint endUpPoint = new SKPoint(end.X, (float)(end.Y + arrowHeight * arrowFactorEnd));
            SKPoint endDownPoint = new SKPoint(end.X, (float)(end.Y - arrowHeight * arrowFactorEnd));

            endUpPoint = Rotate(endUpPoint, end);
            endDownPoint = Rotate(endDownPoint, end);

            lowerPoints.Add(start);
            lowerPoints.Add(endDownPoint);
            lowerPoints.Add(end);
            lowerPoints.RepresentingPoint = endDownPoint;

            upperPoints.Add(start);
            upperPoints.Add(endUpPoint);
            upperPoints.Add(end);
            upperPoints.RepresentingPoint = endUpPoint;
        }

        /// <summary>
        /// Same construction as AddVerticalPoints, but the fin tips are offset along X, to the left
        /// and right of end.
        /// </summary>
        private void AddHorizontalPoints(PolygonPointList leftPoints, PolygonPointList rightPoints, SKPoint start, SKPoint end, double arrowFactorEnd)
        {
            double arrowHeight = GetArrowHeight();

            SKPoint leftPoint = new SKPoint((float)(end.X - arrowHeight * arrowFactorEnd), end.Y);
            SKPoint rightPoint = new SKPoint((float)(end.X + arrowHeight * arrowFactorEnd), end.Y);

            leftPoint = Rotate(leftPoint, end);
            rightPoint = Rotate(rightPoint, end);

            leftPoints.Add(start);
            leftPoints.Add(leftPoint);
            leftPoints.Add(end);
            leftPoints.RepresentingPoint = leftPoint;

            rightPoints.Add(start);
            rightPoints.Add(rightPoint);
            rightPoints.Add(end);
            rightPoints.RepresentingPoint = rightPoint;
        }

        /// <summary>
        /// Builds quadrilaterals middle, middle fin, rear fin, end. The middle fins use
        /// GetArrowFactor so they match the front section's fins at the middle, while the rear fins
        /// use the full height; for example, height 35 and factor 0.5 give a 17.5 middle fin and a
        /// 35 rear fin.
        /// </summary>
        private void AddVerticalBackPoints(PolygonPointList upperPoints, PolygonPointList lowerPoints, SKPoint middle, SKPoint end)
        {
            double arrowHeight = GetArrowHeight();
            double arrowFactorMiddle = GetArrowFactor();

            SKPoint middleUpPoint = new SKPoint(middle.X, (float)(middle.Y + arrowHeight * arrowFactorMiddle));
            SKPoint middleDownPoint = new SKPoint(middle.X, (float)(middle.Y - arrowHeight * arrowFactorMiddle));

            SKPoint endUpPoint = new SKPoint(end.X, (float)(end.Y + arrowHeight));
            SKPoint endDownPoint = new SKPoint(end.X, (float)(end.Y - arrowHeight));

            middleUpPoint = Rotate(middleUpPoint, middle);
            middleDownPoint = Rotate(middleDownPoint, middle);

            endUpPoint = Rotate(endUpPoint, end);
            endDownPoint = Rotate(endDownPoint, end);


            lowerPoints.Add(middle);
            lowerPoints.Add(middleDownPoint);
            lowerPoints.Add(endDownPoint);
            lowerPoints.Add(end);
            lowerPoints.RepresentingPoint = middleDownPoint;

            upperPoints.Add(middle);
            upperPoints.Add(middleUpPoint);
            upperPoints.Add(endUpPoint);
            upperPoints.Add(end);
            upperPoints.RepresentingPoint = middleUpPoint;
        }

        private void AddHorizontalBackPoints(PolygonPointList leftPoints, PolygonPointList rightPoints, SKPoint middle, SKPoint end)
        {
            double arrowHeight = GetArrowHeight();
            double arrowFactorMiddle = GetArrowFactor();

            SKPoint middleLeftPoint = new SKPoint((float)(middle.X - arrowHeight * arrowFactorMiddle), middle.Y);
            SKPoint middleRightPoint = new SKPoint((float)(middle.X + arrowHeight * arrowFactorMiddle), middle.Y);
            SKPoint endLeftPoint = new SKPoint((float)(end.X - arrowHeight), end.Y);
            SKPoint endRightPoint = new SKPoint((float)(end.X + arrowHeight), end.Y);

            middleLeftPoint = Rotate(middleLeftPoint, middle);
            middleRightPoint = Rotate(middleRightPoint, middle);
            endLeftPoint = Rotate(endLeftPoint, end);
            endRightPoint = Rotate(endRightPoint, end);


            leftPoints.Add(middle);
            leftPoints.Add(middleLeftPoint);
            leftPoints.Add(endLeftPoint);
            leftPoints.Add(end);
            leftPoints.RepresentingPoint = middleLeftPoint;

            rightPoints.Add(middle);
            rightPoints.Add(middleRightPoint);
            rightPoints.Add(endRightPoint);
            rightPoints.Add(end);
            rightPoints.RepresentingPoint = middleRightPoint;
        }

        private SKPoint Rotate(SKPoint point, SKPoint origin)
        {
            // The angle is the roll times the configured maximum, negated because of the later Y
            // flip, and limited to ±3.14 radians (about ±180°).
            double angleRadians = -m_rotationAngle * m_rotationAngleSuperelevation;
            if (angleRadians > m_rotationAngleMax)
                angleRadians = m_rotationAngleMax;
            else if (angleRadians < -m_rotationAngleMax)
                angleRadians = -m_rotationAngleMax;
            // Standard 2D rotation about origin; for example, a roll of -0.5 with multiplier 1
            // gives 0.5 rad and turns a point 10 above origin to about (-4.79, 8.78).
            float relativeX = point.X - origin.X;
            float relativeY = point.Y - origin.Y;

            double sin = Math.Sin(angleRadians);
            double cos = Math.Cos(angleRadians);
            double x = relativeX * cos - relativeY * sin;
            double y = relativeX * sin + relativeY * cos;
            return new SKPoint((float)x + origin.X, (float)y + origin.Y);
        }

        /// <summary>
        /// Fin length is 0.35 × 0.4 = 0.14 of the smaller surface side divided by the draw scale;
        /// for example, 500 pixels at scale 2 give 35 units. It relies on Draw having stored that
        /// scale.
        /// </summary>
        private double GetArrowHeight()
        {
            int visualBound = Math.Min(m_graphics.Size.Height, m_graphics.Size.Width);

            return m_arrowSize * (1 / m_scalefactor) * visualBound * 0.4f;
        }

        /// <summary>
        /// The front point has no margin. The rear point gets half its cross-hair size as margin on
        /// both axes and WindowMarginFactor 0. Invalid points are left out, so the list can be
        /// empty.
        /// </summary>
        private IList<MaxValueContainer> GetMaxXYTwoPoints()
        {
            List<MaxValueContainer> result = new List<MaxValueContainer>();
            if (m_frontReferencePoint.IsValid)
            {
                result.Add(new MaxValueContainer() { X = m_frontReferencePoint.Point.X, Y = m_frontReferencePoint.Point.Y, MarginX = 0, MarginY = 0 });
            }
            if (m_rearReferencePoint.IsValid)
            {
                result.Add(new MaxValueContainer() { X = m_rearReferencePoint.Point.X, Y = m_rearReferencePoint.Point.Y, MarginX = 0.5 * m_rearReferencePoint.Size, MarginY = 0.5 * m_rearReferencePoint.Size, WindowMarginFactor = 0 });
            }

            return result;
        }

        /// <summary>
        /// ThreePoint and DoubleShield get a middle item; every other type gets only front and
        /// rear, which leaves m_middleReferencePoint null. Draw and GetMaxXY touch it only for
        /// ThreePoint.
        /// </summary>
        private void CreateCrossHairItems()
        {
            m_machineType = (NavigationUiMachineType)m_navigationGraphicModelDto.MachineType;

            if (m_machineType == NavigationUiMachineType.ThreePoint || m_machineType == NavigationUiMachineType.DoubleShield)   //3-pt
            {
                CreateThreePointCrosHairItems();
            }
            else  //TBM || Others
            {
                CreateTwoPointCrosHairItems();
            }
        }

        /// <summary>
        /// Like the two-point version, plus the middle point with a margin of a quarter of its
        /// size.
        /// </summary>
        private IList<MaxValueContainer> GetMaxXYThreePoints()
        {
            List<MaxValueContainer> result = new List<MaxValueContainer>();
            if (m_frontReferencePoint.IsValid)
            {
                result.Add(new MaxValueContainer() { X = m_frontReferencePoint.Point.X, Y = m_frontReferencePoint.Point.Y, MarginX = 0, MarginY = 0 });
            }
            if (m_middleReferencePoint.IsValid)
            {
                result.Add(new MaxValueContainer() { X = m_middleReferencePoint.Point.X, Y = m_middleReferencePoint.Point.Y, MarginX = 0.5 * m_middleReferencePoint.Size * 0.5, MarginY = 0.5 * m_middleReferencePoint.Size * 0.5, WindowMarginFactor = 0 });
            }
            if (m_rearReferencePoint.IsValid)
            {
                result.Add(new MaxValueContainer() { X = m_rearReferencePoint.Point.X, Y = m_rearReferencePoint.Point.Y, MarginX = 0.5 * m_rearReferencePoint.Size, MarginY = 0.5 * m_rearReferencePoint.Size, WindowMarginFactor = 0 });
            }

            return result;
        }

        private void CreateThreePointCrosHairItems()
        {
            // The second argument differs by role: front 0.05, middle 0.1 and rear 0.2 here,
            // against 0.1 for the front in the two-point setup.
            m_frontReferencePoint = new LayerCrossHairsItem(m_navigationGraphicModelDto.FrontReferencePoint, 0.05);

            m_middleReferencePoint = new LayerCrossHairsItem(m_navigationGraphicModelDto.MiddleReferencePoint, 0.1);

            m_rearReferencePoint = new LayerCrossHairsItem(m_navigationGraphicModelDto.BackReferencePoint, 0.2);
        }

        private void CreateTwoPointCrosHairItems()
        {
            m_frontReferencePoint = new LayerCrossHairsItem(m_navigationGraphicModelDto.FrontReferencePoint, 0.1);
            m_rearReferencePoint = new LayerCrossHairsItem(m_navigationGraphicModelDto.BackReferencePoint, 0.2);
        }
    }
}
