/*
 * Partial code-behind class whose constructor only loads the paired XAML markup.
 */
namespace CyveLia.Views.Pririzo.NewTunnelTargetPrismWizard;

public partial class NewTunnelTargetPrismWizardPage1
{
    public NewTunnelTargetPrismWizardPage1()
	{
		// Named elements from the XAML stay unset until this runs.
		InitializeComponent();
    }
}
