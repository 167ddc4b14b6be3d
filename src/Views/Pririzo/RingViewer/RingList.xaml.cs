/*
 * Grid-based MAUI view whose XAML layout is compiled at build time.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
namespace CyveLia.Views.Pririzo.RingViewer;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class RingList : Grid
{
	public RingList()
	{
		// Builds the children declared in XAML.
		InitializeComponent();
	}
}
