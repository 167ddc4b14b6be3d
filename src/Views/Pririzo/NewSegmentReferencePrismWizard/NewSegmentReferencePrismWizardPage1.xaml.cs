/*
 * Code-behind for a content view whose constructor only builds its XAML-declared layout.
 */
namespace CyveLia.Views.Pririzo.NewSegmentReferencePrismWizard;

public partial class NewSegmentReferencePrismWizardPage1 : ContentView
{
	public NewSegmentReferencePrismWizardPage1()
	{
		InitializeComponent();
	}
}
