/*
 * Whenever the view is resized, picks a column count for its flow list and sets row height so
 * cells come out roughly square.
 */
using DLToolkit.Maui.Controls.FlowListView;

namespace CyveLia.Views.App;

public partial class LandingPage : ContentView
{
    readonly int m_paddingAndMargin = 20;
    public LandingPage()
    {
        InitializeComponent();
    }

    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);

        // Landscape or near-square sizes (width/height between 0.9 and 1.1) get 3 columns; for
        // example, 400×800 has a ratio of 0.5, so it gets 2.
        TbmListFlowListView.FlowColumnCount = width > height || width / height > 0.9 && width / height < 1.1 ? 3 : 2;

        // Row height is the column width minus the padding allowance, e.g. 600 / 3 − 20 = 180.
        TbmListFlowListView.RowHeight = (int)(width / TbmListFlowListView.FlowColumnCount) - m_paddingAndMargin;
    }
}
