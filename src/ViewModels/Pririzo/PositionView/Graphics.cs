using CyveLia.Extensions;
using CyveLia.Models;
using CyveLia.ViewModels.Pririzo;
using System;

namespace CyveLia.ViewModels.Pririzo.PositionView
{
    /// <summary>
    ///   Holds the size and the scaling of the drawing surface
    /// </summary>
    public class Graphics
    {
        public static readonly double ScaleMin = 0.0004;
        public static readonly double ScaleMax = 1000000;
        private static readonly double Epsilon = 0.0000001;

        private readonly double m_minScaleX;
        private readonly double m_maxScaleX;
        private readonly double m_minScaleY;
        private readonly double m_maxScaleY;

        /// <summary>
        ///   Current size of the drawing surface
        /// </summary>
        public SkiaSharp.SKSizeI Size { get; private set; }

        /// <summary>
        ///   Reciprocal scaling so that it can be applied to not scalable elements like texts or bitmaps/images which are then not scaled at all but compensated by this reciprocal factors.
        /// </summary>
        public Scales ScaleInverse => new Scales(1d / Scales.ScaleX, 1d / Scales.ScaleY);

        /// <summary>
        ///   Current scaling of the drawing surface
        /// </summary>
        public Scales Scales { get; private set; } = new Scales(1, 1);

        private readonly bool m_ensureSameScalesBothAxis = true;

        /// <summary>
        /// The limits are ordered with Min/Max so a swapped pair of constants still yields a valid
        /// range, and the default 1:1 scale is clamped straight away.
        /// </summary>
        public Graphics()
        {
            m_minScaleX = Math.Min(ScaleMin, ScaleMax);
            m_maxScaleX = Math.Max(ScaleMin, ScaleMax);

            m_minScaleY = Math.Min(ScaleMin, ScaleMax);
            m_maxScaleY = Math.Max(ScaleMin, ScaleMax);

            Scales = EnsureScaleWithinLimits(Scales);
        }


        /// <summary>
        /// The incoming scale is clamped and equalised before it is stored; the center point is
        /// accepted but does not affect the result.
        /// </summary>
        public void ChangeScaleAndCenter(Scales scale, SimplePoint2D centerPoint)
        {
            var newScale = EnsureScaleWithinLimits(scale);

            InternalSetAndNotifyBoundingBoxAndScale(newScale);
        }

        public void SetSize(SkiaSharp.SKSizeI newSize, bool zoomToFit = false)
        {
            // Size is replaced when it changes, when zoom-to-fit is requested, or when a real size
            // replaces the initial zero size; the zoomToFit value is not otherwise
            // used here.
            if (Size != newSize || zoomToFit || Size == new SkiaSharp.SKSizeI(0, 0) && newSize != new SkiaSharp.SKSizeI(0, 0))
                Size = newSize;
        }

        private Scales EnsureScaleWithinLimits(Scales scales)
        {
            // Each axis is clamped into [ScaleMin, ScaleMax] first; for example 0.0001 becomes
            // 0.0004 and 2000000 becomes 1000000.
            var result = new Scales(Math.Max(Math.Min(scales.ScaleX, m_maxScaleX), m_minScaleX), Math.Max(Math.Min(scales.ScaleY, m_maxScaleY), m_minScaleY));

            // Both axes then take the smaller clamped value, so (2, 5) becomes (2, 2) and the
            // drawing never stretches on one axis.
            if (m_ensureSameScalesBothAxis)
            {
                //by unequal values non linear scales are possible, that's obviously not intended..
                double smallestScale = Math.Min(result.ScaleX, result.ScaleY);
                result = new Scales(smallestScale, smallestScale);
            }

            return result;
        }

        protected void InternalSetAndNotifyBoundingBoxAndScale(Scales scales)
        {
#pragma warning disable CA1406
            // The scale is assigned only when an axis differs by more than Epsilon, so tiny
            // floating-point jitter keeps the current value.
            if (!scales.ScaleX.EqualsEpsilon(Scales.ScaleX, Epsilon, false) || !scales.ScaleY.EqualsEpsilon(Scales.ScaleY, Epsilon, false))
                Scales = scales;
#pragma warning restore CA1406
        }
    }
}
