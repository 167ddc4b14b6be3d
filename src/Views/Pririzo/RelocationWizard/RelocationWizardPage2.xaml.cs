using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace CyveLia.Views.Pririzo.RelocationWizard
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RelocationWizardPage2 : ContentView
	{
		public RelocationWizardPage2()
		{
			// Compiled XAML also sets the binding context from the Locator's page view model.
			InitializeComponent();
		}
	}
}
