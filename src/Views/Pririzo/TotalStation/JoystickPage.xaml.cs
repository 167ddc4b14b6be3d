/*
 * MAUI view whose layout comes from XAML compiled at build time, with no logic of its own.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace CyveLia.Views.Pririzo.TotalStation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JoystickPage : ContentView
    {
        public JoystickPage()
        {
            // Builds the XAML-defined content; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
