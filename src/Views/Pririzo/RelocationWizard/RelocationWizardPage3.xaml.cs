using Microsoft.Maui.Controls;

namespace CyveLia.Views.Pririzo.RelocationWizard;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class RelocationWizardPage3 : ContentView
{
	/// <summary>
	/// Keeps no state and does no work beyond building its layout, so each wizard step instance can
	/// be created cheaply and reused.
	/// </summary>
	public RelocationWizardPage3()
	{
		// Builds the controls in code; the layout lives in RelocationWizardPage3.Layout.cs.
		InitializeComponent();
	}
}
