namespace CyveLia.Views.Pririzo.SegmentReferencePrismMeasurementWizard;

public partial class SegmentReferencePrismMeasurementWizardPage2 : ContentView
{
    /// <summary>
    /// The XAML sets the binding context from the Locator's page view model.
    /// </summary>
    public SegmentReferencePrismMeasurementWizardPage2()
    {
        InitializeComponent();
    }
}
