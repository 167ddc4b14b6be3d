/*
 * A MAUI content view that builds its layout from XAML when constructed.
 */
using Microsoft.Maui.Controls;

namespace CyveLia.Views.Pririzo.NewTunnelTargetPrismWizard;

public partial class NewTunnelTargetPrismWizardPage2 : ContentView
{
    public NewTunnelTargetPrismWizardPage2()
    {
        // Without this call, the view would show none of its XAML content.
        InitializeComponent();
    }
}
