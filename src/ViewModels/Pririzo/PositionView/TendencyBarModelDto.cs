/*
 * Data for one tendency bar, carried inside NavigationGraphicModelDto as the horizontal and
 * vertical models. PositionViewPageVM joins ValueText and NumberFormatting into the bar title and
 * hands the whole object to CreateTendencyBar. The nullable numbers stay null when the payload
 * leaves them out, and each Rendered string sits beside its numeric counterpart.
 */
namespace CyveLia.ViewModels.Pririzo.PositionView
{
    public class TendencyBarModelDto
    {
        public string ValueText { get; set; }
        public int MachineType { get; set; }//0 = 2point, 1 = 3point
        public string NumberFormatting { get; set; }
        public double? Offset1 { get; set; }
        public double? Offset2 { get; set; }
        public double? OffsetMiddle { get; set; }
        public double? OffsetMiddleBack { get; set; }
        public double? OffsetPredictedPoint { get; set; }
        public double? TendencyFront { get; set; }
        public string TendencyFrontRendered { get; set; }
        public double? TendencyBack { get; set; }
        public string TendencyBackRendered { get; set; }
        public double? PredictedPointCurrPosX { get; set; }
        public double? FrontCurrPosX { get; set; }
        public double? MiddleCurrPosX { get; set; }
        public double? MiddleBackCurrPosX { get; set; }
        public double? BackCurrPosX { get; set; }
        public bool ShowPredictedPoint { get; set; }
        public bool ToSteeringCurve { get; set; }
        public int GyroState { get; set; }
    }
}
