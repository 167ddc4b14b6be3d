/*
 * Code-behind for a content view that only loads its XAML layout.
 */
using CyveLia.Extensions;

namespace CyveLia.Views.Pririzo.CoordinateManager;

public partial class CoordinateManagerPage : ContentView
{
    public CoordinateManagerPage()
    {
        InitializeComponent();
    }
}
