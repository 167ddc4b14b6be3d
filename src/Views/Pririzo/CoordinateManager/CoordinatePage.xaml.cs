/*
 * A content view whose constructor just loads its XAML-defined layout, with the XAML compiled
 * ahead of time.
 */
namespace CyveLia.Views.Pririzo.CoordinateManager
{
    using Microsoft.Maui;
    using Microsoft.Maui.Graphics;
    using Microsoft.Maui.Controls;
    using Microsoft.Maui.Controls.Xaml;
    using CyveLia.Extensions;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CoordinatePage : ContentView
    {
        
        public CoordinatePage()
        {
        // Without this call the view shows nothing and its named elements stay null.
        InitializeComponent();
        }
    }
}
