/*
 * Code-behind that only builds its XAML-declared controls when constructed.
 */
namespace CyveLia.Views.Pririzo.NewSegmentReferencePrismWizard;

public partial class NewSegmentReferencePrismWizardJoystickPage
{
    public NewSegmentReferencePrismWizardJoystickPage()
    {
        // Named XAML elements stay null until this call runs.
        InitializeComponent();
    }
}
