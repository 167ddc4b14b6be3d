/*
 * Content view code-behind whose constructor loads its compiled XAML layout.
 */
namespace CyveLia.Views.App;

[XamlCompilation( XamlCompilationOptions.Compile )]
public partial class TbmConfigDetail : ContentView
{
    public TbmConfigDetail()
    {
        InitializeComponent();
    }
}
