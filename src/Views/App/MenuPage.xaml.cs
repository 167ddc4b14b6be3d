
/*
 * Code-behind that gives a XAML content page the title Menu.
 */
namespace CyveLia.Views.App;

public partial class MenuPage : ContentPage
{
	public MenuPage()
	{
		// Set before InitializeComponent, so a title set in the markup would override it.
		this.Title = "Menu";
		
		InitializeComponent();
	}
}
