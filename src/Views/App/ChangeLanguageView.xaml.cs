/*
 * Loads the view's XAML-defined layout when constructed, and does nothing else.
 */
using System.Runtime.CompilerServices;

namespace CyveLia.Views.App;

public partial class ChangeLanguageView : ContentView
{
    public ChangeLanguageView()
    {
        InitializeComponent();
    }
}
