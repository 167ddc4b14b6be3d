/*
 * State snapshot for the position view, filled by PositionViewPageVM.Handle from the GetState
 * broadcast with Newtonsoft's ToObject, so properties take their values from matching JSON keys.
 * The page reads MachineType, the tendency models and ElapsedTimeText directly. Each paint
 * rebuilds the drawing layers from this object.
 */
using System;
using System.Collections.Generic;
using CyveLia.Models;

namespace CyveLia.ViewModels.Pririzo.PositionView
{
    public class NavigationGraphicModelDto
    {
        public SimplePoint3D BackReferencePoint { get; set; }
        public SimplePoint3D FrontReferencePoint { get; set; }
        public SimplePoint3D MiddleReferencePoint { get; set; }
        public IList<SimplePoint2D> AlignmentPreviewPoints { get; set; }
        /// <summary>
        /// Given in model units; LayerToleranceCircle multiplies it by the current X scale.
        /// </summary>
        public double ToleranceCircleRadius { get; set; }
        /// <summary>
        /// LayerRollBar clamps this to ±MaxRotationAngle and maps that range onto its 45°
        /// half-band; OnPainting also passes it to every layer before drawing.
        /// </summary>
        public double RotationAngle { get; set; }
        public double MaxRotationAngle { get; set; }
        /// <summary>
        /// Drawn as the axis unit label text.
        /// </summary>
        public String NumberFormattingAxis { get; set; }
        public bool IsNumberFormatMetric { get; set; }
        public bool ShowArrowWithoutRoll { get; set; }
        public bool ShowRollbar { get; set; }
        public bool ShowStabilizer { get; set; }
        public bool ShowNorthArrow { get; set; }
        public double? GridBearing { get; set; }
        public bool ShowArrow { get; set; }
        public bool ShowCrossHairs { get; set; }
        public bool ShowColoredPoints { get; set; }
        public bool ShowToleranceCircle { get; set; }
        public int AlignmentPreviewType { get; set; }
        /// <summary>
        /// Compared with NavigationUiMachineType.ThreePoint to set the page's IsThreePoint.
        /// </summary>
        public int MachineType { get; set; }//0 = 2point, 1 = 3point
        public double GraphicRotation { get; set; }
        /// <summary>
        /// Minimum axis length in model units; each paint starts from it, and GetAxisLength
        /// multiplies it by a stepped factor.
        /// </summary>
        public double MinScaleFactor { get; set; }
        public bool ToSteeringCurve { get; set; }
        public double? DistanceToCuttingEdgeFrontPoint { get; set; }
        public double? DistanceToCuttingEdgeMiddlePoint { get; set; }
        public double? DistanceToCuttingEdgeBackPoint { get; set; }
        public bool WithoutDrift { get; set; }
        public double AxisConversionRate { get; set; }
        /// <summary>
        /// Its ValueText and NumberFormatting form HorizontalTendencyTitle, and the object also
        /// feeds the horizontal tendency bar.
        /// </summary>
        public TendencyBarModelDto TendencyHorizontalDataModel { get; set; }
        public TendencyBarModelDto TendencyVerticalDataModel { get; set; }

        public DeviationDataModelDto DeviationData { get; set; }

        public AdvanceNumberDataModelDto AdvanceNumberDataModel { get; set; }

        public PositionBoxModelDto PositionBoxModel { get; set; }

        public string PitchValue { get; set; }
        public string PitchUnit { get; set; }
        public string RollValue { get; set; }
        public string RollUnit { get; set; }

        public TimeSpan ElapsedTime { get; set; }
        /// <summary>
        /// Exposed to the view through PositionViewPageVM.ElapsedTime.
        /// </summary>
        public string ElapsedTimeText { get; set; }
    }
}
