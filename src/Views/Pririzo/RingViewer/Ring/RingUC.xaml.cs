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

    private RingUCVM m_ringUcVM;

    /// <summary>
    /// Casts without a null check, so the binding context must be a RingUCVM; each context change
    /// unsubscribes from the previous one and subscribes to the new one.
    /// </summary>
    private void OnBindingContextChanged(object? sender, EventArgs e)
    {
	    if (m_ringUcVM != null) m_ringUcVM.PaintSurfaceRedraw -= OnPaintSurfaceRedraw;
	    m_ringUcVM = (RingUCVM) BindingContext;
	    m_ringUcVM.PaintSurfaceRedraw += OnPaintSurfaceRedraw;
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
