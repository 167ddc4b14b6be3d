/*
 * Supplies the code-behind for a content view whose whole layout is defined in its XAML, and does
 * nothing beyond loading that markup when constructed.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;
using CyveLia.ViewModels.Pririzo;
using CyveLia.ViewModels.Pririzo.FreeStationingWizard;
using CyveLia.Views.Pririzo;
using Color = Microsoft.Maui.Graphics.Color;
using Ellipse = Microsoft.Maui.Controls.Shapes.Ellipse;
using Line = Microsoft.Maui.Controls.Shapes.Line;
using Rectangle = Microsoft.Maui.Controls.Shapes.Rectangle;

namespace CyveLia.Views.Pririzo.FreeStationingWizard;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class FreeStationingWizardPage5 : ContentView
{
    public FreeStationingWizardPage5()
    {
        // Builds the element tree from the XAML, which the XamlCompilation attribute compiles at
        // build time; named elements stay null until this runs, so any added constructor code that
        // uses them must follow it.
        InitializeComponent();
    }
}
