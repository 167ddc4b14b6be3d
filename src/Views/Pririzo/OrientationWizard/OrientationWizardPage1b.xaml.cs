/*
 * A MAUI content view whose layout and controls come entirely from its compiled XAML.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using CyveLia.Views.Pririzo.TotalStation;
namespace CyveLia.Views.Pririzo.OrientationWizard {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OrientationWizardPage1b : Microsoft.Maui.Controls.ContentView {

		public OrientationWizardPage1b () {
			// Builds the XAML-defined controls, so named elements are null until this call runs.
			InitializeComponent ();
		}
	}
}
