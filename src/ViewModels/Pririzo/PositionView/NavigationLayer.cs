/*
 * Base for the layers drawn in OnPainting. By default a layer takes no part in scaling, draws
 * nothing, ignores rotation updates and reports rotation as enabled. TransPoint negates y because
 * the canvas y axis points down.
 */
using System.Collections.Generic;
using SkiaSharp;

namespace CyveLia.ViewModels.Pririzo.PositionView
{
    public class NavigationLayer(PositionViewPageVM parentVM, Graphics graphics)
    {
        protected readonly Graphics m_graphics = graphics;
        public PositionViewPageVM PositionPageParent { get; set; } = parentVM;

        public virtual IList<MaxValueContainer> GetMaxXY()
        {
            // Only read by GetScale when a subclass overrides UsedForScaling to return true.
            return [new() { X = 0, Y = 0, MarginX = 0, MarginY = 0 }];
        }

        public virtual bool UsedForScaling()
        {
            return false;
        }

        public virtual void Draw(float scale)
        {
        }

        public virtual void UpdateRotationAngle(double rotationAngle)
        {
        }

        public SKPoint TransPoint(float x, float y)
        {
            return new SKPoint(x, -y);
        }

        public virtual bool IsRotationEnabled()
        {
            return true;
        }
    }
}
