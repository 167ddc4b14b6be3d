namespace CyveLia.Views.Pririzo.RingViewer;

[global::Microsoft.Maui.Controls.Xaml.XamlCompilation(global::Microsoft.Maui.Controls.Xaml.XamlCompilationOptions.Compile)]
public partial class RingViewerPage : global::Microsoft.Maui.Controls.ContentView
{
	public RingViewerPage()
	{
		// The XAML takes its binding context from the Locator resource, so none is set here.
		InitializeComponent();
	}
}
