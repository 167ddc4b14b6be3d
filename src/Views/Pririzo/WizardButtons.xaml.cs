/*
 * Code-behind for a Grid control whose layout is defined in compiled XAML.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace CyveLia.Views.Pririzo;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class WizardButtons : Grid
{
	public WizardButtons()
	{
		// Builds the child elements declared in the paired XAML.
		InitializeComponent();
	}
}
