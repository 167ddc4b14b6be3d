using Maui.DataGrid;

namespace CyveLia.Views.Pririzo.OrientationWizard;

public partial class OrientationWizardPage1 : ContentView
{
	public OrientationWizardPage1()
	{
		// The BindingContext comes from the Locator binding that InitializeComponent sets.
		InitializeComponent();

	}

    /// <summary>
    /// Each read builds a new template, so every cell gets its own centred Switch bound to that row
    /// item's IsToBeMeasured.
    /// </summary>
    public DataTemplate IsToBeMeasuredTemplate => new DataTemplate(() => PrismGridCells.Toggle("IsToBeMeasured"));
}
