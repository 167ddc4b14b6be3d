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

        internal object LoadDataTemplate()
        {
            var pointIdLabel = new Label
            {
                FontSize = (OnIdiom<double>)root.FindResource("DefaultFontSize"),
                VerticalTextAlignment = TextAlignment.Center
            };
            pointIdLabel.SetBinding(Label.TextProperty, "PointID");
            return new Frame
            {
                BackgroundColor = Colors.Gainsboro,
                Padding = new Thickness(8, 0, 0, 0),
                Content = pointIdLabel
            };
        }
    }

    /// <summary>
    /// Prism type cell.
    /// </summary>
    private sealed class PrismTypeCellTemplate
    {
        internal SegmentReferencePrismMeasurementWizardPage1 root;

        internal object LoadDataTemplate()
        {
            var prismTypeLabel = new Label
            {
                FontSize = (OnIdiom<double>)root.FindResource("DefaultFontSize"),
                VerticalTextAlignment = TextAlignment.Center
            };
            prismTypeLabel.SetBinding(Label.TextProperty, "PrismType");
            return prismTypeLabel;
        }
    }

    /// <summary>
    /// Ring number cell.
    /// </summary>
    private sealed class RingNumberCellTemplate
    {
        internal SegmentReferencePrismMeasurementWizardPage1 root;

        internal object LoadDataTemplate()
        {
            var ringNumberLabel = new Label
            {
                FontSize = (OnIdiom<double>)root.FindResource("DefaultFontSize"),
                VerticalTextAlignment = TextAlignment.Center
            };
            ringNumberLabel.SetBinding(Label.TextProperty, "RingNumber");
            return ringNumberLabel;
        }
    }

    /// <summary>
    /// Use cell: a centred switch for the row's IsToBeMeasured, whose change the view model sends to
    /// the server.
    /// </summary>
    private sealed class UseCellTemplate
    {
        internal SegmentReferencePrismMeasurementWizardPage1 root;

        internal object LoadDataTemplate()
        {
            var useSwitch = new Switch { HorizontalOptions = LayoutOptions.Center };
            useSwitch.SetBinding(Switch.IsToggledProperty, "IsToBeMeasured");
            return useSwitch;
        }
    }
}
