using CommunityToolkit.Maui.Views;
using System.Runtime.CompilerServices;
using CyveLia.ViewModel.PopupVM;

namespace CyveLia.Views.App;

public partial class ChangeLanguageView : ContentView
{
    public ChangeLanguageView()
    {
        // InitializeComponent also sets the BindingContext from the Locator resource.
        InitializeComponent();
    }
}
