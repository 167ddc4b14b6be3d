namespace CyveLia.Views.Pririzo.DirectionControlWizard;

public partial class DirectionControlWizardPage2 : ContentView
{
    public DirectionControlWizardPage2()
    {
        // Loads the XAML, which sets the BindingContext from the Locator resource.
        InitializeComponent();
    }
}
