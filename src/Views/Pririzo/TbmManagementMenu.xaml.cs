using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace CyveLia.Views.Pririzo;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class TbmManagementMenu : ContentView
{
    /// <summary>
    /// Tools menu of one machine; the view model comes from the Locator resource through the XAML
    /// BindingContext.
    /// </summary>
    public TbmManagementMenu()
    {
        InitializeComponent();
    }
}
