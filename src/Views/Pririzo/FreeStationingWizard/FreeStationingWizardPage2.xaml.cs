/*
 * A ContentView whose layout is defined entirely in its XAML, compiled at build time.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Maui.Controls.Xaml;

namespace CyveLia.Views.Pririzo.FreeStationingWizard;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class FreeStationingWizardPage2 : ContentView
{
    public FreeStationingWizardPage2()
    {
        // Loads the controls declared in the XAML; without this call the view stays empty.
        InitializeComponent();
    }
}
