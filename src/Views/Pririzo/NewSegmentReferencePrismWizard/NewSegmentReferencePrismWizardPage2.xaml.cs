/*
 * Partial class whose constructor only loads its markup-defined interface.
 */
namespace CyveLia.Views.Pririzo.NewSegmentReferencePrismWizard;

public partial class NewSegmentReferencePrismWizardPage2
{
    public NewSegmentReferencePrismWizardPage2()
    {
        // Without this generated call, the markup's named controls stay unset.
        InitializeComponent();
    }
}
