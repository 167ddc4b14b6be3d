/*
 * A content view whose constructor only loads its XAML-declared layout.
 */
namespace CyveLia.Views.Pririzo.NewTunnelTargetPrismWizard;

public partial class NewTunnelTargetPrismWizardJoystickPage : ContentView
{

    public NewTunnelTargetPrismWizardJoystickPage()
    {
        // Named XAML elements stay null until this runs.
        InitializeComponent();
    }
}
