/*
 * Holds a fixed palette of SkiaSharp colours and maps them to named drawing roles for arrows,
 * fonts, grids and ring-build views. Private base colours are defined once, and the public role
 * fields and arrays read them, so changing a base colour changes every role built from it. Each
 * colour is red, green, blue, alpha, where alpha 255 is fully opaque.
 */
namespace CyveLia.Resources.Styles
{
    using SkiaSharp;

    public static class PririzoBrushesProvider
    {
        #region "Colors sorted by Hex"
        /// <summary>
        /// Static initializers run in text order, so the base colours must stay above the arrays
        /// and role fields that read them. If they were moved below, those fields would get
        /// default(SKColor), which is transparent black.
        /// </summary>
        private static readonly SKColor ColorBlack = new SKColor(0, 0, 0, 255);

        private static readonly SKColor ColorGreenArrow1 = new SKColor(15, 176, 19, 200);
        private static readonly SKColor ColorGreenArrow2 = new SKColor(28, 255, 100, 200);

        public static readonly SKColor ColorScaleBlue03 = new SKColor(171, 180, 185, 255);
        private static readonly SKColor ColorScaleBlue16Semitransparent = new SKColor(136, 165, 183, 240);
        private static readonly SKColor ColorScaleBlue17Semitransparent = new SKColor(113, 144, 149, 240);
        private static readonly SKColor ColorScaleBlue18Semitransparent = new SKColor(83, 102, 114, 240);

        private static readonly SKColor ColorGray100 = new SKColor(100, 100, 100, 255);
        private static readonly SKColor ColorGray180 = new SKColor(180, 180, 180, 255);
        private static readonly SKColor ColorGray200 = new SKColor(200, 200, 200, 255);
        private static readonly SKColor ColorGray220 = new SKColor(220, 220, 220, 255);
        private static readonly SKColor ColorGray245 = new SKColor(245, 245, 245, 255);

        private static readonly SKColor ColorWhite = new SKColor(255, 255, 255, 255);

        public static readonly SKColor ColorElvinexLogoOrangeDarkForGradients = new SKColor(242, 166, 4, 255);
        public static readonly SKColor ColorElvinexLogoOrange = new SKColor(255, 176, 5, 255);
        #endregion

        public static readonly SKColor[] NavigationWithoutDrift =
        {
            ColorGreenArrow1,
            ColorGreenArrow2,
        };

        /// <summary>
        /// These are three blues at alpha 240, then opaque black. readonly fixes only the array
        /// reference, so a write to an element would change the shared colour for every user of the
        /// array.
        /// </summary>
        public static readonly SKColor[] NavigationViewArrow2D =
        {
            ColorScaleBlue16Semitransparent,
            ColorScaleBlue17Semitransparent,
            ColorScaleBlue18Semitransparent,
            ColorBlack
        };

        public static readonly SKColor DataGridBackgroundColor = ColorWhite;
        public static readonly SKColor StandardFontColor = ColorBlack;
        public static readonly SKColor StandardFontDisabledLegacyColor = ColorGray180;

        /// <summary>
        /// Several roles share one base colour. For example, both arrow roles here resolve to gray
        /// 100,100,100 with alpha 255.
        /// </summary>
        public static readonly SKColor RingBuild100PercentArrow = ColorGray100;
        public static readonly SKColor RingBuildWeightArrow = ColorGray100;

        public static readonly SKColor RingBuildListReferenceRingBackgroundColor = ColorGray180;
        public static readonly SKColor RingBuildListFirstNextRingBackgroundColor = ColorElvinexLogoOrange;
        public static readonly SKColor RingBuildListInsideMachineBackgroundColor = ColorGray220;

        public static readonly SKColor RingBuildSegmentBackgroundNormal = ColorGray200;
        public static readonly SKColor RingBuildDrawingBackground = ColorWhite;
        public static readonly SKColor RingBuildListRingSequenceNotAllowedBackground = ColorGray245;
    }
}
