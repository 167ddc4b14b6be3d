/*
 * Extent that a layer reports for scaling; GetScale reads only X and Y, as absolute values.
 */
namespace CyveLia.ViewModels.Pririzo.PositionView
{
    public class MaxValueContainer
    {
        public double X;
        public double Y;
        public double MarginX;
        public double MarginY;
        public double WindowMarginFactor;
        public MaxValueContainer()
        {
            WindowMarginFactor = 1.0;
        }
    }
}
