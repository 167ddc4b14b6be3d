namespace CyveLia.Views.Pririzo.RelocationWizard;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class RelocationWizardPage1 : ContentView
{
	/// <summary>
	/// Code-behind only builds the layout in code; its behaviour lives in the bound view model.
	/// </summary>
	public RelocationWizardPage1()
	{
        InitializeComponent();
    }
}
