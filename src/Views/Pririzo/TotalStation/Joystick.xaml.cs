/*
 * Code-behind for a content view whose layout comes entirely from XAML.
 */
namespace CyveLia.Views.Pririzo.TotalStation;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class Joystick : ContentView
{
    public Joystick()
    {
        // Loads the view's elements from its XAML markup.
        InitializeComponent();
    }
}
