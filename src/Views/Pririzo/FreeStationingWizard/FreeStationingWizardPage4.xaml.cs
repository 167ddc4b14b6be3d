/*
 * Code-behind for a compiled-XAML content view whose constructor just builds the controls declared
 * in its markup.
 */
using CyveLia.UIControls;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace CyveLia.Views.Pririzo.FreeStationingWizard;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class FreeStationingWizardPage4 : ContentView
{
    public FreeStationingWizardPage4()
    {
        // Without this call the view stays empty, because its child controls come from the XAML.
        InitializeComponent();
    }
}
