/*
 * Code-behind for a ContentView that only builds its compiled XAML layout when constructed.
 */
namespace CyveLia.Views.Pririzo.RingViewer;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class RingViewerPage : ContentView
{
	public RingViewerPage()
	{
		// Named XAML elements stay null until this call creates them.
		InitializeComponent();
	}
}
