using Maui.DataGrid;

namespace CyveLia.Views.Pririzo.SegmentReferencePrismMeasurementWizard;

public partial class SegmentReferencePrismMeasurementWizardPage1 : ContentView
{
    /// <summary>
    /// The page is built in code, and its binding context comes from the Locator resource.
    /// </summary>
    public SegmentReferencePrismMeasurementWizardPage1()
    {
        InitializeComponent();
    }

    private DataGrid BacksightPrisms;

    /// <summary>
    /// Point ID cell: the row's PointID on a grey frame.
    /// </summary>
    private sealed class PointIdCellTemplate
    {
        internal SegmentReferencePrismMeasurementWizardPage1 root;

        internal object LoadDataTemplate() => PrismGridCells.PointId((OnIdiom<double>)root.FindResource("DefaultFontSize"), "PointID");
    }

    /// <summary>
    /// Prism type cell.
    /// </summary>
    private sealed class PrismTypeCellTemplate
    {
        internal SegmentReferencePrismMeasurementWizardPage1 root;

        internal object LoadDataTemplate() => PrismGridCells.Text((OnIdiom<double>)root.FindResource("DefaultFontSize"), "PrismType");
    }

    /// <summary>
    /// Ring number cell.
    /// </summary>
    private sealed class RingNumberCellTemplate
    {
        internal SegmentReferencePrismMeasurementWizardPage1 root;

        internal object LoadDataTemplate() => PrismGridCells.Text((OnIdiom<double>)root.FindResource("DefaultFontSize"), "RingNumber");
    }

    /// <summary>
    /// Use cell: a centred switch for the row's IsToBeMeasured, whose change the view model sends to
    /// the server.
    /// </summary>
    private sealed class UseCellTemplate
    {
        internal SegmentReferencePrismMeasurementWizardPage1 root;

        internal object LoadDataTemplate() => PrismGridCells.Toggle("IsToBeMeasured");
    }
}
