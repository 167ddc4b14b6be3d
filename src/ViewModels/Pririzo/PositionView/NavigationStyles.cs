/*
 * Holds the shared orange used by the roll bar fill and the tolerance circle outline.
 */
using SkiaSharp;

namespace CyveLia.ViewModels.Pririzo.PositionView
{
    public class NavigationStyles
    {
        public NavigationStyles()
        {
        }

        public static readonly SKColor ColorVmtlogoOrange = new(255, 176, 5, 255);
    }
}
