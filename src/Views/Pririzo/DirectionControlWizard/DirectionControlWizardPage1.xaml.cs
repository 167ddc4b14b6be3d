namespace CyveLia.Views.Pririzo.DirectionControlWizard;

public partial class DirectionControlWizardPage1 : ContentView
{
    public DirectionControlWizardPage1()
    {
        // Loads the XAML, which sets the BindingContext from the Locator resource.
        InitializeComponent();
    }
}
