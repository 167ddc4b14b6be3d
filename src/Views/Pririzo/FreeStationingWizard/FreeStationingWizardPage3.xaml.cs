/*
 * Code-behind for a view whose layout comes from XAML compiled at build time; it adds no logic
 * beyond building that layout.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;

namespace CyveLia.Views.Pririzo.FreeStationingWizard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FreeStationingWizardPage3 : ContentView
    {
        public FreeStationingWizardPage3()
        {
            // Builds the XAML-defined controls; any named elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
