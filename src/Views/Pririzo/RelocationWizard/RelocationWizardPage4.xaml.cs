/*
 * Content view laid out by its XAML, which is compiled at build time.
 */
using Microsoft.Maui.Controls.Xaml;

namespace CyveLia.Views.Pririzo.RelocationWizard;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class RelocationWizardPage4 : ContentView
{
    public RelocationWizardPage4()
    {
        // Builds the controls defined in the XAML.
        InitializeComponent();
    }
}
