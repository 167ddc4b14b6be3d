using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
namespace CyveLia.Views.Pririzo.OrientationWizard {
	/// <summary>
	/// Last page of the orientation wizard: measurement state, residuals of the measured prisms
	/// with a switch for saving each, and the measurement log.
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OrientationWizardPage2 : ContentView {

		/// <summary>
		/// Loads the XAML, which sets BindingContext from the Locator resource.
		/// </summary>
		public OrientationWizardPage2 () {
			InitializeComponent ();
		}
	}
}
