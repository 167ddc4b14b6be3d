/*
 * A MAUI content view whose layout comes from its XAML, compiled ahead of time, with no added
 * behaviour.
 */
using Microsoft.Maui.Controls.Xaml;
using CyveLia.Views.Pririzo.TotalStation;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace CyveLia.Views.Pririzo.FreeStationingWizard
{
    /// <summary>
    /// View containing joystick and wizard buttons.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FreeStationingWizardJoystickPage : ContentView
    {
        public FreeStationingWizardJoystickPage()
        {
            // Builds the elements declared in the XAML; named elements are null until this call
            // returns.
            InitializeComponent();
        }
    }
}
