using CyveLia.ViewModels;
using CyveLia.ViewModels.Pririzo.RingViewer.Ring;
using SkiaSharp.Views.Maui.Controls;


namespace CyveLia.Views.Pririzo.RingViewer.Ring;


public partial class RingUC : Grid
{
	public RingUC()
	{
        InitializeComponent();

	    BindingContextChanged += OnBindingContextChanged;
    }

    /// <summary>
    /// Casts without a null check, so the binding context must be a RingUCVM; each context change
    /// subscribes again and never unsubscribes the previous one.
    /// </summary>
    private void OnBindingContextChanged(object? sender, EventArgs e)
    {
	    ((RingUCVM) BindingContext).PaintSurfaceRedraw += OnPaintSurfaceRedraw;
    }

    private void OnPaintSurfaceRedraw()
    {
        // Only queues a repaint; drawing happens in the paint-surface command.
        CanvasView.InvalidateSurface();
    }

    private void CanvasView_OnSizeChanged(object sender, EventArgs e)
    {
        ((RingUCVM)BindingContext).SetSize(this.Width);

    }
}
