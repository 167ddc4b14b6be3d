/*
 * Repaints the view's three canvases whenever its view model raises its redraw event.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using CyveLia.ViewModels.Pririzo.PositionView;

namespace CyveLia.Views.Pririzo.PositionView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PositionViewPage : ContentView
    {
        public PositionViewPage()
        {
            // Loads the XAML first, so the binding context cast on the next line and the canvas
            // fields are available.
            InitializeComponent();
            ((PositionViewPageVM)BindingContext).PaintSurfaceRedraw += PositionViewPagePaintSurfaceRedraw;
        }

        /// <summary>
        /// Invoked by the view model's redraw event.
        /// </summary>
        private void PositionViewPagePaintSurfaceRedraw()
        {
            CanvasNavigation.InvalidateSurface();
            CanvasHorizontalTendency.InvalidateSurface();
            CanvasVerticalTendency.InvalidateSurface();
        }
    }
}
