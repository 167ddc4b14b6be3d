using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace CyveLia.Views.Pririzo.RelocationWizard
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RelocationWizardPage6 : ContentView
	{
		public RelocationWizardPage6()
		{
			// Compiled XAML also sets the binding context from the Locator's page view model.
			InitializeComponent();
		}
	}
}
