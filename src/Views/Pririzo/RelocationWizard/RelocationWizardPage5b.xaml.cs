namespace CyveLia.Views.Pririzo.RelocationWizard;

public partial class RelocationWizardPage5b : global::Microsoft.Maui.Controls.ContentView
{
    /// <summary>
    /// Binding context comes from the XAML Locator resource, not set here.
    /// </summary>
    public RelocationWizardPage5b()
    {
        // Must run first: builds the joystick and wizard buttons from the XAML.
        this.InitializeComponent();
    }
}
