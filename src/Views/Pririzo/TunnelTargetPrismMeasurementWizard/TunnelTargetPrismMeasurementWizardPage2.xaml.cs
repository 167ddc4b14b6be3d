namespace CyveLia.Views.Pririzo.TunnelTargetPrismMeasurementWizard;

public partial class TunnelTargetPrismMeasurementWizardPage2 : ContentView
{
    /// <summary>
    /// The XAML sets the binding context from the Locator's page view model.
    /// </summary>
    public TunnelTargetPrismMeasurementWizardPage2()
    {
        InitializeComponent();
    }
}
