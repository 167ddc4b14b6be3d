/*
 * Code-behind page whose constructor only loads its XAML-defined content.
 */
namespace CyveLia.Views.App;

public partial class MainPage
{
    public MainPage()
    {
        // Runs first so XAML-named elements exist before any later use.
        InitializeComponent();
    }
}
